using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Lorleno.Installer.Backend.Helpers
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Extracts every entry of the zip under the destination, overwriting files already there.
        /// </summary>
        public static void UnzipFile(Stream source, string destinationPath)
        {
            using (var archive = new ZipArchive(source, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(destinationPath, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Folder entries have no name and hold nothing to write.
                    if (entry.Name.Length > 0)
                    {
                        entry.ExtractToFile(path, true);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the folder and all it holds; a missing folder is not an error.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public static void MoveDirectory(string sourcePath, string destinationPath)
        {
            Directory.Move(sourcePath, destinationPath);
        }

        /// <summary>
        /// The assembly version of the program file.
        /// </summary>
        public static Version CheckVersion(string path)
        {
            return AssemblyName.GetAssemblyName(path).Version;
        }
    }
}
