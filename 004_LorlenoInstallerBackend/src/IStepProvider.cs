using System.Collections.Generic;

namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// The steps of one installer program, with their views, and the agents it installs.
	/// </summary>
	public interface IStepProvider
	{
		IAgent[] Agents { get; }

		string GetTitle();

		IEnumerable<IStepControl> GetInstallerSteps();

		IEnumerable<IStepControl> GetUninstallerSteps();
	}
}
