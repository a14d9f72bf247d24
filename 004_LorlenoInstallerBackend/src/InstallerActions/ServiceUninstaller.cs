/*
 * Installer step that removes the agent service and, on rollback, installs it again under the
 * saved account. The reinstall loads the backend assembly into a separate AppDomain, creates
 * ServiceInstallerHelper there and unloads the domain afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using Lorleno.Common.Configuration;
using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class ServiceUninstaller : InstallerAction
    {
        private readonly Credentials _user;
        private readonly Settings _settings;

        public ServiceUninstaller(Credentials user, Settings settings)
        {
            _user = user;
            _settings = settings;
        }

        public override string Name => "Uninstalling the service";

        protected internal override void ActionI()
        {
            if (ServiceHelper.GetService(_settings.ServiceName) != null)
            {
                ServiceHelper.ServiceUninstall(Path.GetDirectoryName(_settings.InstallPath), _settings.ServiceName);
            }
        }

        protected internal override void RollbackI()
        {
            // Without a stored user name there is no account to run the service under, so rollback
            // does nothing.
            if (_user.UserName == null)
            {
                return;
            }

            string sourceDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Any service with that name is removed first, so the install below does not clash
            // with it.
            if (ServiceHelper.GetService(_settings.ServiceName) != null)
            {
                ServiceHelper.ServiceUninstall(Path.GetDirectoryName(_settings.InstallPath), _settings.ServiceName);
            }

            AccountSettings accountSettings = AccountSettings.FromUserName(_user.UserName);

            AppDomainSetup setup = new AppDomainSetup();
            // A throwaway domain holds the installer types; unloading it in finally releases the
            // loaded assembly even when the install throws.
            AppDomain loader = AppDomain.CreateDomain("loader", null, setup);
            try
            {
                // The nameof parts resolve to Lorleno.Installer.Backend.dll beside the running
                // assembly.
                ServiceInstallerHelper installer =
                    (ServiceInstallerHelper)loader.CreateInstanceFrom(Path.Combine(sourceDirectory,
                        $"{nameof(Lorleno)}.{nameof(Installer)}.{nameof(Backend)}.dll"),
                        typeof(ServiceInstallerHelper).FullName).Unwrap();

                // Failure is reported through msg, which becomes the exception text.
                if (!installer.InstallService(
                    Path.Combine(_settings.InstallPath, "lorleno-agent.exe"),
                    _settings.ServiceName,
                    accountSettings.ToString(),
                    _user.Password.GetValue(),
                    "Lorleno.Agent.ProjectInstaller", out string msg))
                {
                    throw new Exception(msg);
                }
            }
            finally
            {
                AppDomain.Unload(loader);
            }
        }
    }
}
