/*
 * Writes a resource embedded in an assembly out to a file, and deletes that file again on
 * rollback.
 */
using System.IO;
using System.Reflection;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class CopyFromResourcesAction : InstallerAction
    {
        #region Fields

        private readonly Assembly _assembly;
        private readonly string _sourcePath;
        private readonly string _destinationPath;

        #endregion

        #region Constructors

        public CopyFromResourcesAction(Assembly assembly, string sourcePath, string destPath)
        {
            _assembly = assembly;
            _sourcePath = sourcePath;
            _destinationPath = destPath;
        }

        #endregion

        #region Properties

        public override string InvertedName
        {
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
            // The resource name is the assembly's simple name, a dot, then the source path. For
            // example, assembly Setup and source path Files.app.cfg give Setup.Files.app.cfg. The
            // lookup uses that exact name, so the source path must be given in resource-name form.
            string resourceName = string.Format("{0}.{1}", _assembly.GetName().Name, _sourcePath);

            using (Stream resource = _assembly.GetManifestResourceStream(resourceName))
            {
                // GetManifestResourceStream returns null for an unknown name, and this turns that
                // into a FileNotFoundException carrying the name looked up.
                if (resource == null)
                {
                    throw new FileNotFoundException("Could not find resource " + resourceName, resourceName);
                }

                // File.Create overwrites an existing destination file.
                using (FileStream file = File.Create(_destinationPath))
                {
                    resource.CopyTo(file);
                }
            }
        }

        protected internal override void RollbackI()
        {
            // Deletes the destination whether or not it existed before ActionI.
            if (File.Exists(_destinationPath))
            {
                File.Delete(_destinationPath);
            }
        }

        #endregion
    }
}
