/*
 * Suppresses repeated error logging per agent activity. After one exception is written for an
 * activity, further ones are dropped until a success or a flush for that activity clears its flag.
 * AgentActivityLogger binds one activity so monitors can take a plain ILogger, and every logger
 * made for the same activity shares one flag.
 */
using System;
using System.Linq;
using Lorleno.Common.Logging;
using Lorleno.Common.Helpers;
using System.Collections.Generic;

namespace Lorleno.BizTalk.Agent
{
    class AgentLogger
    {
        readonly ILogAdapter _log;

        /// <summary>
        /// Holds one flag per AgentActivity value, all false at start; true means an error has been
        /// written since the last reset.
        /// </summary>
        readonly Dictionary<AgentActivity, bool> _hasLoggedException;

        public AgentLogger(ILogAdapter log)
        {
            _log = log;
            _hasLoggedException =
                ((AgentActivity[])Enum.GetValues(typeof(AgentActivity))).ToDictionary(value => value, v => false);
        }

        public void Flush(AgentActivity activity)
        {
            _hasLoggedException[activity] = false;
        }

        public ILogger GetActivityLogger(AgentActivity activity)
        {
            return new AgentActivityLogger(this, activity);
        }

        public void LogException(AgentActivity activity, string format, params object[] args)
        {
            // Unspecified is never suppressed. Example: two BizTalk failures in a row write one
            // error, and after LogSuccess or Flush the next failure is written again.
            if (activity == AgentActivity.Unspecified || !_hasLoggedException[activity])
            {
                _log.WriteError(format, args);
                _hasLoggedException[activity] = true;
            }
        }

        public void LogSuccess(AgentActivity[] activities, string format, params object[] args)
        {
            _log.WriteNotice(format, args);
            foreach (var activity in activities)
            {
                _hasLoggedException[activity] = false;
            }
        }

        class AgentActivityLogger : ILogger
        {
            readonly AgentActivity _activity;

            readonly AgentLogger _logger;

            public AgentActivityLogger(AgentLogger logger, AgentActivity activity)
            {
                _logger = logger;
                _activity = activity;
            }

            public void Flush()
            {
                _logger.Flush(_activity);
            }

            public void LogException(string format, params object[] args)
            {
                _logger.LogException(_activity, format, args);
            }

            public void LogSuccess(string format, params object[] args)
            {
                _logger.LogSuccess(new[] { _activity }, format, args);
            }
        }
    }
}
