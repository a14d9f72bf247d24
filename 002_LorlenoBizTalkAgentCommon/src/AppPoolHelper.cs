/*
 * Adjusts local IIS application pools and per-user environment variables for the Windows accounts
 * that run isolated BizTalk host instances. Accounts are compared as SID strings.
 * GetIsolatedHostUsers turns host instance logons into SIDs, and the pool methods translate each
 * pool's configured user the same way before checking membership. The pool methods open the local
 * server through ServerManager, turn on ProcessModel.LoadUserProfile, commit only when something
 * changed, and may recycle pools. SetEnvironment writes the variables through the WMI
 * Win32_Environment class.
 */
namespace Lorleno.BizTalk.Agent.Common
{
    using Microsoft.Web.Administration;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.Security.Principal;
    using System;

    public static class AppPoolHelper
    {
        public static void EnableLoadUserProfileInPoolsForUsers(ICollection<string> users)
        {
            var dirty = false;

            using (var serverManager = ServerManager.OpenRemote("localhost"))
            {
                foreach (var appPool in serverManager.ApplicationPools)
                {
                    var userName = appPool.ProcessModel.UserName;

                    // Pools without an explicit user name are skipped, since only named accounts
                    // can be translated to a SID. A name that cannot be translated throws out of
                    // the method.
                    if (string.IsNullOrWhiteSpace(userName)) continue;

                    var sid = new NTAccount(userName).Translate(typeof(SecurityIdentifier)).Value;

                    // Pools that already load the user profile are left alone, so an unchanged
                    // server is never committed.
                    if (!users.Contains(sid) || appPool.ProcessModel.LoadUserProfile) continue;

                    appPool.ProcessModel.LoadUserProfile = true;
                    dirty = true;
                }

                // CommitChanges runs once for all changes, and only if at least one pool changed.
                if (dirty)
                {
                    serverManager.CommitChanges();
                }
            }
        }

        public static ISet<string> GetIsolatedHostUsers()
        {
            // Logons are made distinct before translation so each account is looked up once; the
            // HashSet also merges different spellings that map to the same SID.
            return new HashSet<string>(HostInstanceLogon
                .GetIsolatedHostInstanceLogons(Environment.MachineName)
                .Select(l => l.Logon)
                .Distinct()
                .Select(n => new NTAccount(n).Translate(typeof(SecurityIdentifier)).Value));
        }

        public static void RecycleAppPoolsForUsers(ICollection<string> users)
        {
            using (var serverManager = ServerManager.OpenRemote("localhost"))
            {
                foreach (var appPool in serverManager.ApplicationPools)
                {
                    var userName = appPool.ProcessModel.UserName;

                    if (string.IsNullOrWhiteSpace(userName)) continue;

                    var sid = new NTAccount(userName).Translate(typeof(SecurityIdentifier)).Value;

                    if (!users.Contains(sid)) continue;

                    // Every matching pool is recycled, whether or not its settings changed.
                    appPool.Recycle();
                }
            }
        }

        /// <summary>
        /// When recycleUnconditionally is false, no pool is recycled, not even one whose
        /// LoadUserProfile was just turned on. When it is true, every matching pool is recycled.
        /// </summary>
        public static void SetAppPoolTracking(ICollection<string> users, bool recycleUnconditionally)
        {
            var dirty = false;
            var recyclePools = new List<ApplicationPool>();

            using (var serverManager = ServerManager.OpenRemote("localhost"))
            {
                foreach (var appPool in serverManager.ApplicationPools)
                {
                    var userName = appPool.ProcessModel.UserName;

                    if (string.IsNullOrWhiteSpace(userName)) continue;

                    var sid = new NTAccount(userName).Translate(typeof(SecurityIdentifier)).Value;

                    if (!users.Contains(sid)) continue;

                    if (!appPool.ProcessModel.LoadUserProfile)
                    {
                        appPool.ProcessModel.LoadUserProfile = true;
                        dirty = true;
                    }

                    if (recycleUnconditionally)
                    {
                        recyclePools.Add(appPool);
                    }
                }

                if (dirty)
                {
                    serverManager.CommitChanges();
                }

                // Recycling happens after CommitChanges, so pools restart once the profile setting
                // has been committed.
                foreach (var recyclePool in recyclePools)
                {
                    recyclePool.Recycle();
                }
            }
        }

        /// <summary>
        /// Returns the SIDs whose environment was changed. existingUsers receives the SID of every
        /// account that has any Win32_Environment entry, isolated or not.
        /// </summary>
        public static ISet<string> SetEnvironment(ISet<string> isolatedHostUsers, Dictionary<string, string> environmentVariables, out ISet<string> existingUsers)
        {
            var usersWithUpdatedEnvironment = new HashSet<string>();

            existingUsers = new HashSet<string>();

            var errors = new List<Exception>();
            using var environmentClass = new ManagementClass("Win32_Environment");
            using var instances = environmentClass.GetInstances();
            // Entries are grouped by their UserName value, so each group holds one account's
            // variables.
            var userGroups = from mo in instances.Cast<ManagementObject>() group mo by mo["UserName"].ToString();

            foreach (var userVariables in userGroups)
            {
                try
                {
                    var sid = new NTAccount(userVariables.Key).Translate(typeof(SecurityIdentifier)).Value;

                    existingUsers.Add(sid);

                    // Two names can translate to the same SID; the first group that updates it
                    // wins and later groups for it are skipped.
                    if (usersWithUpdatedEnvironment.Contains(sid) || !isolatedHostUsers.Contains(sid)) continue;

                    var variablesByName = userVariables.ToDictionary(mo => mo["Name"].ToString());

                    if (environmentVariables
                        .Aggregate(false, (current, variable) => SetEnvironmentVariable(userVariables.Key, environmentClass, variablesByName, variable.Key, variable.Value) || current))
                    {
                        usersWithUpdatedEnvironment.Add(sid);
                    }
                }
                catch (Exception e)
                {
                    // A failure for one account is collected, and the loop goes on with the next
                    // account.
                    errors.Add(e);
                }
            }

            return usersWithUpdatedEnvironment;
        }

        private static bool SetEnvironmentVariable(string userName, ManagementClass environmentClass, IDictionary<string, ManagementObject> variablesByName, string key, string value)
        {
            ManagementObject environmentVariable;

            if (variablesByName.TryGetValue(key, out environmentVariable))
            {
                // A value equal ignoring case counts as unchanged and is not written.
                if (string.Equals(value, environmentVariable["VariableValue"].ToString(), StringComparison.OrdinalIgnoreCase)) return false;

                environmentVariable["VariableValue"] = value;
                environmentVariable.Put();
            }
            else
            {
                var newInstance = environmentClass.CreateInstance();

                // A null new instance means nothing was written, so false is returned.
                if (newInstance == null) return false;

                newInstance["Name"] = key;
                newInstance["VariableValue"] = value;
                newInstance["UserName"] = userName;
                newInstance.Put();
            }

            // True means an existing value was replaced or a new variable was created.
            return true;
        }
    }
}
