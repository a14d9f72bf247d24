/*
 * Buffers the topology updates a TopologySynchronizer raises and sends each one as a TopologyItem
 * of nodes and links through the BizTalk topology endpoint. Sending uses MonitorBase's collect and
 * send loops.
 */
using System;
using System.Collections.Generic;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.Common.Logging;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent
{
    class TopologyItem
    {
        public Link[] Links { get; set; }

        public BtsNode[] Nodes { get; set; }
    }

    class TopologyMonitor : MonitorBase<TopologyItem>, IDisposable
    {
        private readonly List<TopologyItem> _items = new List<TopologyItem>();

        private readonly BizTalkEnvironmentApi _api;
        private readonly TopologySynchronizer _topologySynchronizer;

        public TopologyMonitor(BizTalkEnvironmentApi api, int iterationTime, string mgmtConnectionString, ILogger log)
            : base(iterationTime)
        {
            _api = api;
            // The synchronizer queries and updates at this monitor's own period and starts right
            // away, so updates can pile up before Start is called.
            _topologySynchronizer = new TopologySynchronizer(api, iterationTime, iterationTime, mgmtConnectionString, log);
            _topologySynchronizer.TopologyUpdated += OnTopologyUpdated;
            _topologySynchronizer.Start();
        }

        /// <summary>
        /// Drains every update that arrived since the last collect. The synchronizer adds from its
        /// own thread, so both sides use the same lock.
        /// </summary>
        public override TopologyItem[] Collect()
        {
            lock (_items)
            {
                var items = _items.ToArray();
                _items.RemoveRange(0, items.Length);
                return items;
            }
        }

        public void Dispose()
        {
            // Stops only the synchronizer; MonitorBase.Stop ends the collect and send loops.
            _topologySynchronizer.Stop();
        }

        public override void Send(TopologyItem[] items)
        {
            _api.Topology.Send(items);
        }

        /// <summary>
        /// Runs on the synchronizer's thread. Each update becomes one item, so several updates
        /// between collects are all kept and sent in order.
        /// </summary>
        private void OnTopologyUpdated(TopologySynchronizer sender, BtsNode[] nodes, Link[] links)
        {
            lock (_items)
            {
                _items.Add(new TopologyItem { Nodes = nodes, Links = links });
            }
        }
    }
}
