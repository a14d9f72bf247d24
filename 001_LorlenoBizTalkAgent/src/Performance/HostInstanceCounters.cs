/*
 * Defines fixed performance counter paths grouped by counter category. Each path pairs a category
 * and counter name with a function that turns a system name into the counter instance name. Most
 * groups lowercase the whole name; the host-counters group keeps only the part before the first
 * colon. All fields are static readonly, so each path is built once and shared.
 */
namespace Lorleno.BizTalk.Agent.Performance
{
    public static class HostInstanceCounters
    {
        // http://msdn.microsoft.com/en-us/library/aa561581.aspx

        public static class MessageAgent
        {
            private const string CategoryName = @"BizTalk:Message Agent";

            /// <summary>
            /// The instance name is the whole name in lower case, so HostA gives hosta.
            /// </summary>
            private static string GetInstanceName(string systemName)
            {
                return systemName.ToLowerInvariant();
            }

            /// <summary>
            /// Every field in this group shares the category above and the whole-name lowercase
            /// mapping.
            /// </summary>
            public static readonly PerformanceCounterPath ActiveInstanceCount = new PerformanceCounterPath(CategoryName, @"Active instance count", GetInstanceName);
            public static readonly PerformanceCounterPath DatabaseSize = new PerformanceCounterPath(CategoryName, @"Database size", GetInstanceName);
            public static readonly PerformanceCounterPath MessageDeliveryDelay = new PerformanceCounterPath(CategoryName, @"Message delivery delay (ms)", GetInstanceName);
            public static readonly PerformanceCounterPath MessageDeliveryIncomingRate = new PerformanceCounterPath(CategoryName, @"Message delivery incoming rate", GetInstanceName);
            public static readonly PerformanceCounterPath MessageDeliveryOutgoingRate = new PerformanceCounterPath(CategoryName, @"Message delivery outgoing rate", GetInstanceName);
            public static readonly PerformanceCounterPath MessageDeliveryThrottlingState = new PerformanceCounterPath(CategoryName, @"Message delivery throttling state", GetInstanceName);
            public static readonly PerformanceCounterPath MessagePublishingDelay = new PerformanceCounterPath(CategoryName, @"Message publishing delay (ms)", GetInstanceName);
            public static readonly PerformanceCounterPath MessagePublishingThrottlingState = new PerformanceCounterPath(CategoryName, @"Message publishing throttling state", GetInstanceName);
            public static readonly PerformanceCounterPath ProcessMemoryUsage = new PerformanceCounterPath(CategoryName, @"Process memory usage (MB)", GetInstanceName);
        }

        public static class MessageBox
        {
            /// <summary>
            /// The only category here whose instance mapping shortens the name; both counters below
            /// use that colon rule.
            /// </summary>
            private const string HostCounters = @"BizTalk:Message Box:Host Counters";

            private static string GetInstanceName(string systemName)
            {
                int index = systemName.IndexOf(':');
                // Only the text before the first colon is kept, lowercased: HostA:Node1 gives
                // hosta, and a name with no colon gives an empty instance name.
                return index < 0 ? @"" : systemName.Substring(0, index).ToLowerInvariant();
            }

            public static readonly PerformanceCounterPath QueueLength = new PerformanceCounterPath(HostCounters, @"Host Queue - Length", GetInstanceName);
            public static readonly PerformanceCounterPath SuspendedMessages = new PerformanceCounterPath(HostCounters, @"Host Queue - Suspended Msgs - Length", GetInstanceName);
        }

        public static class MessagingLatency
        {
            private const string CategoryName = @"BizTalk:Messaging Latency";

            private static string GetInstanceName(string systemName)
            {
                return systemName.ToLowerInvariant();
            }

            public static readonly PerformanceCounterPath InboundLatency = new PerformanceCounterPath(CategoryName, @"Inbound Latency (sec)", GetInstanceName);
            public static readonly PerformanceCounterPath OutboundLatency = new PerformanceCounterPath(CategoryName, @"Outbound Latency (sec)", GetInstanceName);
        }

        public static class XlangsOrchestrations
        {
            private const string CategoryName = @"XLANG/s Orchestrations";

            private static string GetInstanceName(string systemName)
            {
                return systemName.ToLowerInvariant();
            }

            /// <summary>
            /// The single counter taken from this category, using the lowercase mapping.
            /// </summary>
            public static readonly PerformanceCounterPath ResidentOrchestrations = new PerformanceCounterPath(CategoryName, @"Orchestrations resident in-memory", GetInstanceName);
        }
    }
}
