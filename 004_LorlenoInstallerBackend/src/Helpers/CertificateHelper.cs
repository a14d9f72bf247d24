/*
 * Puts the Lorleno.pfx certificate into a personal certificate store and removes it again, either
 * by running certutil or through the X509Store API. The overloads that take account credentials
 * impersonate that Windows account first, so the per-user store of that account is the one
 * changed. The class also reads the local machine personal store to find a certificate by
 * thumbprint and to build a readable name from its subject and issuer, which the port binding
 * lookup in CommonHelper relies on. QuoteArgument escapes the PFX password so certutil receives it
 * as one argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using Lorleno.Common.Configuration;

namespace Lorleno.Installer.Backend.Helpers
{
    /// <summary>
    /// Installs, removes and looks up the LORLENO certificates, either in the machine store or in a
    /// given user's store.
    /// </summary>
    public static class CertificateHelper
    {
        /// <summary>
        /// Imports &lt;cerPath&gt;\Lorleno.pfx with certutil and blocks until it exits;
        /// Process.Start can return null, hence the ?. before WaitForExit. With user set, -user
        /// targets the current user's store, which is the impersonated account's store when called
        /// from the overload below.
        /// </summary>
        public static void InstallCertificates(string cerPath, string pfxPassword, bool user = false)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = @"C:\Windows\System32\certutil.exe",
                Arguments = $"-importPFX {(user ? "-user" : "")} -p {QuoteArgument(pfxPassword)} \"{Path.Combine(cerPath, "Lorleno.pfx")}\"",
                UseShellExecute = false,
                CreateNoWindow = true
            })?.WaitForExit();
        }

        /// <summary>
        /// Splits fullUserName into domain and user, impersonates that account and runs the -user
        /// import, so the certificate lands in that account's personal store; the impersonation
        /// ends when the using block disposes it.
        /// </summary>
        public static void InstallCertificates(string fullUserName, string userPassword, string pfxPassword, string cerPath)
        {
            AccountSettings accountSettings = AccountSettings.FromUserName(fullUserName);
            string domain = accountSettings.Domain;
            string userName = accountSettings.User;
            using (ImpersonationContext.RunAs(domain, userName, userPassword))
            {
                InstallCertificates(cerPath, pfxPassword, true);
            }
        }

        public static void UninstallCertificates(bool user = false)
        {
            // Deletes certificates named "LORLENO for BizTalk" from the personal store. That is the
            // current user's store with -user, otherwise the machine store.
            Process.Start(new ProcessStartInfo
            {
                FileName = @"certutil",
                Arguments = $"-delStore {(user ? "-user" : "")} \"My\" \"LORLENO for BizTalk\"",
                UseShellExecute = false,
                CreateNoWindow = true
            })?.WaitForExit();
        }

        /// <summary>
        /// Same impersonation pattern as the install overload, so the -user deletion acts on that
        /// account's personal store.
        /// </summary>
        public static void UninstallCertificates(string fullUserName, string userPassword)
        {
            AccountSettings accountSettings = AccountSettings.FromUserName(fullUserName);
            string domain = accountSettings.Domain;
            string userName = accountSettings.User;
            using (ImpersonationContext.RunAs(domain, userName, userPassword))
            {
                UninstallCertificates(true);
            }
        }

        /// <summary>
        /// Loads Lorleno.pfx and adds it to the CurrentUser personal store while running as userName.
        /// </summary>
        public static void InstallPfxCertificate(string cerPath, string pfxPassword, string userName,
            string userPassword)
        {
            // This X509Certificate2 constructor takes the password as a SecureString. PersistKeySet
            // keeps the private key with the certificate added to the store.
            var secureStr = new System.Security.SecureString();
            foreach (var c in pfxPassword)
                secureStr.AppendChar(c);
            using (ImpersonationContext.RunAs(AccountSettings.FromUserName(userName, userPassword)))
            {
                // The PFX is loaded and added inside the impersonation so that
                // StoreLocation.CurrentUser in InstallCertificate resolves to userName's store.
                InstallCertificate(new X509Certificate2(Path.Combine(cerPath, "Lorleno.pfx"), secureStr, X509KeyStorageFlags.PersistKeySet), userName);
            }
        }

        /// <summary>
        /// Adds cert to the current account's personal store unless an equal certificate is already
        /// there, so calling it twice leaves one copy. The store is closed in finally even when
        /// Open or Add throws.
        /// </summary>
        public static void InstallCertificate(X509Certificate2 cert, string username)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                if (!store.Certificates.Contains(cert))
                    store.Add(cert);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Gives for example "My Cert (by Issuing CA)": the friendly name when set, otherwise the
        /// CN of the subject, followed by the CN of the issuer.
        /// </summary>
        public static string ToDisplayName(this X509Certificate2 certificate)
        {
            return $"{(string.IsNullOrEmpty(certificate.FriendlyName) ? GetName(certificate.Subject) : certificate.FriendlyName)} (by {GetName(certificate.Issuer)})";
        }

        /// <summary>
        /// Returns a snapshot array of the certificates in the local machine personal store, opened
        /// read-only; store stays null if the constructor throws, hence the ?. in finally.
        /// </summary>
        public static X509Certificate2[] GetCertificates()
        {
            X509Store store = null;
            try
            {
                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.Cast<X509Certificate2>().ToArray();
            }
            finally
            {
                store?.Close();
            }
        }

        /// <summary>
        /// Thumbprints are compared ignoring case, so hex strings in either case match; the result
        /// is null when no machine certificate has that hash.
        /// </summary>
        public static X509Certificate2 GetCertificateByHash(string hash)
        {
            return GetCertificates().FirstOrDefault(x =>
                hash.Equals(x.GetCertHashString(), StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Takes the first comma-separated part starting with "CN=" and strips the prefix, so
        /// "CN=host,O=Org" gives "host". Parts are not trimmed, so only a CN at the start or
        /// directly after a comma is found; otherwise the whole string is returned.
        /// </summary>
        private static string GetName(string str)
        {
            string s = str.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(x => x.StartsWith("CN="));
            if (!string.IsNullOrEmpty(s))
            {
                return s.Replace("CN=", string.Empty);
            }

            return str;
        }

        /// <summary>
        /// Quotes a value by the Windows command-line rules: the text a"b\ becomes "a\"b\\",
        /// because the quote gets one escaping backslash and the trailing backslash is doubled
        /// before the closing quote. Null gives an empty quoted pair.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Backslashes in front of a quote are doubled plus one more to escape the quote
                // itself; in front of any other character they are literal and are written back
                // unchanged.
                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                builder.Append(c);
                backslashes = 0;
            }

            builder.Append('\\', backslashes * 2).Append('"');
            return builder.ToString();
        }

        /// <summary>
        /// Grants user full control of the private key file of cert, located through its unique key
        /// container name; a certificate whose key is not an RSACryptoServiceProvider is left
        /// untouched.
        /// </summary>
        private static void AddAccessToCertificate(X509Certificate2 cert, string user)
        {
            if (!(cert.PrivateKey is System.Security.Cryptography.RSACryptoServiceProvider rsa))
                return;
            var info = new FileInfo(FindKeyLocation(rsa.CspKeyContainerInfo.UniqueKeyContainerName) + "\\" +
                                    rsa.CspKeyContainerInfo.UniqueKeyContainerName);
            var security = info.GetAccessControl();
            var account = new NTAccount(user);
            security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, AccessControlType.Allow));
            info.SetAccessControl(security);
        }

        /// <summary>
        /// Looks for the key file first in the machine key folder under the common application data
        /// path, then in each subfolder of the current account's RSA folder, and returns the first
        /// folder that holds it.
        /// </summary>
        private static string FindKeyLocation(string keyFileName)
        {
            string commonPath =
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                "\\Microsoft\\Crypto\\RSA\\MachineKeys";

            string[] files = Directory.GetFiles(commonPath, keyFileName);
            if (files.Length > 0)
                return commonPath;

            string userPath =
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                "\\Microsoft\\Crypto\\RSA\\";

            string[] directories = Directory.GetDirectories(userPath);

            if (directories.Length > 0)
            {
                foreach (string dir in directories)
                {
                    files = Directory.GetFiles(dir, keyFileName);
                    if (files.Length > 0)
                        return dir;
                }
            }

            return "Private key exists but is not accessible";
        }
    }
}
