/*
 * Installs a Windows service, using installer type T, from the executable named after the service
 * in the install folder, and runs it under the given account. Any service already registered under
 * that name is uninstalled first, and rollback uninstalls it again.
 */
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;

using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend.InstallerActions
{
    /// <summary>
    /// T must be an Installer subclass with a parameterless constructor.
    /// </summary>
    public class ServiceInstaller<T> : InstallerAction
        where T : System.Configuration.Install.Installer, new()
    {
        #region Fields

        private readonly string _programPath;
        private readonly Settings _settings;
        private readonly Credentials _user;

        #endregion

        #region Constructors

        public ServiceInstaller(Settings settings, Credentials user)
        {
            _settings = settings;
            _user = user;

            // For example, install path C:\App and service name Agent give C:\App\Agent.exe.
            _programPath = Path.Combine(_settings.InstallPath, string.Format("{0}.exe", _settings.ServiceName));
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return string.Format("Installing '{0}' service", _settings.ServiceName); }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            var existingService = ServiceHelper.GetService(_settings.ServiceName);
            // Removing an existing service first means the install never meets a service of the
            // same name.
            if (existingService != null)
            {
                ServiceHelper.ServiceUninstall(_settings.ServiceName, existingService.ServiceName);
            }

            // A null password becomes an empty string.
            ServiceInstallerHelper.InstallService<T>(_programPath, _user.UserName, _user.Password.GetValue() ?? string.Empty);
        }

        protected internal override void RollbackI()
        {
            var existingService = ServiceHelper.GetService(_settings.ServiceName);
            if (existingService != null)
            {
                ServiceHelper.ServiceUninstall(_settings.ServiceName, existingService.ServiceName);
            }
        }

        #endregion
    }
}
