/*
 * Adds an allow rule giving a user full control over a registry key, or over the hive root when no
 * key is given, and the rule is inherited below it. The key is opened for writing in the registry
 * view that matches the OS bitness. Rollback removes nothing.
 */
using System;
using System.Security.AccessControl;

using Microsoft.Win32;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class AddRegistryPermissionsAction : InstallerAction
    {
        #region Fields

        private readonly RegistryHive _hive;
        private readonly string _key;
        private readonly string _userName;

        #endregion

        #region Constructors

        public AddRegistryPermissionsAction(RegistryHive hive, string key, string userName)
        {
            _hive = hive;
            _key = key;
            _userName = userName;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return string.Format("Granting access to user {0} on registry key.", _userName); }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            // On 64-bit Windows this picks the 64-bit view even when the process itself is 32-bit,
            // so keys are not redirected to the 32-bit branch.
            var view = Environment.Is64BitOperatingSystem ? 
                RegistryView.Registry64 : RegistryView.Registry32;

            using (var baseKey = RegistryKey.OpenBaseKey(_hive, view))
            {
                if (_key == null)
                {
                    SetAccessControl(baseKey);
                    return;
                }

                // OpenSubKey returns null for a missing key, and SetAccessControl turns that into
                // an ArgumentException naming the key.
                using(var registryKey = baseKey.OpenSubKey(_key, true))
                {
                    SetAccessControl(registryKey);
                    return;
                }
            }
        }

        protected internal override void RollbackI()
        {
        }

        private void SetAccessControl(RegistryKey key)
        {
            if (key == null)
            {
                throw new ArgumentException(string.Format("Registry key '{0}' does not exist.", _key));
            }

            var registrySecurity = key.GetAccessControl();

            // ContainerInherit carries the rule down to every subkey of the key.
            registrySecurity.AddAccessRule(new RegistryAccessRule(_userName,
                RegistryRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));

            key.SetAccessControl(registrySecurity);
        }
        #endregion
    }
}
