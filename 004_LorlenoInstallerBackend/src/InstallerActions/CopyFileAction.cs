/*
 * Copies one file to a destination, overwriting any file already there; rollback deletes the
 * destination file.
 */
using System.IO;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class CopyFileAction : InstallerAction
    {
        #region Fields

        private readonly string _sourcePath;
        private readonly string _destinationPath;

        #endregion

        #region Constructors

        public CopyFileAction(string sourcePath, string destPath)
        {
            _sourcePath = sourcePath;
            _destinationPath = destPath;
        }

        #endregion

        #region Properties

        public override string InvertedName
        {
            // Used as the display name when this action is wrapped by an inversion.
            get { return "Removing " + Path.GetFileName(_sourcePath); }
        }

        public override string Name
        {
            get { return "Copying " + Path.GetFileName(_sourcePath); }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            File.Copy(_sourcePath, _destinationPath, true);
        }

        protected internal override void RollbackI()
        {
            // Nothing records whether the destination existed before the copy, so a file it
            // overwrote is deleted rather than restored.
            if (File.Exists(_destinationPath))
            {
                File.Delete(_destinationPath);
            }
        }

        #endregion
    }
}
