/*
 * Checks a license key against a public key read from an embedded resource of the entry assembly.
 * LicenseEncoder decodes the key, and the decoded license decides between valid, expired and not
 * valid.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using Lorleno.Common.Licensing;
using Lorleno.Common.Management;
using LicenseKeyExtensions = Lorleno.Common.Helpers.LicenseKeyExtensions;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public class LicenseValidationRule : LorlenoValidationRule
    {
        public string KeyResourcePath { get; set; }

        public override LorlenoValidationRule Clone()
        {
            return new LicenseValidationRule { KeyResourcePath = KeyResourcePath };
        }

        protected override ValidationResult ValidateI(object value, CultureInfo cultureInfo)
        {
            var appAssembly = Assembly.GetEntryAssembly();
            // With entry assembly Setup and KeyResourcePath Keys.pub, the resource looked up is
            // Setup.Keys.pub.
            var resourceName = string.Format("{0}.{1}", appAssembly.GetName().Name, KeyResourcePath);
            Stream stream = appAssembly.GetManifestResourceStream(resourceName);
            // A wrong path throws instead of returning a failed result.
            if (stream == null)
                throw new ArgumentException("KeyResourcePath is wrong.");
            string publicKey;
            using (StreamReader sr = new StreamReader(stream))
            {
                publicKey = sr.ReadToEnd();
            }
            
            using (var le = new LicenseEncoder(publicKey))
            {
                var license = le.Decode((string) value);
                if (license != null && LicenseKeyExtensions.IsValid(license))
                    return ValidationResult.ValidResult;
                // A decoded license that fails IsValid is reported as expired; a null decode means
                // the key was not accepted.
                return license != null ? new ValidationResult(false, "The license key is expired.") : new ValidationResult(false, "The license key is not valid.");
            }
        }
    }
}
