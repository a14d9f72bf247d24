/*
 * Turns send handler rows into topology nodes named after their adapter. GetNode finds the handler
 * for a node reference, looks up its adapter, and builds a node linked from its host and from the
 * BizTalk group, with adapter details as properties. GetNodeTimestamps lists one send-adapter id
 * per handler row, paired with its DateModified.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using BtsNode = Lorleno.BizTalk.Agent.Common.Containers.BtsNode;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class SendAdapterExtractor : NodeExtractor
    {
        public SendAdapterExtractor(Database.DbContextManager<Database.Mgmt.MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override BtsNode GetNode(Sdk.NodeRef nodeRef)
        {
            // Null here means no handler matches the reference, and the caller gets no node.
            var sendHandler = Context.GetSendHandler(nodeRef);
            if (sendHandler == null)
            {
                return null;
            }

            // The node name and every adapter property read this row, so it is looked up by the
            // handler's AdapterId before the node is built.
            var adapter = Context.GetAdapter(sendHandler.AdapterId);
            // With an adapter named A and HostId 3 the name is A_host#3; a null HostId gives
            // A_host#0, the same 0 the host link falls back to.
            var node = new BtsNode
            {
                NodeRef = nodeRef,
                Name = $"{adapter.Name}_host#{sendHandler.HostId ?? 0}",
                ModificationTime = sendHandler.DateModified,
                Links = new[]
                {
                    new Sdk.Link
                    {
                        // The group link passes the group UUID together with this handler's
                        // GroupId.
                        From = CreateNodeId("lorleno.bts.host", id: sendHandler.HostId ?? 0),
                        To = nodeRef,
                        LinkType = Sdk.LinkType.Create
                    },
                    new Sdk.Link
                    {
                        From = CreateNodeId("lorleno.bts.biztalk-group", Context.GetGroup().UUID, sendHandler.GroupId),
                        To = nodeRef,
                        LinkType = Sdk.LinkType.Create
                    }
                },
                Properties = new Dictionary<string, string>
                {
                    {"lorleno.bts.adapter-capabilities", adapter.Capabilities.ToString()},
                    {"lorleno.bts.adapter-inbound-type", adapter.InboundTypeName},
                    {"lorleno.bts.adapter-outbound-type", adapter.OutboundTypeName},
                    {"lorleno.bts.adapter-property-namespace", adapter.PropertyNameSpace},
                    {"lorleno.bts.adapter-type", adapter.Name},
                    {"lorleno.bts.is-primary", sendHandler.IsDefault ? "true" : "false"}
                }
            };

            return node;
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            // Lists every handler with its modification time. The "lorleno.bts.send-adapter" kind
            // must match the one SendPortExtractor uses when it links a port to its adapter.
            return Context.AdmSendHandler.Select(
                node => new NodeInfo(CreateNodeId("lorleno.bts.send-adapter", id: node.Id), node.DateModified)).ToArray();
        }
    }
}
