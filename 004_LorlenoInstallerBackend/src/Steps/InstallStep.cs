/*
 * Action step that runs each agent's installer actions and builds the closing message.
 */
using System.Linq;
using Lorleno.Installer.Backend;

namespace Lorleno.Installer.Backend.Steps
{
	public class InstallStep : ActionStep
	{
		public InstallStep(IAgent[] agents) : base(agents, a => a.Installer.GetInstallerActions())
		{}

		public override string ActionName
		{
			get { return "INSTALL"; }
		}
		
		public override string Name
		{
			get { return string.Empty; }
		}

		public override bool CanBack
		{
			get { return false; }
		}

		protected override string GetCompleteMessage(bool isSuccessful)
		{
			// Example: two agents named A and B succeed, giving "A Agent, B Agent were
			// successfully installed on this computer." followed by the access link sentence. A
			// single agent uses "was" instead.
			return string.Format(isSuccessful ? "{0} {1} successfully installed on this computer." : "{0} {1} installed with errors:",
			                       string.Join(", ", Agents.Select(a => a.AgentInfo.Name + " Agent")),
			                       Agents.Count() > 1 ? "were" : "was") + " LORLENO can be accessed at: <a>https://login.monitoring.example</a>.";
		}
	}
}
