/*
 * Checks credentials by trying to impersonate the user: Status is true when impersonation starts
 * and false when it throws.
 */
using System;
using Lorleno.Common.Configuration;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend.Requirements
{
    public class UserPasswordRequirement : IRequirement
    {
        private readonly Credentials _user;

        public UserPasswordRequirement(Credentials user)
        {
            _user = user;
        }

        public string Text
        {
            get
            {
                return "User authentication";
            }
        }

        public bool? Status
        {
            get
            {
                IDisposable context = null;

                try
                {
                    // Each read of Status runs this again, so the result is a live check rather
                    // than a cached one.
                    context = ImpersonationContext.RunAs(_user.ToAccountSettings());

                    return true;
                }
                catch
                {
                    // Any exception counts as failure, so the cause is not reported.
                    return false;
                }
                finally
                {
                    // Disposing ends the impersonation before Status returns.
                    if (context != null)
                    {
                        context.Dispose();
                    }
                }
            }
        }
    }
}
