/*
 * Base class for extractors that read the BizTalk management database through a shared context
 * manager and turn rows into topology nodes, timestamps and links. Subclasses override GetNode to
 * build one node from a reference, GetNodeTimestamps to list a NodeInfo per row they cover, and
 * GetSeparateLinks for links that belong to no single node. The defaults return null or empty
 * arrays, so a subclass overrides only what it supplies. Helpers build node references and map
 * port and pipeline flags to the node type strings that TopologyProvider routes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology
{
    public abstract class NodeExtractor
    {
        protected static DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly DbContextManager<MgmtContext> _contextManager;

        protected NodeExtractor(DbContextManager<MgmtContext> contextManager)
        {
            _contextManager = contextManager;
        }

        /// <summary>
        /// Each read calls GetContext on the manager again; the extractor keeps no context of its
        /// own.
        /// </summary>
        protected MgmtContext Context => this._contextManager.GetContext();

        /// <summary>
        /// The null default is what TopologyProvider.ExtractNode treats as "node not found".
        /// </summary>
        public virtual BtsNode GetNode(NodeRef nodeRef)
        {
            return null;
        }
        
        public virtual NodeInfo[] GetNodeTimestamps()
        {
            return new NodeInfo[0];
        }

        public virtual Link[] GetSeparateLinks()
        {
            return new Link[0];
        }

        /// <summary>
        /// A reference carries exactly one part. A non-null GUID wins and id is dropped;
        /// otherwise the id is used, and an omitted id gives "0". For example, (host, null, 7)
        /// or (host, id: 7) gives {bts-id: "7"}. Invariant culture keeps the digits stable across
        /// locales.
        /// </summary>
        protected NodeRef CreateNodeId(string type, Guid? uuid = null, int id = default)
        {
            return new NodeRef
            {
                NodeType = type,
                Parts = uuid != null
                    ? new Dictionary<string, string>
                    {
                        { "bts-guid", uuid.Value.ToString() }
                    }
                    : new Dictionary<string, string>
                    {
                        { "bts-id", id.ToString(CultureInfo.InvariantCulture) }
                    },
            };
        }

        /// <summary>
        /// nPolarity 1 gives the send-port type; any other value, including 0, gives the
        /// receive-port type.
        /// </summary>
        protected string GetOrchestrationPortType(BtsOrchestrationPort node)
        {
            return node.nPolarity == 1 ? "lorleno.bts.orchestration-send-port" : "lorleno.bts.orchestration-receive-port";
        }

        /// <summary>
        /// Category 1 gives the receive-pipeline type; every other value gives the send-pipeline
        /// type.
        /// </summary>
        protected string GetPipelineType(BtsPipeline node)
        {
            return node.Category == 1 ? "lorleno.bts.receive-pipeline" : "lorleno.bts.send-pipeline";
        }

        protected string GetReceivePortType(BtsReceivePort node)
        {
            return node.bTwoWay ? "lorleno.bts.receive-send-port" : "lorleno.bts.receive-port";
        }

        /// <summary>
        /// Two flags give four types. For example, dynamic and two-way gives
        /// dynamic-send-receive-port, while static and one-way gives send-port. All four strings
        /// are registered in TopologyProvider, so a reference built from them routes back to the
        /// send port extractor.
        /// </summary>
        protected string GetSendPortType(BtsSendPort node)
        {
            if (!node.bDynamic)
            {
                return node.bTwoWay ? "lorleno.bts.send-receive-port" : "lorleno.bts.send-port";
            }

            return node.bTwoWay ? "lorleno.bts.dynamic-send-receive-port" : "lorleno.bts.dynamic-send-port";
        }
    }
}
