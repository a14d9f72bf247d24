/*
 * Builds the wizard's install and uninstall steps for the single BizTalkAgent. The agent and the
 * steps share one InstallationData instance, so what one step gathers, such as the Windows user,
 * is what later steps and the agent's actions read. Install goes through the preinstall check,
 * environments, systems, user and summary steps, then runs the install actions.
 */
using System.Collections.Generic;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Requirements;
using Lorleno.Installer.Backend.Steps;
using Lorleno.Installer.Controls.StepControls;

namespace Lorleno.Installer.Agent.BizTalk
{
    /// <summary>
    /// The wizard's steps for the BizTalk agent, each with its view, over one InstallationData.
    /// </summary>
    public class BizTalkStepProvider : IStepProvider
    {
        /// <summary>
        /// Created together with the provider and handed to both the agent and the steps. Giving
        /// them separate instances would split the data they gather.
        /// </summary>
        private readonly InstallationData _installationData = new InstallationData();

        public BizTalkStepProvider()
        {
            // Agents is built once, so every step works with the same agent object.
            Agents = new IAgent[] { new BizTalkAgent(_installationData) };
        }

        public IAgent[] Agents { get; private set; }

        public string GetTitle()
        {
            return "BizTalk Agent";
        }

        public IEnumerable<IStepControl> GetInstallerSteps()
        {
            // The Windows requirement is the only check made before installing.
            yield return new PreinstallStepControl(new PreinstallStep(_installationData, () => new IRequirement[] { new WindowsRequirement() }));
            yield return new EnvironmentsStepControl(new EnvironmentStep(_installationData));
            yield return new SystemsStepControl(new SystemStep(Agents, _installationData));
            yield return new UserStepControl(new UserStep(_installationData.WindowsUser, Agents));
            yield return new SummaryStepControl(new SummaryStep(Agents, _installationData));
            yield return new ActionStepControl(new InstallStep(Agents));
        }

        /// <summary>
        /// The Windows user, whom a rollback reinstalls the service under, then the uninstall.
        /// </summary>
        public IEnumerable<IStepControl> GetUninstallerSteps()
        {
            // The user step is reused here as an install-style step, with its button text set to
            // UNINSTALL, and it runs before the uninstall actions.
            yield return new UserStepControl(new UserStep(_installationData.WindowsUser, Agents) { IsInstallStep = true, InstallText = "UNINSTALL" });
            yield return new ActionStepControl(new UninstallStep(Agents));
        }
    }
}
