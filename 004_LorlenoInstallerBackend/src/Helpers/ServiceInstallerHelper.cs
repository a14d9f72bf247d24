using System;
using System.Collections;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace Lorleno.Installer.Backend.Helpers
{
    /// <summary>
    /// Installs a service through the program's own Installer class. An instance works across an
    /// AppDomain, so the program's assembly can be loaded and unloaded with it.
    /// </summary>
    public class ServiceInstallerHelper : MarshalByRefObject
    {
        public static void InstallService<T>(string programPath, string userName, string password)
            where T : System.Configuration.Install.Installer, new()
        {
            using (var installer = new T())
            {
                Install(installer, programPath, null, userName, password);
            }
        }

        /// <summary>
        /// Loads the installer type from the program, renames its service and installs it under the
        /// account. False, with the reason in message, when it fails.
        /// </summary>
        public bool InstallService(string programPath, string serviceName, string userName, string password, string installerTypeName, out string message)
        {
            try
            {
                var installerType = Assembly.LoadFrom(programPath).GetType(installerTypeName, true);
                using (var installer = (System.Configuration.Install.Installer)Activator.CreateInstance(installerType))
                {
                    Install(installer, programPath, serviceName, userName, password);
                }

                message = null;
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// A null user runs the service as LocalSystem; a null serviceName keeps the installer's.
        /// </summary>
        private static void Install(System.Configuration.Install.Installer installer, string programPath, string serviceName, string userName, string password)
        {
            foreach (var processInstaller in installer.Installers.OfType<ServiceProcessInstaller>())
            {
                processInstaller.Account = userName == null ? ServiceAccount.LocalSystem : ServiceAccount.User;
                processInstaller.Username = userName;
                processInstaller.Password = password;
            }

            if (serviceName != null)
            {
                foreach (var serviceInstaller in installer.Installers.OfType<System.ServiceProcess.ServiceInstaller>())
                {
                    serviceInstaller.ServiceName = serviceName;
                }
            }

            installer.Context = new InstallContext(null, new[] { "/assemblypath=" + programPath });
            installer.Install(new Hashtable());
        }
    }
}
