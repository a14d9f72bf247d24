using System;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Containers
{
    /// <summary>
    /// What the topology check sends for one node: its key, when it last changed and, for nodes
    /// that have one, its status.
    /// </summary>
    public class NodeInfo
    {
        public NodeInfo()
        {
        }

        public NodeInfo(NodeRef nodeRef, DateTime modificationTime, string status = null)
        {
            NodeRef = nodeRef;
            ModificationTime = modificationTime;
            Status = status;
        }

        public NodeRef NodeRef { get; set; }

        public DateTimeOffset ModificationTime { get; set; }

        public string Status { get; set; }
    }
}
