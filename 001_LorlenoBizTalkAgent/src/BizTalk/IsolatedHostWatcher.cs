/*
 * Keeps isolated host users' app pools in step with the environment variables from
 * ServiceInjectorHelper on each iteration of the base runner. Each pass sets the variables on
 * those pools, recycles the pools that changed, and enables load user profile on the rest. A
 * per-day set of users skips repeat configuration until the UTC date changes. Failures are logged
 * at most hourly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InoSoft.Tools;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Common.Helpers;

namespace Lorleno.BizTalk.Agent.BizTalk
{
    internal class IsolatedHostWatcher : AsyncIterationRunner
    {
        private static readonly TimeSpan LogInterval = TimeSpan.FromHours(1);
        
        private readonly ILogger _log;

        private readonly HashSet<string> _usersWithLoadProfileConfigured = new HashSet<string>();
        private DateTime _loadProfileConfiguredTime = DateTime.MinValue;
        private DateTime _lastLogTime = DateTime.MinValue;

        public IsolatedHostWatcher(int iterationTime, ILogger log) : base(iterationTime)
        {
            _log = log;
        }

        protected override void OnRunIterationException(Exception ex)
        {
            base.OnRunIterationException(ex);
            
            // The first failure always logs, since _lastLogTime starts at MinValue.
            if (DateTime.UtcNow - _lastLogTime < LogInterval)
                return;

            _lastLogTime = DateTime.UtcNow;
            _log.LogException($"An exception occurred while checking the isolated host tracking:{Environment.NewLine}{ex.ToString().EscapeFormatting()}");
        }

        protected override void RunIteration()
        {
            var variables = ServiceInjectorHelper.GetEnvironmentVariables()
                .Select(v => v.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a[1]);

            var users = AppPoolHelper.GetIsolatedHostUsers();
            var updatedUsers = AppPoolHelper.SetEnvironment(users, variables, out _);
            AppPoolHelper.RecycleAppPoolsForUsers(updatedUsers);

            // Users whose pools were just recycled are skipped, as are users already configured
            // today.
            users.ExceptWith(updatedUsers);
            users.ExceptWith(_usersWithLoadProfileConfigured);
            AppPoolHelper.EnableLoadUserProfileInPoolsForUsers(users);

            var date = DateTime.UtcNow.Date;
            // Clearing on a new UTC date lets users be configured again the next day.
            if (_loadProfileConfiguredTime != date)
            { 
                _usersWithLoadProfileConfigured.Clear();
                _loadProfileConfiguredTime = date;
            }

            _usersWithLoadProfileConfigured.UnionWith(users);
        }
    }
}
