using System;

namespace Lorleno.BizTalk.Agent.Common.Containers
{
    /// <summary>
    /// A message that the tracking profiler recorded in LorlenoTrackedMessages; one property per
    /// column.
    /// </summary>
    public class BtsMessage
    {
        public long Id { get; set; }

        public Guid MessageId { get; set; }

        public Guid? InterchangeId { get; set; }

        public string MessageType { get; set; }

        public string PortName { get; set; }

        /// <summary>
        /// 1 received, 2 sent.
        /// </summary>
        public int Direction { get; set; }

        public string HostName { get; set; }

        public long Size { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
