/*
 * Periodically compares local BizTalk topology timestamps with the server's. It publishes the
 * changed nodes, together with the links read separately, through TopologyUpdated.
 */
using System;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Topology;
using Lorleno.Sdk;
using InoSoft.Tools;
using Lorleno.Common.Logging;

namespace Lorleno.BizTalk.Agent
{
    public class TopologySynchronizer : AsyncIterationRunner
    {
        private readonly BizTalkEnvironmentApi _api;
        private readonly TopologyProvider _provider;
        private readonly ILogger _log;

        internal TopologySynchronizer(BizTalkEnvironmentApi api, int queryInterval, int updateInterval, string mgmtConnectionString, ILogger log)
            : base(updateInterval)
        {
            _api = api;
            _log = log;
            _provider = new TopologyProvider(mgmtConnectionString, queryInterval);
        }

        /// <summary>
        /// Handlers run on the runner's thread and receive the sender, the changed nodes and the
        /// links.
        /// </summary>
        public event Action<TopologySynchronizer, BtsNode[], Link[]> TopologyUpdated;

        /// <summary>
        /// Local timestamps go to the server, which returns the nodes that changed; only those are
        /// read in full. Any failure is logged and skips the iteration without raising the event.
        /// </summary>
        protected override void RunIteration()
        {
            try
            {
                var timeStamps = _provider.GetTimeStamps();
                var changedNodes = _api.Topology.Check(timeStamps);
                var btsNodes = _provider.GetNodes(changedNodes);
                // Links are read on every successful iteration, whatever the change check
                // returned.
                var links = _provider.GetSeparateLinks();
                OnTopologyUpdated(btsNodes, links);
            }
            catch (Exception ex)
            {
                _log.LogException("An exception occurred while synchronizing the topology: {0}", ex);
            }
        }

        private void OnTopologyUpdated(BtsNode[] nodes, Link[] links)
        {
            // With no subscriber the update is simply dropped. TopologyMonitor subscribes before
            // starting the synchronizer, so its handler sees every iteration.
            TopologyUpdated?.Invoke(this, nodes, links);
        }
    }
}
