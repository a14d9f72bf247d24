/*
 * Supplies the ordered install actions: register the product, tie cleanup of the install folder's
 * parent to rollback, unpack the embedded archive into the install path, then copy the packed
 * installer to the uninstaller path. The array is built on first enumeration and reused after
 * that.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class ApplicationInstaller : IEnumerable<InstallerAction>
    {
        #region Fields

        private readonly Assembly _assembly;

        private readonly string _resourcePath;

        private readonly Settings _settings;

        private InstallerAction[] _actions;

        #endregion

        #region Constructors

        public ApplicationInstaller(Assembly assembly, string resourcePath, string packedInstallerPath, Settings settings)
        {
            PackedInstallerPath = packedInstallerPath;
            _assembly = assembly;
            _settings = settings;
            _resourcePath = resourcePath;
        }

        #endregion

        #region Properties

        public string PackedInstallerPath { get; set; }

        #endregion

        #region Methods

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<InstallerAction> GetEnumerator()
        {
            if (_actions == null)
            {
                // The array is built once, so a later change to PackedInstallerPath does not reach
                // the copy action.
                _actions = new InstallerAction[]
                {
                    new RegisterAppAction(_settings),
                    new DeleteFolderIfEmptyAction(Path.GetDirectoryName(_settings.InstallPath)).Invert(),
                    new UnzipAction(_assembly, _resourcePath, _settings.InstallPath),
                    new CopyFileAction(PackedInstallerPath, _settings.UninstallerPath)
                };
            }

            return ((IEnumerable<InstallerAction>)_actions).GetEnumerator();
        }

        #endregion
    }
}
