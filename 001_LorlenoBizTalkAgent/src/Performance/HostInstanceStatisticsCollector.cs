/*
 * Samples a fixed set of BizTalk host instance counters and emits one StatPoint per counter per
 * host instance, keyed by the host instance Guid. The base class finds the counter instances, then
 * calls GetContainer, SetValue for each counter, and Postprocess. Setters maps each counter path
 * to the stat type it produces. CollectPoints forces the lazy base enumeration and flattens every
 * instance's list into one array. Because Postprocess sleeps after each instance, one
 * CollectPoints call takes about the interval times the number of instances read successfully.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lorleno.Common.Helpers;
using Lorleno.Sdk;
using HostInstancePoints = System.Tuple<string, System.Collections.Generic.List<Lorleno.Sdk.StatPoint>>;

namespace Lorleno.BizTalk.Agent.Performance
{
    public class HostInstanceStatisticsCollector : InstancePerformanceDataCollector<HostInstancePoints>
    {
        private readonly int _interval;

        public HostInstanceStatisticsCollector(int interval)
            : base(Setters.Keys.ToArray())
        {
            _interval = interval;
        }

        public StatPoint[] CollectPoints()
        {
            return Collect().SelectMany(x => x.Item2).ToArray();
        }

        /// <summary>
        /// SetValue indexes this dictionary with the path of each counter it reads. Lookups rely on
        /// PerformanceCounterPath equality, which compares category, counter name and aggregation
        /// but not the instance name selector.
        /// </summary>
        private static readonly Dictionary<PerformanceCounterPath, Action<HostInstancePoints, float>> Setters = new Dictionary<PerformanceCounterPath, Action<HostInstancePoints, float>>
        {
            [HostInstanceCounters.MessageAgent.ActiveInstanceCount] = (s, v) => Add(s, v, "lorleno.bts.active-instance-count"),
            [HostInstanceCounters.MessageAgent.DatabaseSize] = (s, v) => Add(s, v, "lorleno.bts.db-size"),
            [HostInstanceCounters.MessageAgent.ProcessMemoryUsage] = (s, v) => Add(s, v * 1000000, "lorleno.bts.process-memory-usage"),
            [HostInstanceCounters.MessageAgent.MessagePublishingThrottlingState] = (s, v) => Add(s, v, "lorleno.bts.message-publishing-throttling-state"),
            [HostInstanceCounters.MessageAgent.MessagePublishingDelay] = (s, v) => Add(s, v, "lorleno.bts.message-publishing-delay"),
            [HostInstanceCounters.MessageAgent.MessageDeliveryThrottlingState] = (s, v) => Add(s, v, "lorleno.bts.message-delivery-throttling-state"),
            [HostInstanceCounters.MessageAgent.MessageDeliveryDelay] = (s, v) => Add(s, v, "lorleno.bts.message-delivery-delay"),
            [HostInstanceCounters.MessageAgent.MessageDeliveryIncomingRate] = (s, v) => Add(s, v, "lorleno.bts.message-delivery-incoming-rate"),
            [HostInstanceCounters.MessageAgent.MessageDeliveryOutgoingRate] = (s, v) => Add(s, v, "lorleno.bts.message-delivery-outgoing-rate"),
            [HostInstanceCounters.MessageBox.QueueLength] = (s, v) => Add(s, v, "lorleno.bts.queue-length"),
            [HostInstanceCounters.MessageBox.SuspendedMessages] = (s, v) => Add(s, v, "lorleno.bts.suspended-messages"),
            [HostInstanceCounters.MessagingLatency.InboundLatency] = (s, v) => Add(s, v, "lorleno.bts.inbound-latency"),
            [HostInstanceCounters.MessagingLatency.OutboundLatency] = (s, v) => Add(s, v, "lorleno.bts.outbound-latency"),
            [HostInstanceCounters.XlangsOrchestrations.ResidentOrchestrations] = (s, v) => Add(s, v, "lorleno.bts.resident-orchestrations"),
        };

        protected override HostInstancePoints GetContainer(string instanceName)
        {
            // Item1 is the Guid string that Add copies into the bts-guid part of every point for
            // this instance.
            return new HostInstancePoints(GetHostInstanceGuid(instanceName).ToString(), new List<StatPoint>());
        }

        protected override HostInstancePoints Postprocess(HostInstancePoints data)
        {
            try
            {
                return data;
            }
            finally 
            {
                // The sleep runs in finally, after the return value is settled, so each
                // successfully read instance delays the enumeration by _interval milliseconds.
                Thread.Sleep(_interval);
            }
        }

        protected override void SetValue(HostInstancePoints data, PerformanceCounterPath path, float value)
        {
            Setters[path](data, value);
        }

        private static void Add(HostInstancePoints data, float value, string statType)
        {
            data.Item2.Add(new StatPoint
            {
                NodeRef = new NodeRef
                {
                    NodeType = "lorleno.bts.host-instance",
                    Parts =
                        new Dictionary<string, string>
                        {
                            ["bts-guid"] = data.Item1
                        }
                },
                Time = DateTimeOffset.UtcNow,
                StatType = statType,
                Value = value
            });
        }

        private Guid GetHostInstanceGuid(string name)
        {
            name = name.ToLowerInvariant();

            // The map is reloaded from the server when the name is absent or maps to Guid.Empty,
            // so a new host instance is picked up on its first sample. If the name is still absent
            // after the reload, Guid.Empty is returned. ToDictionary throws if two names differ
            // only by case.
            if (_hostInstancesByName.GetValueOrDefault(name, Guid.Empty) == Guid.Empty)
            {
                _hostInstancesByName = HostInstance
                    .GetForCurrentServer()
                    .ToDictionary(h => h.Name.ToLowerInvariant(), h => h.Id);
            }

            return _hostInstancesByName.GetValueOrDefault(name, Guid.Empty);
        }

        private Dictionary<string, Guid> _btsIdsByHostInstanceName = new Dictionary<string, Guid>();

        private Guid GetHostInstanceBtsId(string name)
        {
            name = name.ToLowerInvariant();

            if (_btsIdsByHostInstanceName.GetValueOrDefault(name, Guid.Empty) == Guid.Empty)
            {
                _btsIdsByHostInstanceName = BizTalkHelper
                    .GetHostInstances()
                    .ToDictionary(h => h.Name.ToLowerInvariant(), h => h.Id);
            }

            return _btsIdsByHostInstanceName.GetValueOrDefault(name, Guid.Empty);
        }

        private Dictionary<string, Guid> _hostInstancesByName = new Dictionary<string, Guid>();
    }
}
