/*
 * Gives an account rights on a folder by reading its access control list, adding one allow rule
 * and writing the list back; LocalSystem supplies the built-in system account's SID.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Lorleno.Installer.Backend.Helpers
{
    public static class WindowsUserHelper
    {
        public static SecurityIdentifier LocalSystem
        {
            // Each read builds a new identifier; the domain argument is null because this
            // well-known SID needs no domain.
            get { return new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null); }
        }

        /// <summary>
        /// Allows the account the rights on the folder, inherited by everything inside it.
        /// </summary>
        public static void GrantFileSystemRights(string path, FileSystemRights rights, string accountName)
        {
            var directory = new DirectoryInfo(path);
            var security = directory.GetAccessControl();
            // PropagationFlags.None means the rule covers the folder itself as well as its
            // subfolders and files.
            security.AddAccessRule(new FileSystemAccessRule(accountName, rights,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            // Until this write, the added rule exists only in the in-memory copy.
            directory.SetAccessControl(security);
        }
    }
}
