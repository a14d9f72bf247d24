using System.Collections.Generic;
using Lorleno.BizTalk.Agent;
using Lorleno.Installer.Agent.BizTalk.InstallerActions;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.InstallerActions;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Requirements;

namespace Lorleno.Installer.Agent.BizTalk
{
    /// <summary>
    /// The BizTalk agent as the wizard installs it: its files, its service under the wizard's Windows
    /// user, its token and configuration, and the profiler's environment on the BizTalk hosts.
    /// </summary>
    public class BizTalkAgent : IAgent, IAgentInstaller
    {
        /// <summary>
        /// The embedded zip of the agent's files.
        /// </summary>
        private const string AgentResource = "agent.zip";

        private readonly InstallationData _installationData;
        private readonly BizTalkInstallationData _btsData = new BizTalkInstallationData();

        public BizTalkAgent(InstallationData installationData)
        {
            _installationData = installationData;
        }

        public AgentInfo AgentInfo => new AgentInfo
        {
            Name = "BizTalk",
            Id = "lorleno.bts",
            RootNodeType = "lorleno.bts.biztalk-group",
            Version = Settings.Version
        };

        public Settings Settings => Settings.BizTalkAgent;

        public CustomInstallationData InstallationData => _btsData;

        public IAgentInstaller Installer => this;

        public IEnumerable<KeyValuePair<string, string>> GetSummary()
        {
            yield return new KeyValuePair<string, string>("BizTalk group", _btsData.Group?.Name ?? "Not found");
        }

        public IEnumerable<IRequirement> GetUserRequirements(Credentials user)
        {
            yield return new Requirement("BizTalk group on this server", _btsData.Group != null);
        }

        /// <summary>
        /// An installed agent is uninstalled first, as its registration and running service would
        /// refuse the new one. The folder rights are granted once ConfigUpdater made the data folder.
        /// </summary>
        public IEnumerable<IInstallerAction> GetInstallerActions()
        {
            if (CommonHelper.CheckIfInstalled(Settings))
            {
                foreach (var action in GetUninstallerActions())
                {
                    yield return action;
                }
            }

            foreach (var action in new ApplicationInstaller(typeof(BizTalkAgent).Assembly, AgentResource, typeof(BizTalkAgent).Assembly.Location, Settings))
            {
                yield return action;
            }

            yield return new ServiceInstaller<ProjectInstaller>(Settings, _installationData.WindowsUser);
            yield return new TokenRequester(AgentInfo, _installationData, _btsData, () => System.Environment.MachineName);
            yield return new ConfigUpdater(_btsData, _installationData, Settings);
            yield return new AddFileSystemPermissions(_installationData.WindowsUser.UserName, Settings);
            yield return new RegistryUpdater();
            yield return new IsolatedHostRegister();
            yield return new HostRestarter();
            yield return new ServiceStarter(Settings.ServiceName);
        }

        /// <summary>
        /// Stops and removes the service, clears the hosts' environment and restarts them, then
        /// removes the files.
        /// </summary>
        public IEnumerable<IInstallerAction> GetUninstallerActions()
        {
            yield return new ServiceStarter(Settings.ServiceName).Invert();
            yield return new ServiceUninstaller(_installationData.WindowsUser, Settings);
            yield return new RegistryUpdater().Invert();
            yield return new IsolatedHostRegister().Invert();
            yield return new HostRestarter();
            foreach (var action in new ApplicationUninstaller(Settings))
            {
                yield return action;
            }
        }
    }
}
