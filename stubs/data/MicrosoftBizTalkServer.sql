-- Stand-in data: the BizTalk WMI classes that the agent queries, in root\MicrosoftBizTalkServer.
CREATE TABLE MSBTS_GroupSetting (
  Name TEXT COLLATE NOCASE, MgmtDbServerName TEXT, MgmtDbName TEXT, BamDBServerName TEXT, BamDBName TEXT,
  TrackingDBServerName TEXT, TrackingDBName TEXT);
INSERT INTO MSBTS_GroupSetting VALUES
  ('BizTalkGroup', '@MACHINE@', 'BizTalkMgmtDb', '@MACHINE@', 'BAMPrimaryImport', '@MACHINE@', 'BizTalkDTADb');

-- HostType 1 is in-process, 2 isolated; ServiceState 1 is stopped, 4 running, 8 unknown.
CREATE TABLE MSBTS_HostInstance (
  Name TEXT, UniqueID TEXT COLLATE NOCASE, HostName TEXT, HostType INTEGER, ServiceState INTEGER,
  RunningServer TEXT COLLATE NOCASE, Logon TEXT);
INSERT INTO MSBTS_HostInstance VALUES
  ('Microsoft BizTalk Server BizTalkServerApplication @MACHINE@', '7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c51', 'BizTalkServerApplication', 1, 4, '@MACHINE@', 'CONTOSO\svc-bts'),
  ('Microsoft BizTalk Server ProcessingHost @MACHINE@', '7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c52', 'ProcessingHost', 1, 1, '@MACHINE@', 'CONTOSO\svc-bts'),
  ('Microsoft BizTalk Server BizTalkServerIsolatedHost @MACHINE@', '7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c53', 'BizTalkServerIsolatedHost', 2, 8, '@MACHINE@', 'NT AUTHORITY\NETWORK SERVICE');
