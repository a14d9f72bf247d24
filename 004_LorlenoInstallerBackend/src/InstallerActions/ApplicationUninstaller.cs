/*
 * Supplies the ordered uninstall actions: delete the install folder and then its parent if empty,
 * undo the product registration, and optionally delete the program-data folder and its empty
 * parent. The list is built on first enumeration and reused after that.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class ApplicationUninstaller : IEnumerable<InstallerAction>
    {
        #region Fields

        private readonly Settings _settings;
        private InstallerAction[] _actions;
        private readonly bool _removeSettings;

        #endregion

        #region Constructors

        public ApplicationUninstaller(Settings settings, bool removeSettings = true)
        {
            _settings = settings;
            _removeSettings = removeSettings;
        }

        #endregion

        #region Methods

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<InstallerAction> GetEnumerator()
        {
            if (_actions != null)
            {
                return ((IEnumerable<InstallerAction>)_actions).GetEnumerator();
            }

            var actions = new List<InstallerAction>(4);

            // The folder is removed before its parent is checked, so the parent can be empty by
            // then.
            actions.Add(new DeleteFolderAction(_settings.InstallPath));
            actions.Add(new DeleteFolderIfEmptyAction(Path.GetDirectoryName(_settings.InstallPath)));
            
            // If reading the installed version throws, the registration removal is left out and
            // the other actions still run.
            try
            {
                var version = RegistryHelper.GetAppVersion(_settings.ProductName);
                // Inverting the register action makes its forward step the unregister call.
                actions.Add(new RegisterAppAction(_settings, version).Invert());

            }
            catch
            {
            }

            // False keeps the program-data folder and its parent in place.
            if (_removeSettings)
            {
                actions.Add(new DeleteFolderAction(_settings.ProgramDataPath));
                actions.Add(new DeleteFolderIfEmptyAction(Path.GetDirectoryName(_settings.ProgramDataPath)));
            }

            _actions = actions.ToArray();

            return ((IEnumerable<InstallerAction>)_actions).GetEnumerator();
        }

        #endregion
    }
}
