using System;
using System.Collections.Generic;

namespace Lorleno.Sdk
{
    /// <summary>
    /// A monitored object as the service keeps it.
    /// </summary>
    public class Node
    {
        public NodeRef NodeRef { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public DateTimeOffset CreationTime { get; set; }

        public DateTimeOffset ModificationTime { get; set; }

        public Dictionary<string, string> Properties { get; set; }
    }
}
