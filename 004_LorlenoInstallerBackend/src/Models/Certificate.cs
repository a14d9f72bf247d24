/*
 * Holds a certificate together with its name and an application GUID; it has no logic.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lorleno.Installer.Backend.Models
{
    public class Certificate
    {
        public string Name { get; set; }

        public Guid AppId { get; set; }

        public X509Certificate2 Value { get; set; }
    }
}
