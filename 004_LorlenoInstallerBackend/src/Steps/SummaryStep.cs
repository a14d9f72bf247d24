/*
 * Confirmation step that sets InstallText to INSTALL and lists the chosen settings as label and
 * value pairs.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend.Steps
{
	public class SummaryStep : Step
	{
		private readonly IAgent[] _agents;
		private readonly InstallationData _installationData;

		public SummaryStep(IAgent[] agents, InstallationData installationData)
		{
			_agents = agents;
			_installationData = installationData;
			InstallText = "INSTALL";
		}

		public override bool IsInstallStep
		{
			get { return true; }
		}

		public IDictionary<string, string> Data
		{
			get
			{
				// A SortedDictionary orders rows by label, not by the order they were added.
				var result = new SortedDictionary<string, string>();

				result["Server name"] = _installationData.ServerAddress;

				// A missing environment shows as "Not found" instead of throwing.
				result["Environment"] = _installationData.Environment != null ? _installationData.Environment.Name : "Not found";
				result["LORLENO account"] = _installationData.LorlenoUser.UserName;
				result["Windows user"] = _installationData.WindowsUser.UserName;

				// Agent entries are added after the fixed rows, so a duplicate key overwrites. For
				// example, an agent returning "Server name" replaces the server address, and a
				// later agent wins over an earlier one.
				foreach (KeyValuePair<string, string> keyValuePair in _agents.SelectMany(a => a.GetSummary()))
				{
					result[keyValuePair.Key] = keyValuePair.Value;
				}

				return result;
			}
		}

		public override string Name
		{
			get { return "SUMMARY"; }
		}

		public class Summary
		{
			public string Environment { get; set; }
			public string Account { get; set; }
			public string Group { get; set; }
			public string User { get; set; }
			public string ServerName { get; set; }
		}
	}
}
