/*
 * Gathers the data entered during installation: two sets of credentials, the environment, the
 * install path and the server address.
 */
using System;

namespace Lorleno.Installer.Backend.Models
{
    public class InstallationData
    {
        #region Constructors

        public InstallationData()
        {
            // Both credential objects are created here and their setters are private, so callers
            // fill them in place.
            this.LorlenoUser = new Credentials();
            this.WindowsUser = new Credentials();
        }

        #endregion

        #region Properties

        public Credentials LorlenoUser { get; private set; }

        public Credentials WindowsUser { get; private set; }

        public Environment Environment { get; set; }

        public string InstallPath { get; set; }
 
        public string ServerAddress {
            get
            {
                // In SaaS mode the getter returns a fixed address and ignores any value that was
                // set.
                if (GlobalSettings.IsSaaS)
                {
                    return "https://api.monitoring.example";
                }
                return _serverAddress;
            }
            set { _serverAddress = value; }
        }
        private string _serverAddress;
        #endregion
    }
}
