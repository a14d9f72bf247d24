/*
 * Grants full control over one path to a named account, by default the local system account;
 * rollback does nothing, so the rights stay.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class AddPermissions : InstallerAction
    {
        public AddPermissions(string path, string userName = null)
        {
            _path = path;
            // A null name falls back to the local system SID, translated to its account name.
            _userName = userName ?? WindowsUserHelper.LocalSystem.Translate(typeof(NTAccount)).ToString();
        }

        /// <summary>
        /// The SID is translated to an account name at construction, which throws if it maps to no
        /// account.
        /// </summary>
        public AddPermissions(string path, SecurityIdentifier user)
            : this(path, user.Translate(typeof(NTAccount)).ToString())
        { }

        #region Properties

        public override string Name
        {
            get { return "Adding file system permissions"; }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            WindowsUserHelper.GrantFileSystemRights(_path, FileSystemRights.FullControl, _userName);
        }

        protected internal override void RollbackI()
        {
        }

        private readonly string _path;
        private readonly string _userName;

        #endregion
    }
}
