/*
 * Holds a user name and password, and converts them to AccountSettings for the common
 * configuration code.
 */
using Lorleno.Common.Configuration;

namespace Lorleno.Installer.Backend.Models
{
    public class Credentials
    {
        #region Constructors

        public Credentials()
        {
            // Password starts non-null, so GetValue can be called before any password is set.
            Password = new SecurePassword();
        }

        #endregion

        #region Properties

        public string UserName { get; set; }

        public SecurePassword Password { get; set; }

        #endregion

        #region Methods

        public AccountSettings ToAccountSettings()
        {
            return AccountSettings.FromUserName(UserName, Password.GetValue());
        }

        #endregion
    }
}
