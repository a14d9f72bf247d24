using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;

namespace Lorleno.Common
{
	public static class InstallerHelper
	{
		/// <summary>
		/// Points every EventLogInstaller among the installers, nested ones included, at the log and
		/// source; adds one to the top level when there is none.
		/// </summary>
		public static void ConfigureEventLogInstaller(InstallerCollection installers, string log, string source)
		{
			if (!Configure(installers, log, source))
			{
				installers.Add(new EventLogInstaller { Log = log, Source = source });
			}
		}

		private static bool Configure(InstallerCollection installers, string log, string source)
		{
			var found = false;
			foreach (var installer in installers.Cast<Installer>())
			{
				if (installer is EventLogInstaller eventLogInstaller)
				{
					eventLogInstaller.Log = log;
					eventLogInstaller.Source = source;
					found = true;
				}

				found |= Configure(installer.Installers, log, source);
			}

			return found;
		}
	}
}
