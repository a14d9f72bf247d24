/*
 * Wraps netsh.exe to manage firewall rules, HTTP.sys URL reservations and SSL certificate bindings
 * on ports, and adds a few environment queries. Every netsh call goes through TryRunNetsh, which
 * reports success by exit code and captures the output; RunNetsh turns a failure into an exception
 * that carries that output. GetCertificateOnPort parses netsh text with the two regexes and
 * resolves the hash through CertificateHelper against the local machine store. CheckIfInstalled
 * combines registry, folder and service checks to detect an earlier installation.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Lorleno.Installer.Backend.Enums;
using Lorleno.Installer.Backend.Models;
using static Lorleno.Installer.Backend.Helpers.WindowsHelper;
using Environment = System.Environment;

namespace Lorleno.Installer.Backend.Helpers
{
    public static class CommonHelper
    {
        /// <summary>
        /// netsh.exe is taken from the 32-bit system folder; if that file is missing, every netsh
        /// call fails with the fixed message from TryRunNetsh.
        /// </summary>
        private static readonly string NetshPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "netsh.exe");
        /// <summary>
        /// Captures the rest of the line after the first colon that follows "Certificate Hash"; the
        /// AppId regex below captures the text between the braces.
        /// </summary>
        private static readonly Regex CertHashRegex = new Regex(@"Certificate Hash[^:]+: ([^\r\n]+)", RegexOptions.Multiline);
        private static readonly Regex AppIdRegex = new Regex(@"Application ID[^:]+: {(.*)}", RegexOptions.Multiline);

        /// <summary>
        /// A 64-bit process, or a 32-bit process on 64-bit Windows where PROCESSOR_ARCHITEW6432 is
        /// set, reads ProgramFiles(x86); a 32-bit process on 32-bit Windows reads ProgramFiles.
        /// </summary>
        public static string ProgramFilesx86
        {
            get
            {
                if (IntPtr.Size == 8
                    || !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
                {
                    return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                return Environment.GetEnvironmentVariable("ProgramFiles");
            }
        }

        /// <summary>
        /// Any rule with the same name is removed first, ignoring failure, so adding again replaces
        /// the rule instead of duplicating it. Ports 8000 and 8010 give localport=8000-8010, and
        /// without lastPort just 8000. The enum member names are lowercased into the dir and action
        /// values.
        /// </summary>
        public static void AddFirewallRuleForPort(string name, FirewallDirection direction, FirewallAction action,
            int firstPort, int? lastPort = null)
        {
            TryDeleteFirewallRule(name);

            string ports = lastPort.HasValue
                ? string.Join("-", firstPort, lastPort.Value)
                : firstPort.ToString(CultureInfo.InvariantCulture);

            RunNetsh(
                $"advfirewall firewall add rule name=\"{name}\" dir={direction.ToString().ToLower()} localport={ports} protocol=tcp action={action.ToString().ToLower()}");
        }

        public static void AddFirewallRuleForProgram(string name, FirewallDirection direction, FirewallAction action, string programPath)
        {
            TryDeleteFirewallRule(name);

            RunNetsh($"advfirewall firewall add rule name=\"{name}\" dir={direction.ToString().ToLower()} program=\"{programPath}\" protocol=tcp action={action.ToString().ToLower()}");
        }

        /// <summary>
        /// Returns true when any trace of the product exists: an uninstall registry entry, the
        /// install or program data folder, or the service.
        /// </summary>
        public static bool CheckIfInstalled(Settings settings)
        {
            using var uninstallKey = RegistryHelper.GetUninstallKey();
            return uninstallKey.GetSubKeyNames().Contains(settings.ProductName) ||
                   Directory.Exists(settings.InstallPath) ||
                   Directory.Exists(settings.ProgramDataPath) ||
                   ServiceHelper.GetService(settings.ServiceName) != null;
        }

        /// <summary>
        /// Deletes only when show finds the rule; a delete that then fails throws through RunNetsh.
        /// </summary>
        public static void DeleteFirewallRule(string name)
        {
            if (TryRunNetsh($"advfirewall firewall show rule name=\"{name}\"", out _))
            {
                RunNetsh($"advfirewall firewall delete rule name=\"{name}\"");
            }
        }

        /// <summary>
        /// Packs the major version into the upper 16 bits and the minor into the lower ones: 6.1
        /// gives 0x00060001 (393217), and 10.0 gives 0x000A0000 (655360).
        /// </summary>
        public static WindowsVersion GetWindowsVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            return (WindowsVersion)((os.Version.Major << 16) | os.Version.Minor);
        }

        /// <summary>
        /// Returns false instead of throwing when netsh fails, for example when no rule of that
        /// name exists.
        /// </summary>
        public static bool TryDeleteFirewallRule(string name)
        {
            return TryRunNetsh($"advfirewall firewall Delete rule name=\"{name}\"", out _);
        }

        public static void DeleteUrlAcl(string url)
        {
            RunNetsh($"http delete urlacl url={url}");
        }

        /// <summary>
        /// Binds the certificate to the port on all IPv4 addresses; the tripled braces emit the app
        /// id inside literal braces, as appid={guid}.
        /// </summary>
        public static bool SetSslCertificateOnPort(int port, Certificate certificate)
        {
            return TryRunNetsh(
                $"http add sslcert ipport=0.0.0.0:{port} certhash={certificate.Value.Thumbprint} appid={{{certificate.AppId}}}", out _);
        }

        public static bool DeleteSslCertificateOnPort(int port)
        {
            return TryRunNetsh($"http delete sslcert 0.0.0.0:{port}", out _);
        }

        public static bool ReserveUrlAclForEveryone(string url)
        {
            return TryRunNetsh($"http add urlacl url={url} user=Everyone", out _);
        }

        /// <summary>
        /// Returns null when netsh fails, when no hash line is found, or when the hash is not in
        /// the local machine personal store; a missing app id yields Guid.Empty.
        /// </summary>
        public static Certificate GetCertificateOnPort(int port)
        {
            if (!TryRunNetsh($" http show sslcert ipport=0.0.0.0:{port}", out string output))
            {
                return null;
            }

            var match = CertHashRegex.Match(output);
            if (!match.Success)
            {
                return null;
            }

            var certificate = CertificateHelper.GetCertificateByHash(match.Groups[1].Value);

            match = AppIdRegex.Match(output);

            if (certificate != null)
            {
                return new Certificate
                {
                    Name = certificate.ToDisplayName(),
                    Value = certificate,
                    AppId = match.Success ? Guid.Parse(match.Groups[1].Value) : Guid.Empty
                };
            }

            return null;
        }

        private static void RunNetsh(string args)
        {
            if (!TryRunNetsh(args, out string output))
            {
                throw new Exception(output);
            }
        }

        /// <summary>
        /// Waits for netsh to exit, then reads standard output; on a non-zero exit the error stream
        /// is appended so the caller sees both.
        /// </summary>
        private static bool TryRunNetsh(string args, out string output)
        {
            if (!File.Exists(NetshPath))
            {
                output = "Windows firewall is not available or its version is too old.";
                return false;
            }

            using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                Arguments = args,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                FileName = NetshPath
            });

            process.WaitForExit();
            output = process.StandardOutput.ReadToEnd();
            if (process.ExitCode != 0)
            {
                output = string.Join(Environment.NewLine, output, process.StandardError.ReadToEnd());
            }
            return process.ExitCode == 0;
        }
    }
}
