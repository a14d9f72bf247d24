using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    /// <summary>
    /// A node extractor for retrieving and returning pipelines inside the DB used by BizTalk.
    /// </summary>
    internal class PipelineExtractor : NodeExtractor
    {
        /// <summary>
        /// Constructs a new <see cref="PipelineExtractor"/> instance.
        /// </summary>
        /// <param name="contextManager">
        /// The <see cref="DbContextManager{MgmtContext}"/> instance managing the <see cref="MgmtContext"/> instance to retrieve pipelines from.
        /// </param>
        public PipelineExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        /// <summary>
        /// Returns an instance of <see cref="BtsNode"/> representing the node with the given id.
        /// </summary>
        /// <param name="nodeRef"> The ID of the node to retrieve details on. </param>
        /// <returns> An instance of <see cref="BtsNode"/> .</returns>
        public override BtsNode GetNode(NodeRef nodeRef)
        {
            //Get the pipeline addressed by the nodeRef. Return null if no such pipeline exists 
            var pipeline = Context.GetPipeline(nodeRef);
            // Returning null lets callers treat a pipeline that has gone as a missing node.
            if (pipeline == null) return null;

            //Get the assembly containing the pipeline. Return null if said assembly doesn't exist
            var assembly = Context.GetAssembly(pipeline.nAssemblyID);
            // A pipeline whose assembly row is gone is also reported as not found, not as a node
            // without a parent.
            if (assembly == null) return null;

            // The pipeline takes its modification time from the assembly that contains it.
            return
                new BtsNode
                {
                    NodeRef          = nodeRef,
                    Guid             = pipeline.PipelineID,
                    Name             = pipeline.Name,
                    ModificationTime = assembly.dtDateModified,
                    Links = new[]
                    {
                        new Link
                        {
                            // Assembly nodes are keyed by numeric ID with a null GUID, the same
                            // form OrchestrationPortExtractor uses for its assembly links.
                            From     = CreateNodeId("lorleno.bts.assembly", null, assembly.nID),
                            To       = nodeRef,
                            LinkType = LinkType.IsParentOf
                        } 
                    },
                    Properties = new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"lorleno.bts.fully-qualified-name", pipeline.FullyQualifiedName}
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
            // Every pipeline reports UnixEpoch, not its assembly's date. By the contract in the
            // summary, this marks the node as content that changes over time, even though GetNode
            // fills in the assembly's time.
            return Context.BtsPipeline.Select(node => new NodeInfo(CreateNodeId(GetPipelineType(node), node.PipelineID), UnixEpoch)).ToArray();
       }
    }
}
