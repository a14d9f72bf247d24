/*
 * Registers a COM DLL by running Regsvr32 silently and waiting for it, and unregisters it the same
 * way on rollback. The 32- or 64-bit copy of Regsvr32 is chosen to match the DLL, and a non-zero
 * exit code becomes an exception.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class DllRegisterAction : InstallerAction
    {
        #region Fields

        private readonly bool _is64BitDll;
        private readonly string _path;

        #endregion

        #region Constructors

        public DllRegisterAction(string path, bool is64BitDll)
        {
            _path = path;
            _is64BitDll = is64BitDll;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return "Registering " + Path.GetFileName(_path); }
        }

        #endregion

        #region Methods

        protected internal override void ActionI()
        {
            RunRegsvr32(true, _path, _is64BitDll);
        }

        protected internal override void RollbackI()
        {
            RunRegsvr32(false, _path, _is64BitDll);
        }

        private static void RunRegsvr32(bool install, string path, bool is64BitDll)
        {
            // SpecialFolder.System is the native system folder and SystemX86 the 32-bit one, so a
            // 32-bit DLL is handled by the 32-bit Regsvr32.
            using var process = Process.Start(new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(is64BitDll ? Environment.SpecialFolder.System : Environment.SpecialFolder.SystemX86), "Regsvr32.exe"))
            {
                // /s suppresses dialogs, install passes /i and uninstall passes /u, and the path
                // is quoted so spaces in it survive.
                Arguments = string.Format("/s {0} \"{1}\"", install ? "/i" : "/u", path),
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            });

            if (process == null)
            {
                throw new Exception("Process didn't started.");
            }

            // Blocks until Regsvr32 ends, with no timeout.
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new Exception($"Regsvr32 exited with code {process.ExitCode}.");
            }
        }

        #endregion
    }
}
