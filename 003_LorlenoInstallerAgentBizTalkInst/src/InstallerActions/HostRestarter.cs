/*
 * Asks the user for permission to restart BizTalk host instance services on this machine, then
 * restarts them. ActionI shows a prompt and passes RestartServices as its callback. That callback
 * finds the services by registry key name and stops and starts each running one. If any step
 * fails, it shows a second prompt asking the user to restart the services by hand.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Helpers;
using Microsoft.Win32;

namespace Lorleno.Installer.Agent.BizTalk.InstallerActions
{
    public class HostRestarter : InstallerAction
    {
        public override string Name => "Restarting services";

        protected override void ActionI()
        {
            OnShowMessage(
                "To proceed we need to restart host instances on this server. Press OK to restart them automatically.",
                "Host restart required",
                RestartServices
            );
        }

        /// <summary>
        /// Rollback shows the same prompt and does the same restart as the forward action.
        /// </summary>
        protected override void RollbackI()
        {
            ActionI();
        }

        /// <summary>
        /// Returns false without touching any service when OK was not pressed, or when the Services
        /// key cannot be opened. Otherwise it returns true, unless a failure leads to the
        /// manual-restart prompt.
        /// </summary>
        private bool RestartServices(bool isOkPressed)
        {
            if (!isOkPressed)
                return false;
            using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services"))
            {
                if (servicesKey == null)
                    return false;

                try
                {
                    // Host instances are chosen by the BTSSvc$ key-name prefix. Stopped or missing
                    // services are skipped and left as they are.
                    foreach (string serviceName in servicesKey.GetSubKeyNames().Where(s => s.StartsWith("BTSSvc$")))
                    {
                        using ServiceController service = ServiceHelper.GetService(serviceName);
                        if (service == null || service.Status != ServiceControllerStatus.Running)
                            continue;

                        try
                        {
                            ServiceHelper.StopService(serviceName, 3);
                        }
                        finally
                        {
                            // Start runs in finally, so a service is started again even when
                            // stopping it throws. That exception still reaches the outer catch.
                            ServiceHelper.StartService(serviceName);
                        }
                    }
                }
                catch
                {
                    // The first failure ends the loop, so later instances are not restarted
                    // automatically. The result stays true unless the callback sets it, and the
                    // callback's value is what gets returned.
                    var result = true;
                    OnShowMessage(
                        "Failed to restart host instances. Restart them manually and then press OK to continue.",
                        "Host restart required",
                        x => result = x
                    );

                    return result;
                }
            }

            return true;
        }
    }
}
