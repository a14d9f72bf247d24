/*
 * Runs aspnet_regiis -i from the running runtime's folder with no window, then waits for it to
 * exit.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Lorleno.Installer.Backend.Helpers
{
    public static class IISHelper
    {
        /// <summary>
        /// Runs the framework's aspnet_regiis -i and waits for it.
        /// </summary>
        public static void RegisterAspNet()
        {
            // The tool is taken from the current CLR's directory, so its version follows this
            // process's runtime.
            var process = Process.Start(new ProcessStartInfo(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "aspnet_regiis.exe"), "-i")
            {
                CreateNoWindow = true,
                UseShellExecute = false
            });
            // Process.Start can return null, and then there is nothing to wait on.
            process?.WaitForExit();
        }
    }
}
