/*
 * Adds or removes environment settings for every service whose registry key name starts with
 * BTSSvc$. ActionI passes each matching name to ServiceInjectorHelper.SetEnvironment. RollbackI
 * deletes the Environment value from each matching service key. Both do nothing when the Services
 * key cannot be opened.
 */
using System.Linq;
using System.Management;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Installer.Backend;
using Microsoft.Win32;

namespace Lorleno.Installer.Agent.BizTalk.InstallerActions
{
    public class RegistryUpdater : InstallerAction
    {
        public override string InvertedName => "Clearing registry";
        public override string Name => "Updating registry";

        protected override void ActionI()
        {
            using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services"))
            {
                if (servicesKey == null)
                    return;
                foreach (string serviceName in servicesKey.GetSubKeyNames().Where(s => s.StartsWith("BTSSvc$")))
                {
                    ServiceInjectorHelper.SetEnvironment(serviceName);
                }
            }
        }

        protected override void RollbackI()
        {
            using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services"))
            {
                if (servicesKey == null)
                    return;
                foreach (string serviceName in servicesKey.GetSubKeyNames().Where(s => s.StartsWith("BTSSvc$")))
                {
                    // The key is opened writable so its value can be deleted. A key that cannot be
                    // opened gives null and is skipped.
                    using (RegistryKey serviceKey = servicesKey.OpenSubKey(serviceName, true))
                    {
                        if (serviceKey == null) continue;
                        // Checking first stops DeleteValue from throwing on services that have no
                        // Environment value, so rollback can run more than once.
                        if (serviceKey.GetValue("Environment") == null) continue;
                        serviceKey.DeleteValue("Environment");
                    }
                }
            }
        }
    }
}
