/*
 * Wires one configuration to a BizTalk environment API and to the monitors that report to it:
 * statistics, messages, host instances, topology and, optionally, the isolated host watcher. The
 * constructor builds everything and throws if the group's database connections can't be found.
 * Start and Stop then run the monitors, and Dispose calls Stop.
 */
using Lorleno.BizTalk.Agent.BizTalk;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Common.Logging;
using System;

namespace Lorleno.BizTalk.Agent
{
    class LorlenoAgentInstance : IDisposable
    {
        /// <summary>
        /// The period in milliseconds is one minute, shared by the statistics, message and host
        /// instance monitors. Topology runs every 500 ms and the watcher every 300000 ms, which is
        /// five minutes.
        /// </summary>
        private const int IterationTime = 60000;

        private readonly AgentConfiguration _agentConfiguration;

        private readonly AgentLogger _logger;

        private readonly IsolatedHostWatcher _isolatedHostWatcher;

        private readonly HostInstanceMonitor _hostInstanceMonitor;

        private readonly MessageMonitor _messageMonitor;

        private readonly TopologyMonitor _topologyMonitor;

        private readonly StatisticsMonitor _statisticsMonitor;

        public LorlenoAgentInstance(AgentConfiguration agentConfiguration, ILogAdapter log)
        {
            _agentConfiguration = agentConfiguration;
            _logger = new AgentLogger(log);
            // api/ is resolved relative to HostName, so all of the environment client's URIs sit
            // under that path.
            var api = new BizTalkApi(new Uri(new Uri(agentConfiguration.HostName), "api/"),
                agentConfiguration.Token.GetValue()).BizTalkForEnvironment(agentConfiguration.EnvironmentId);
            var btsConnectionStrings =
                BizTalkConnectionStrings.GetBizTalkConnectionStrings(agentConfiguration.BizTalkGroupName);
            // Throwing lets LorlenoAgent log the error and skip only this configuration.
            if (btsConnectionStrings == null)
            {
                throw new Exception("Failed to initialize connections to BizTalk databases.");
            }

            _statisticsMonitor = new StatisticsMonitor(api, IterationTime, _agentConfiguration);
            // The message and topology monitors start their tracker and synchronizer in their
            // constructors, so they gather data before Start. All three loggers share
            // AgentActivity.BizTalk, so an error written by one suppresses the others' errors
            // until a success resets the flag.
            _messageMonitor = new MessageMonitor(api, IterationTime, _agentConfiguration,
                _logger.GetActivityLogger(AgentActivity.BizTalk));
            _hostInstanceMonitor = new HostInstanceMonitor(api, IterationTime);
            _topologyMonitor = new TopologyMonitor(api, 500,
                btsConnectionStrings.MgmtConnectionString, _logger.GetActivityLogger(AgentActivity.BizTalk));
            _isolatedHostWatcher = new IsolatedHostWatcher(60 * 1000 * 5,
               _logger.GetActivityLogger(AgentActivity.BizTalk));
        }

        void IDisposable.Dispose()
        {
            Stop();
        }

        public void Start()
        {
	        _topologyMonitor.Start();
            _hostInstanceMonitor.Start();
            _statisticsMonitor.Start();
            _messageMonitor.Start();

            if (_agentConfiguration.WatchBizTalkHostEnvironment)
            {
                _isolatedHostWatcher.Start();
            }
        }

        public void Stop()
        {
            if (_agentConfiguration.WatchBizTalkHostEnvironment)
            {
                _isolatedHostWatcher.Stop();
            }

	        _messageMonitor.Stop();
	        _statisticsMonitor.Stop();
            _hostInstanceMonitor.Stop();
            _topologyMonitor.Stop();
            _topologyMonitor.Dispose();
            _messageMonitor.Dispose();
        }
    }
}
