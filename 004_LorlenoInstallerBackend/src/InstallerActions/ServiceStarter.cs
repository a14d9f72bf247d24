/*
 * Installer step that starts a named Windows service and stops it on rollback; both directions do
 * nothing when the service does not exist.
 */
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class ServiceStarter : InstallerAction
    {
        private readonly string _serviceName;

        public ServiceStarter(string serviceName)
        {
            _serviceName = serviceName;
        }

        public override string InvertedName => $"Stopping '{_serviceName}' service";
        public override string Name => $"Starting '{_serviceName}' service";

        protected internal override void ActionI()
        {
            if (ServiceHelper.GetService(_serviceName) != null)
            {
                ServiceHelper.StartService(_serviceName);
            }
        }

        protected internal override void RollbackI()
        {
            if (ServiceHelper.GetService(_serviceName) != null)
            {
                ServiceHelper.StopService(_serviceName, 3);
            }
        }
    }
}
