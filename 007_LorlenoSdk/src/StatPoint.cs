using System;

namespace Lorleno.Sdk
{
    /// <summary>
    /// One reading of a statistic of a node.
    /// </summary>
    public class StatPoint
    {
        public NodeRef NodeRef { get; set; }

        public DateTimeOffset Time { get; set; }

        public string StatType { get; set; }

        public float Value { get; set; }
    }
}
