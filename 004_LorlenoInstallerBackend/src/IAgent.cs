using System.Collections.Generic;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// One agent that the wizard installs.
	/// </summary>
	public interface IAgent
	{
		AgentInfo AgentInfo { get; }

		Settings Settings { get; }

		CustomInstallationData InstallationData { get; }

		IAgentInstaller Installer { get; }

		IEnumerable<KeyValuePair<string, string>> GetSummary();

		IEnumerable<IRequirement> GetUserRequirements(Credentials user);
	}

	/// <summary>
	/// The actions that install an agent, in order, and those that remove it.
	/// </summary>
	public interface IAgentInstaller
	{
		IEnumerable<IInstallerAction> GetInstallerActions();

		IEnumerable<IInstallerAction> GetUninstallerActions();
	}
}
