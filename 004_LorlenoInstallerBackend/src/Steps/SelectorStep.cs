/*
 * First wizard step. It reports the version of the program at Settings.ProgramPath and whether
 * updating is allowed. IsCorrupted is true when Default.conf exists in the program data folder.
 */
using System;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.Steps
{
	public class SelectorStep : Step
	{
		private readonly Settings _settings;
		private readonly bool _allowsUpdate;

		public SelectorStep(Settings settings, bool allowsUpdate = false)
		{
			_settings = settings;
			_allowsUpdate = allowsUpdate;
		}

		public override bool IsFirstStep
		{
			get { return true; }
		}

		public override string Name
		{
			get { return ""; }
		}

		public Version Version
		{
			get
			{
				try
				{
					return FileSystemHelper.CheckVersion(_settings.ProgramPath);
				}
				catch
				{
					// Any failure while reading the version gives 0.0.0.0.
					return new Version(0, 0, 0, 0);
				}
			}
		}

		public bool IsAllowsUpdate
		{
			get { return _allowsUpdate; }
		}

		public bool IsCorrupted
		{
			get { return System.IO.File.Exists(System.IO.Path.Combine(_settings.ProgramDataPath, "Default.conf")); }
		}
	}
}
