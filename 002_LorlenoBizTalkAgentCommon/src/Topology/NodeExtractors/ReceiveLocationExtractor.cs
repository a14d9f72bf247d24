using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    /// <summary>
    /// A node extractor for retrieving and returning receive locations inside the DB used by BizTalk.
    /// </summary>
    internal class ReceiveLocationExtractor : NodeExtractor
    {
        /// <summary>
        /// Constructs a new <see cref="ReceiveLocationExtractor"/> instance.
        /// </summary>
        /// <param name="contextManager"> 
        /// The <see cref="DbContextManager{MgmtContext}"/> instance managing the <see cref="MgmtContext"/> instance to retrieve receive locations from.
        /// </param>
        public ReceiveLocationExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        /// <summary>
        /// Returns an instance of <see cref="BtsNode"/> representing the node with the given id.
        /// </summary>
        /// <param name="nodeRef"> The ID of the node to retrieve details on. </param>
        /// <returns> An instance of <see cref="BtsNode"/> .</returns>
        public override BtsNode GetNode(NodeRef nodeRef)
        {
            var receiveLocation = Context.GetReceiveLocation(nodeRef);
            // A location that no longer exists is reported as a missing node.
            if (receiveLocation == null) return null;

            // Status uses the same GetStatus as GetNodeTimestamps, so both report the same value.
            // Only IsPrimary == 1 gives "true"; 0 and every other value give "false".
            var node = new BtsNode
            {
                NodeRef          = nodeRef,
                Name             = receiveLocation.Name,
                ModificationTime = receiveLocation.DateModified,
                Status           = GetStatus(receiveLocation),
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.transport-url",          receiveLocation.InboundTransportURL},
                    { "lorleno.bts.addressable-url",        receiveLocation.InboundAddressableURL},
                    { "lorleno.bts.is-primary",            (receiveLocation.IsPrimary == 1)?"true":"false"}
                }
            };

            // Each link is added only when its reference is set, so a location can end up with no
            // links at all.
            var links = new List<Link>();

            //Add regular links to the node's links

            if (receiveLocation.ReceiveHandlerId.HasValue)
            {
                // The parent adapter node is the receive handler, keyed by handler ID to match
                // ReceiveAdapterExtractor.
                links.Add(new Link
                {
                    From     = CreateNodeId("lorleno.bts.receive-adapter",null,receiveLocation.ReceiveHandlerId.Value),
                    To       = nodeRef,
                    LinkType = LinkType.IsParentOf
                });
            }

            if (receiveLocation.ReceivePipelineId.HasValue)
            {
                // The column holds the pipeline's numeric key, but pipeline nodes are keyed by
                // GUID, so the pipeline is looked up first.
                var pipelineId = Context.GetPipeline(receiveLocation.ReceivePipelineId.Value).PipelineID;
                links.Add(new Link
                {
                    From     = CreateNodeId("lorleno.bts.receive-pipeline",pipelineId),
                    To       = nodeRef,
                    LinkType = LinkType.IsParentOf
                });
            }

            if (receiveLocation.SendPipelineId.HasValue)
            {
                // This uses the same "lorleno.bts.send-pipeline" node type as
                // ReceivePortExtractor, so both resolve to one pipeline node.
                var pipelineId = Context.GetPipeline(receiveLocation.SendPipelineId.Value).PipelineID;
                links.Add(new Link
                {
                    From     = CreateNodeId("lorleno.bts.send-pipeline",pipelineId),
                    To       = nodeRef,
                    LinkType = LinkType.IsParentOf
                });
            }

            // SingleOrDefault returns null when no port has the ID, so the port link is left out
            // instead of throwing. It still throws if two ports share the ID.
            BtsReceivePort port = Context.BtsReceivePort.SingleOrDefault(DbCondition.Equals(nameof(BtsReceivePort.nID), receiveLocation.ReceivePortId));

            if (port != null)
            {
                // GetReceivePortType picks the node type from the port, so the ID matches what
                // ReceivePortExtractor issues for that port.
                links.Add(new Link
                {
                    From     = CreateNodeId(GetReceivePortType(port), Context.GetReceivePort(receiveLocation.ReceivePortId).uidGUID),
                    To       = nodeRef,
                    LinkType = LinkType.IsParentOf
                });
            }


            // Links are assigned after the node is built because each one depends on a conditional
            // lookup above.
            node.Links = links.ToArray();

            return node;
        }

        /// <summary>
        /// Gets an enumeration of <see cref="NodeInfo"/> instances representing nodes available for consumption by index loaders. 
        /// These contain information on when nodes were last modified and whether the content returned by them changes based on time.
        /// If the content returned by a node changes based on time, it should have <see cref="NodeInfo.ModificationTime"/> set to be equal to <see cref="NodeExtractor.UnixEpoch"/>.
        /// </summary>
        /// <returns></returns>
        public override NodeInfo[] GetNodeTimestamps()
        {
            // The timestamp list carries the status too, so a change to Disabled is visible
            // without fetching the node.
            return Context.AdmReceiveLocation.Select(node => new NodeInfo(CreateNodeId("lorleno.bts.receive-location", null, node.Id), node.DateModified, GetStatus(node))).ToArray();
        }

        /// <summary>
        /// Retrieves a status string indicating whether the receive location is disabled given a node representing it.
        /// </summary>
        /// <param name="node"> The receive location node who's status should be retrieved. </param>
        /// <returns> "lorleno.core.disabled" if the receive location is disabled, otherwise "lorleno.core.enabled". </returns>
        private static string GetStatus(AdmReceiveLocation node)
        {
            // Only a negative Disabled counts as disabled. For example, -1 gives disabled, while 0
            // or 1 gives enabled.
            return node.Disabled < 0 ? "lorleno.core.disabled" : "lorleno.core.enabled";
        }
    }
}
