/*
 * Grants an account full control over the install and program-data folders. When a port is given
 * and Windows is Vista or later, it also adds an outbound allow firewall rule for that port.
 * Rollback deletes only that firewall rule, so the granted folder rights stay in place.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using Lorleno.Installer.Backend.Enums;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class AddFileSystemPermissions : InstallerAction
    {
        #region Constants

        /// <summary>
        /// Adding and deleting both use this name, so rollback finds the rule by it.
        /// </summary>
        private const string FirewallRuleName = "LORLENO Agent";

        #endregion

        #region Fields

        private readonly string _accountName;
        /// <summary>
        /// -1 means no port, and then neither ActionI nor RollbackI touches the firewall.
        /// </summary>
        private readonly int _port;
        private readonly Settings _settings;

        #endregion

        #region Constructors

        public AddFileSystemPermissions(string accountName, int port, Settings settings)
        {
            _accountName = accountName;
            _port = port;
            _settings = settings;
        }

        /// <summary>
        /// Passes -1 as the port, so this action only grants folder rights.
        /// </summary>
        public AddFileSystemPermissions(string accountName, Settings settings)
            : this(accountName, -1, settings)
        { }

        #endregion

        #region Properties

        public override string Name
        {
            get { return "Adding file system permissions"; }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            WindowsUserHelper.GrantFileSystemRights(_settings.InstallPath, FileSystemRights.FullControl, _accountName);
            WindowsUserHelper.GrantFileSystemRights(_settings.ProgramDataPath, FileSystemRights.FullControl, _accountName);

            // The firewall rule needs both a real port and Windows Vista or later.
            if (_port != -1 && CommonHelper.GetWindowsVersion() >= WindowsHelper.WindowsVersion.Vista)
            {
                CommonHelper.AddFirewallRuleForPort(FirewallRuleName, FirewallDirection.Out, FirewallAction.Allow, _port);
            }
        }

        protected internal override void RollbackI()
        {
            // This is the same test as in ActionI, so the rule is deleted only in the cases where
            // it could have been added.
            if (_port != -1 && CommonHelper.GetWindowsVersion() >= WindowsHelper.WindowsVersion.Vista)
            {
                CommonHelper.DeleteFirewallRule(FirewallRuleName);
            }
        }

        #endregion
    }
}
