/*
 * Adds an inbound allow firewall rule for one port or a port range under a given name, and deletes
 * the rule by that name on rollback.
 */
using Lorleno.Installer.Backend.Enums;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class FirewallPortRuleAdder : InstallerAction
    {
        #region Fields

        private readonly int _firstPort;
        /// <summary>
        /// Optional end of the range; null is passed through to the helper as it is.
        /// </summary>
        private readonly int? _lastPort;
        private readonly string _ruleName;

        #endregion

        #region Constructors

        public FirewallPortRuleAdder(string ruleName, int firstPort, int? lastPort = null)
        {
            _ruleName = ruleName;
            _firstPort = firstPort;
            _lastPort = lastPort;
        }

        #endregion

        #region Properties

        public override string InvertedName
        {
            get { return "Removing firewall rules"; }
        }

        public override string Name
        {
            get { return "Adding firewall rules"; }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            // The direction here is inbound, unlike the outbound rule in AddFileSystemPermissions.
            CommonHelper.AddFirewallRuleForPort(_ruleName, FirewallDirection.In, FirewallAction.Allow, _firstPort, _lastPort);
        }

        protected internal override void RollbackI()
        {
            // Deletion goes by name only, so the ports play no part in rollback.
            CommonHelper.DeleteFirewallRule(_ruleName);
        }

        #endregion
    }
}
