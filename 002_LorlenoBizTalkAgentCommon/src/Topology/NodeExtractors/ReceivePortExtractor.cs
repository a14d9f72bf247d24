using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    /// <summary>
    /// A node extractor for retrieving and returning receive ports inside the DB used by BizTalk.
    /// </summary>
    internal class ReceivePortExtractor : NodeExtractor
    {
        /// <summary>
        /// Constructs a new <see cref="ReceivePortExtractor"/> instance.
        /// </summary>
        /// <param name="contextManager"> 
        /// The <see cref="DbContextManager{MgmtContext}"/> instance managing the <see cref="MgmtContext"/> instance to retrieve receive ports from.
        /// </param>
        public ReceivePortExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        /// <summary>
        /// Returns an instance of <see cref="BtsNode"/> representing the node with the given id.
        /// </summary>
        /// <param name="nodeRef"> The ID of the node to retrieve details on. </param>
        /// <returns> An instance of <see cref="BtsNode"/> .</returns>
        public override BtsNode GetNode(NodeRef nodeRef)
        {
            //Return if no receive port by that ID exists
            var recvPort = Context.GetReceivePort(nodeRef);
            // A port that no longer exists is reported as a missing node.
            if (recvPort == null) return null;

            var links = new List<Link>();

            //Add links to send pipelines if the port is two way
            if (recvPort.bTwoWay)
            {
                // The send pipeline is linked only for two-way ports. A one-way port's
                // nSendPipelineId is ignored even if it is set.
                if (recvPort.nSendPipelineId.HasValue)
                {
                    var pipelineId = Context.GetPipeline(recvPort.nSendPipelineId.Value).PipelineID;
                    // Here the port is the parent of its send pipeline. This is the opposite
                    // direction from receive locations, where the pipeline is the parent of the
                    // location.
                    links.Add(new Link
                    {
                        From     = nodeRef,
                        To       = CreateNodeId("lorleno.bts.send-pipeline", pipelineId),
                        LinkType = LinkType.IsParentOf
                    });
                }
            }

            // The application link is always added and is keyed by numeric ID with a null GUID.
            links.Add(new Link
            {
                From     = CreateNodeId("lorleno.bts.application",null,recvPort.nApplicationID),
                To       = nodeRef,
                LinkType = LinkType.IsParentOf
            });

            return
                new BtsNode
                {
                    NodeRef          = nodeRef,
                    Guid             = recvPort.uidGUID,
                    Name             = recvPort.nvcName,
                    ModificationTime = recvPort.DateModified,
                    Links            = links.ToArray()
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
            // The node type comes from GetReceivePortType, the same helper used by
            // OrchestrationPortBindingExtractor and ReceiveLocationExtractor, so links from those
            // classes resolve to these nodes.
            return Context.BtsReceivePort.Select(node => new NodeInfo(CreateNodeId(GetReceivePortType(node),node.uidGUID), node.DateModified)).ToArray();
        }
    }
}
