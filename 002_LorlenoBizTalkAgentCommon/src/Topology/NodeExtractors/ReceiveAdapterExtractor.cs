using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    /// <summary>
    /// A node extractor for retrieving and returning receive adapters inside the DB used by BizTalk.
    /// </summary>
    internal class ReceiveAdapterExtractor : NodeExtractor
    {
        /// <summary>
        /// Constructs a new <see cref="ReceiveAdapterExtractor"/> instance.
        /// </summary>
        /// <param name="contextManager">
        /// The <see cref="DbContextManager{MgmtContext}"/> instance managing the <see cref="MgmtContext"/> instance to retrieve receive adapters from.
        /// </param>
        public ReceiveAdapterExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        /// <summary>
        /// Returns an instance of <see cref="BtsNode"/> representing the node with the given id.
        /// </summary>
        /// <param name="nodeRef"> The ID of the node to retrieve details on. </param>
        /// <returns> An instance of <see cref="BtsNode"/> .</returns>
        public override BtsNode GetNode(NodeRef nodeRef)
        {
            // The node is a receive handler, meaning one adapter on one host, not the adapter type
            // itself.
            var handler = Context.GetReceiveHandler(nodeRef);
            if (handler == null) return null;

            // One adapter can have handlers on several hosts, so the host is part of the name. For
            // example, adapter "A" on host 3 gives "A_host#3", and a null HostId gives "A_host#0".
            var adapter = Context.GetAdapter(handler.AdapterId);

            return new BtsNode
            {
                NodeRef          = nodeRef,
                Name             = $"{adapter.Name}_host#{handler.HostId??0}",
                ModificationTime = handler.DateModified,
                Links            = new Link[]
                {
                    new Link
                    {
                        // A null HostId links to host 0, the same fallback the name uses.
                        From     = CreateNodeId("lorleno.bts.host", null, handler.HostId??0),
                        To       = nodeRef,
                        LinkType = LinkType.IsParentOf
                    },
                    new Link
                    {
                        From     = CreateNodeId("lorleno.bts.biztalk-group", Context.GetGroup().UUID, handler.GroupId),
                        To       = nodeRef,
                        LinkType = LinkType.IsParentOf
                    }
                },
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.adapter-capabilities",         adapter.Capabilities.ToString() },
                    { "lorleno.bts.adapter-inbound-type",         adapter.InboundTypeName},
                    { "lorleno.bts.adapter-outbound-type",        adapter.OutboundTypeName},
                    { "lorleno.bts.adapter-property-namespace",   adapter.PropertyNameSpace},
                    { "lorleno.bts.adapter-type",                 adapter.Name }
                }
            };
        }

        /// <summary>
        /// Gets an enumeration of <see cref="NodeInfo"/> instances representing nodes available for consumption by index loaders. 
        /// These contain information on when nodes were last modified and whether the content returned by them changes based on time.
        /// If the content returned by a node changes based on time, it should have <see cref="NodeInfo.ModificationTime"/> set to be equal to <see cref="NodeExtractor.UnixEpoch"/>.
        /// </summary>
        /// <returns></returns>
        public override NodeInfo[] GetNodeTimestamps()
        {
            // Node IDs use the handler's Id, which matches the receive-adapter links
            // ReceiveLocationExtractor builds from ReceiveHandlerId.
            return Context.AdmReceiveHandler.Select(node => new NodeInfo(CreateNodeId("lorleno.bts.receive-adapter",null,node.Id), node.DateModified)).ToArray();
        }
    }
}
