/*
 * Switches a service from Disabled to Manual start so that it can be started later. It does not
 * start the service itself, and rollback leaves the start mode as it was set.
 */
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class ServiceEnabler : InstallerAction
    {
        #region Fields

        private readonly string _serviceName;

        #endregion

        #region Constructors

        public ServiceEnabler(string serviceName)
        {
            _serviceName = serviceName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The name says the service is being started, but ActionI only changes its start mode.
        /// </summary>
        public override string Name
        {
            get { return string.Format("Starting '{0}' service", _serviceName); }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            var service = ServiceHelper.GetService(_serviceName);
            // A missing service, or one that is not disabled, is left unchanged.
            if (service != null && ServiceHelper.GetStartMode(service) == System.ServiceProcess.ServiceStartMode.Disabled)
            {
                ServiceHelper.SetStartMode(service, System.ServiceProcess.ServiceStartMode.Manual);
            }
        }

        protected internal override void RollbackI()
        {
        }

        #endregion
    }
}
