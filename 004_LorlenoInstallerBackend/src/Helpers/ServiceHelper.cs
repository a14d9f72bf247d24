using System;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Lorleno.Installer.Backend.Helpers
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Null when no service has that name.
        /// </summary>
        public static ServiceController GetService(string serviceName)
        {
            return ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The start mode as the service's registry key holds it.
        /// </summary>
        public static ServiceStartMode GetStartMode(ServiceController service)
        {
            using (var key = OpenServiceKey(service.ServiceName, false))
            {
                return (ServiceStartMode)(int)key.GetValue("Start");
            }
        }

        public static void SetStartMode(ServiceController service, ServiceStartMode startMode)
        {
            using (var key = OpenServiceKey(service.ServiceName, true))
            {
                key.SetValue("Start", (int)startMode, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Removes the service through its installer; installPath is where the caller's files lie
        /// and plays no part in the removal.
        /// </summary>
        public static void ServiceUninstall(string installPath, string serviceName)
        {
            using (var installer = new System.ServiceProcess.ServiceInstaller { ServiceName = serviceName, Context = new InstallContext() })
            {
                installer.Uninstall(null);
            }
        }

        public static void StartService(string serviceName)
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running);
                }
            }
        }

        /// <summary>
        /// Waits at most timeoutSeconds for the service to stop.
        /// </summary>
        public static void StopService(string serviceName, int timeoutSeconds)
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeoutSeconds));
                }
            }
        }

        private static RegistryKey OpenServiceKey(string serviceName, bool writable)
        {
            return Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, writable);
        }
    }
}
