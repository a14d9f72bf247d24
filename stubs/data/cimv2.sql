-- Stand-in data: Win32_Environment of root\cimv2, the environment variables of each account.
CREATE TABLE Win32_Environment (Name TEXT COLLATE NOCASE, VariableValue TEXT, UserName TEXT COLLATE NOCASE);
INSERT INTO Win32_Environment VALUES
  ('TEMP', '%USERPROFILE%\AppData\Local\Temp', 'NT AUTHORITY\NETWORK SERVICE'),
  ('Path', 'C:\Windows\system32', '<SYSTEM>');
