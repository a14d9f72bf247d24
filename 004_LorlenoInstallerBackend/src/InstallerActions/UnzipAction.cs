/*
 * Installer step that extracts a zip embedded as a manifest resource into a folder and, on
 * rollback, deletes that folder with everything in it.
 */
using System.IO;
using System.Reflection;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{

    public class UnzipAction : InstallerAction
    {
        private readonly Assembly _assembly;
        private readonly string _destinationPath;
        private readonly string _sourcePath;

        public UnzipAction(Assembly assembly, string sourcePath, string destPath)
        {
            _assembly = assembly;
            _sourcePath = sourcePath;
            _destinationPath = destPath;
        }

        public override string InvertedName => "Removing files";
        public override string Name => "Unpacking files";

        protected internal override void ActionI()
        {
            // The resource name is prefixed with the assembly's simple name, so assembly
            // Lorleno.Installer with source agent.zip gives Lorleno.Installer.agent.zip.
            using (Stream source = _assembly.GetManifestResourceStream($"{_assembly.GetName().Name}.{_sourcePath}"))
            {
                FileSystemHelper.UnzipFile(source, _destinationPath);
            }
        }

        protected internal override void RollbackI()
        {
            FileSystemHelper.DeleteDirectory(_destinationPath);
        }
    }
}
