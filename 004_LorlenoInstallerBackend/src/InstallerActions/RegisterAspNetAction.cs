/*
 * Asks IISHelper to register ASP.NET in IIS, ignoring any failure, and does nothing on rollback.
 */
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.InstallerActions
{
    /// <summary>
    /// Register aspnet version in IIS.
    /// </summary>
    public class RegisterAspNetAction : InstallerAction
    {
        public override string Name { get { return "Registering ASP.NET in IIS"; } }

        protected internal override void ActionI()
        {
            // Any exception is swallowed, so a failure here never stops the install.
            try
            {
                IISHelper.RegisterAspNet();
            }
            catch 
            { 
            }
        }

        protected internal override void RollbackI()
        {
           
        }
    }
}
