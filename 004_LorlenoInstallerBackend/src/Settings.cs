/*
 * Describes where an agent product lives on disk: its service name, install folder under RootPath,
 * program data folder, and executable and uninstaller paths. It also holds a display name, a
 * version and a required space figure. BizTalkAgent, WindowsAgent and Empty each build their
 * instance on first read, store it in a static field and return that stored instance on later
 * reads.
 */
using System;
using System.IO;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend
{
	public class Settings
	{
		private static Settings _empty;
		private static Settings _btsAgent;
		private static Settings _winAgent;

		public Settings(string serviceName, string programDataName, string programFilesName)
		{
			// Example: WindowsAgent gives InstallPath RootPath\Windows Agent and ProgramPath
			// RootPath\Windows Agent\lorleno-win-agent.exe.
			ProgramDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), programDataName);
			ServiceName = serviceName;
			InstallPath = Path.Combine(RootPath, programFilesName);
			UninstallerPath = Path.Combine(InstallPath, "uninstaller.exe");
			// ProgramPath reads ServiceName, so ServiceName must be assigned first. For Empty both
			// names are blank, so InstallPath is RootPath itself and ProgramPath is RootPath\.exe.
			ProgramPath = Path.Combine(InstallPath, String.Format("{0}.exe", ServiceName));
		}

		public static Settings BizTalkAgent
		{
			get
			{
				var result = _btsAgent;
				// The instance is shared and its properties are settable, so a change made through
				// one reader is seen by every later reader of BizTalkAgent.
				if (result == null)
				{
					result = new Settings("lorleno-bts-agent", Path.Combine("LORLENO Innovation", "BizTalk Agent"), "BizTalk Agent");
					result.RequiredSpace = 2893;
					result.ProductName = "LORLENO BizTalk Agent";
					result.Version = new Version(5, 0, 0, 13);
				}
				_btsAgent = result;
				return result;
			}
		}

		public static Settings WindowsAgent
		{
			get
			{
				var result = _winAgent;
				if (result == null)
				{
					result = new Settings("lorleno-win-agent", Path.Combine("Northwind Software", "Windows Server Agent"), "Windows Agent");
					result.RequiredSpace = 2893;
					result.ProductName = "LORLENO Windows Server Agent";
					result.Version = new Version(1, 0, 0, 0);
				}
				_winAgent = result;
				return result;
			}
		}

		public static string RootPath
		{
			// Computed on each read from CommonHelper.ProgramFilesx86, so each constructor uses
			// the value current at that moment.
			get { return Path.Combine(CommonHelper.ProgramFilesx86, "Northwind Software"); }
		}

		public static Settings Empty
		{
			get
			{
				Settings emptyResult = _empty;
				if (emptyResult == null)
				{
					emptyResult = new Settings(String.Empty, "Northwind Software", String.Empty);
					emptyResult.ProductName = "LORLENO Agent";
					emptyResult.Version = new Version(1, 0, 0, 0);
				}
				_empty = emptyResult;
				return emptyResult;
			}
		}


		public String InstallPath { get; set; }
		public string ProductName { get; set; }
		public String ProgramDataPath { get; set; }
		public String ProgramPath { get; set; }
		public Int32 RequiredSpace { get; set; }
		public String ServiceName { get; set; }
		public String UninstallerPath { get; set; }
		public Version Version { get; set; }
	}
}
