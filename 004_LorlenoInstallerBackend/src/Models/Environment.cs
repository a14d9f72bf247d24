/*
 * Describes an environment by group id, name, domain and time zone id; ToString returns the name,
 * so lists display it.
 */
using System;

namespace Lorleno.Installer.Backend.Models
{
    public class Environment
    {
        public Guid GroupId { get; set; }

        public string Name { get; set; }

        public string DomainName { get; set; }

        public string TimeZoneId { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
