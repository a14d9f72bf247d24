using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Installer.Backend;

namespace Lorleno.Installer.Agent.BizTalk.InstallerActions
{
    public class IsolatedHostRegister : InstallerAction
    {
        public override string InvertedName => "Unregistering isolated hosts";
        public override string Name => "Registering isolated hosts";

        protected override void ActionI()
        {
            // Splitting into at most two parts keeps any '=' inside a value. Every entry must
            // contain '=', and duplicate names make ToDictionary throw.
            var variables = ServiceInjectorHelper.GetEnvironmentVariables()
                .Select(v => v.Split(new[] { '=' }, 2))
                .ToDictionary(a => a[0], a => a[1]);
            ISet<string> usersWithEnvironment;
            ISet<string> isolatedHostUsers = AppPoolHelper.GetIsolatedHostUsers();
            ISet<string> updatedUsers = AppPoolHelper.SetEnvironment(isolatedHostUsers, variables, out usersWithEnvironment);
            // Users that already own environment entries are dropped, so only the pools of the
            // others get their profile loading set without a recycle.
            isolatedHostUsers.ExceptWith(usersWithEnvironment);

            try
            {
                AppPoolHelper.SetAppPoolTracking(updatedUsers, true);
                AppPoolHelper.SetAppPoolTracking(isolatedHostUsers, false);
            }
            catch (COMException e)
            {
                // This COM error code ends the step without an error. Any other COM error is
                // rethrown.
                if (e.ErrorCode == unchecked((int)0x80040154))
                {
                    return;
                }

                throw;
            }
        }

        protected override void RollbackI()
        {
            var variables = new HashSet<string>(ServiceInjectorHelper.GetEnvironmentVariables()
                .Select(v => v.Split('=')[0]));
            var errors = new List<Exception>();
            using var environmentClass = new ManagementClass("Win32_Environment");
            using var instances = environmentClass.GetInstances();
            // Matches on name only, so a matching variable is deleted for every user and for the
            // system. A failed delete does not stop the others; the failures are thrown at the end.
            foreach (var variable in instances.Cast<ManagementObject>()
                .Where(mo => variables.Contains(mo["Name"].ToString())))
            {
                try
                {
                    variable.Delete();
                }
                catch (Exception e)
                {
                    errors.Add(e);
                }
            }

            if (errors.Count > 0)
            {
                throw new AggregateException(errors);
            }
        }
    }
}
