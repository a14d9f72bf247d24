/*
 * Reads and writes the product's entry under the Windows Uninstall registry key, where
 * DisplayVersion holds its version.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace Lorleno.Installer.Backend.Helpers
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Prefers the Wow6432Node path, which exists on 64-bit Windows, and falls back to the
        /// native path; both are opened writable for the register and unregister methods.
        /// </summary>
        public static RegistryKey GetUninstallKey()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            return localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", true) ??
                localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", true);
        }

        /// <summary>
        /// Throws when no subkey of that name exists; the version has three parts when
        /// RegisterApplication wrote it.
        /// </summary>
        public static Version GetAppVersion(string name)
        {
            RegistryKey uninstallKey = GetUninstallKey();
            if (uninstallKey.GetSubKeyNames().Contains(name))
            {
                return Version.Parse(uninstallKey.OpenSubKey(name).GetValue("DisplayVersion").ToString());
            }

            throw new Exception($@"Registry key ""{name}"" was not found.");
        }

        public static void RegisterApplication(string displayName, string uninstallerPath, string installLocation, Version version)
        {
            try
            {
                using var uninstallKey = GetUninstallKey();
                // A duplicate name is refused; like every error in this method, it is rethrown
                // wrapped with a registering prefix.
                if(uninstallKey.GetSubKeyNames().Contains(displayName))
                {
                    throw new Exception("Application is already installed, delete the old version before installing the new one.");
                }

                using var productKey = uninstallKey.CreateSubKey(displayName);

                productKey.SetValue("DisplayName", displayName);
                productKey.SetValue("DisplayVersion", version.ToString(3));
                productKey.SetValue("Publisher", "Example Vendor Ltd");
                productKey.SetValue("UninstallString", uninstallerPath);
                productKey.SetValue("InstallLocation", installLocation);
            }
            catch (Exception e)
            {
                throw new Exception("An error occurred while registering application: " + e.Message, e);
            }
        }

        /// <summary>
        /// Does nothing when the entry is absent; errors are rethrown with an unregistering prefix.
        /// </summary>
        public static void UnregisterApplication(string name)
        {
            try
            {
                RegistryKey uninstallKey = GetUninstallKey();

                if (uninstallKey.GetSubKeyNames().Contains(name))
                {
                    uninstallKey.DeleteSubKey(name);
                }
            }
            catch (Exception e)
            {
                throw new Exception("An error occurred while unregistering application: " + e.Message, e);
            }
        }
    }
}
