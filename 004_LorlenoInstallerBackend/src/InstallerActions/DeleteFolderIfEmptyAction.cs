/*
 * Deletes a folder only when it exists and holds no files or subfolders. On rollback it recreates
 * the folder, empty, if this action was the one that deleted it.
 */
using System.IO;
using System.Linq;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public sealed class DeleteFolderIfEmptyAction : InstallerAction
    {
        #region Fields

        private readonly string _folderPath;
        /// <summary>
        /// Set only after a deletion, so rollback never creates a folder this action did not
        /// remove.
        /// </summary>
        private bool _actionCompleted;

        #endregion

        #region Constructors

        public DeleteFolderIfEmptyAction(string folderPath)
        {
            _folderPath = folderPath;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return "Removing " + _folderPath; }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            if (!Directory.Exists(_folderPath))
            {
                return;
            }
            // Any entry, file or folder, keeps the folder in place.
            if (Directory.EnumerateFileSystemEntries(_folderPath).Any())
            {
                return;
            }

            FileSystemHelper.DeleteDirectory(_folderPath);
            _actionCompleted = true;
        }

        protected internal override void RollbackI()
        {
            // Only the empty folder comes back, which matches what was deleted.
            if (_actionCompleted && !Directory.Exists(_folderPath))
            {
                Directory.CreateDirectory(_folderPath);
            }
        }

        #endregion
    }
}
