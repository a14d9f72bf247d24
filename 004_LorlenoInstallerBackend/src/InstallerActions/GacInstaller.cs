/*
 * Installs an assembly file into the global assembly cache through the System.EnterpriseServices
 * Publish class, and removes it from the cache on rollback.
 */
using System.EnterpriseServices.Internal;
using System.IO;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class GacInstaller : InstallerAction
    {
        #region Fields

        /// <summary>
        /// Each action has one Publish instance, used by both the install call and the removal
        /// call.
        /// </summary>
        private readonly Publish _publish = new Publish();
        private readonly string _assemblyPath;

        #endregion

        #region Constructors

        public GacInstaller(string assemblyPath)
        {
            _assemblyPath = assemblyPath;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Display name used when the action runs inverted.
        /// </summary>
        public override string InvertedName
        {
            get { return string.Format("Removing {0} from GAC", Path.GetFileName(_assemblyPath)); }
        }

        public override string Name
        {
            get { return string.Format("Installing {0} into GAC", Path.GetFileName(_assemblyPath)); }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            _publish.GacInstall(_assemblyPath);
        }

        protected internal override void RollbackI()
        {
            // Removal takes the same file path as the install.
            _publish.GacRemove(_assemblyPath);
        }

        #endregion
    }
}
