using System.IO;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    /// <summary>
    /// Moves the folder aside before deleting it so rollback can put it back.
    /// </summary>
    public sealed class DeleteFolderAction : InstallerAction
    {
        #region Fields

        private readonly string _folderPath;
        private bool _actionComplete;
        private string _backupPath;

        #endregion

        #region Constructors

        public DeleteFolderAction(string folderPath)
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
            // A missing folder leaves _actionComplete false, so rollback does nothing.
            if (!Directory.Exists(_folderPath))
            {
                return;
            }
            // The backup path is a random name in the temp folder, so it does not clash with
            // existing temp folders.
            _backupPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
            try
            {
                // If the move fails, the folder is still deleted, with no backup, and rollback
                // has nothing to put back.
                FileSystemHelper.MoveDirectory(_folderPath, _backupPath);
                _actionComplete = true;
            }
            catch
            {
                //Unable to rollback previous directory, just remove old one.
            }
            FileSystemHelper.DeleteDirectory(_folderPath);
        }

        protected internal override void RollbackI()
        {
            if (!_actionComplete)
            {
                return;
            }
            // The flag is cleared first so a repeated rollback does not try to move the folder
            // again.
            _actionComplete = false;
            FileSystemHelper.MoveDirectory(_backupPath, _folderPath);
            FileSystemHelper.DeleteDirectory(_backupPath);
        }

        /// <summary>
        /// The backup is removed on dispose; any failure is ignored.
        /// </summary>
        protected override void DisposeUnmanaged()
        {
            base.DisposeUnmanaged();
            try
            {
                FileSystemHelper.DeleteDirectory(_backupPath);
            }
            catch
            {
                //If folder still exists or not we can't help it.
            }
        }

        #endregion
    }
}
