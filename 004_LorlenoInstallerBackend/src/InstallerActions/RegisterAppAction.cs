/*
 * Registers the product through RegistryHelper with its uninstaller path, install path and a
 * version, and unregisters it by product name on rollback.
 */
using System;

using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class RegisterAppAction : InstallerAction
    {
        #region Fields

        private readonly Settings _settings;
        private readonly Version _version;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses the version from the settings, which is the one being installed.
        /// </summary>
        public RegisterAppAction(Settings settings) : this(settings, settings.Version)
        {
        }

        /// <summary>
        /// The uninstaller passes the version read back from the registry here.
        /// </summary>
        public RegisterAppAction(Settings settings, Version version)
        {
            _settings = settings;
            _version = version;
        }

        #endregion

        #region Properties

        public override string InvertedName
        {
            get { return "Unregistering " + _settings.ProductName; }
        }

        public override string Name
        {
            get { return "Registering " + _settings.ProductName; }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            RegistryHelper.RegisterApplication(_settings.ProductName, _settings.UninstallerPath, _settings.InstallPath, _version);
        }

        protected internal override void RollbackI()
        {
            // Only the product name is needed to unregister, so the version plays no part.
            RegistryHelper.UnregisterApplication(_settings.ProductName);
        }

        #endregion
    }
}
