/*
 * Turns send port rows into topology nodes. GetNode loads the port, its primary transport and its
 * pipelines, then links the node from the receive pipeline for two-way ports, the send adapter,
 * the send pipeline and the application, and reports the primary address and filter as properties.
 * GetNodeTimestamps lists each port under the id kind from GetSendPortType with a status from
 * GetStatus.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using BtsNode = Lorleno.BizTalk.Agent.Common.Containers.BtsNode;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class SendPortExtractor : NodeExtractor
    {
        public SendPortExtractor(Database.DbContextManager<Database.Mgmt.MgmtContext> contextManager) : base(
            contextManager)
        {
        }

        public override BtsNode GetNode(Sdk.NodeRef nodeRef)
        {
            var node = Context.GetSendPort(nodeRef);
            if (node == null)
            {
                return null;
            }

            // DbTable.Where sends the nSendPortID filter as SQL, then LINQ's FirstOrDefault picks
            // the primary transport in memory, giving null when the port has none.
            var primaryTransport = Context.BtsSendPortTransport
                .Where(Database.DbCondition.Equals("nSendPortID", node.nID))
                .FirstOrDefault(tr => tr.bIsPrimary);
            var links = new List<Sdk.Link>();
            // Only two-way ports get a receive pipeline link, and only when nReceivePipelineID is
            // set.
            if (node.bTwoWay)
            {
                if (node.nReceivePipelineID != null)
                {
                    links.Add(new Sdk.Link
                    {
                        From = CreateNodeId("lorleno.bts.receive-pipeline", Context.GetPipeline(node.nReceivePipelineID.Value).PipelineID),
                        To = nodeRef,
                        LinkType = Sdk.LinkType.Create
                    });
                }
            }

            if (primaryTransport != null)
            {
                if (primaryTransport.nSendHandlerID != null)
                {
                    // The kind lorleno.bts.send-adapter with the handler id matches the ids
                    // SendAdapterExtractor lists, so this link meets that node.
                    links.Add(new Sdk.Link
                    {
                        From = CreateNodeId("lorleno.bts.send-adapter", id: primaryTransport.nSendHandlerID.Value),
                        To = nodeRef,
                        LinkType = Sdk.LinkType.Create
                    });
                }
            }

            // The send pipeline and application links are added for every port.
            links.Add(new Sdk.Link
            {
                From = CreateNodeId("lorleno.bts.send-pipeline", Context.GetPipeline(node.nSendPipelineID).PipelineID),
                To = nodeRef,
                LinkType = Sdk.LinkType.Create
            });
            links.Add(new Sdk.Link
            {
                From = CreateNodeId("lorleno.bts.application", id: node.nApplicationID),
                To = nodeRef,
                LinkType = Sdk.LinkType.Create
            });

            // The addressable URL is an empty string when no primary transport was found.
            return new BtsNode()
            {
                NodeRef = nodeRef,
                Guid = node.uidGUID,
                Name = node.nvcName,
                ModificationTime = node.DateModified,
                Status = GetStatus(node),
                Links = links.ToArray(),
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.addressable-url", primaryTransport != null ? primaryTransport.nvcAddress : "" },
                    { "lorleno.bts.filter-definition", node.nvcFilter },
                }
            };
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            // Uses the same GetSendPortType kind and uuid as the From side of
            // SpgSendPortExtractor's links, so those links point at these ids.
            return Context.BtsSendPort.Select(node => new NodeInfo(CreateNodeId(GetSendPortType(node), uuid: node.uidGUID), node.DateModified, GetStatus(node))).ToArray();
        }

        /// <summary>
        /// nPortStatus 1 maps to unenlisted and 2 to stopped; any other value, such as 3, reports
        /// running.
        /// </summary>
        private static string GetStatus(Database.Mgmt.Entities.BtsSendPort node)
        {
            switch (node.nPortStatus)
            {
                case 1:
                    return "lorleno.bts.unenlisted";
                case 2:
                    return "lorleno.core.stopped";
                default:
                    return "lorleno.core.running";
            }
        }
    }
}
