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
    /// A node extractor for retrieving and returning orchestration ports inside the DB used by BizTalk.
    /// </summary>
    internal class OrchestrationPortExtractor : NodeExtractor
    {
        /// <summary>
        /// Both caches are filled lazily by GetNode and reset by GetNodeTimestamps. Each timestamp
        /// scan therefore starts a fresh cache for the GetNode calls that follow it.
        /// </summary>
        private BtDocumentSpec[] _btDocumentSpecs;

        /// <summary>
        /// Constructs a new <see cref="OrchestrationPortExtractor"/> instance.
        /// </summary>
        /// <param name="contextManager">
        /// The <see cref="DbContextManager{MgmtContext}"/> instance managing the <see cref="MgmtContext"/> instance to retrieve orchestration ports from.
        /// </param>
        public OrchestrationPortExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        private BtsMessageTypePart[] _btsMessageTypeParts;

        /// <summary>
        /// Returns an instance of <see cref="BtsNode"/> representing the node with the given id.
        /// </summary>
        /// <param name="nodeRef"> The ID of the node to retrieve details on. </param>
        /// <returns> An instance of <see cref="BtsNode"/> .</returns>
        public override BtsNode GetNode(NodeRef nodeRef)
        {
            //Get the OrchestrationPort addressed by the nodeRef. Return null if no such port exists
            var orchPort = Context.GetOrchestrationPort(nodeRef);
            // A port that no longer exists is reported as a missing node rather than an error.
            if (orchPort == null) return null;

            var orch     = Context.GetOrchestration(orchPort.nOrchestrationID);
            // Single throws if the port's type row is missing or duplicated.
            var portType = Context.BtsPortType.Single(DbCondition.Equals(nameof(BtsPortType.nID), orchPort.nPortTypeID));

            var node = new BtsNode
            {
                NodeRef          = nodeRef,
                Guid             = orchPort.uidGUID,
                Name             = orchPort.nvcName,
                ModificationTime = orch.dtModified,
                Links            =  new[]
                {
                    new Link
                    {
                        // The parent assembly comes from the port type, not the port. It is
                        // addressed by numeric ID with a null GUID.
                        From     = CreateNodeId("lorleno.bts.assembly", null, portType.nAssemblyID),
                        To       = nodeRef,
                        LinkType = LinkType.IsParentOf
                    },
                    new Link
                    {
                        From     = CreateNodeId("lorleno.bts.orchestration", orch.uidGUID),
                        To       = nodeRef,
                        LinkType = LinkType.IsParentOf
                    }
                },
                Properties = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"lorleno.bts.fully-qualified-name", portType.nvcFullName}
                }
            };

            //Add some details on the operand data available on this port to the node

            var portTypeOperations = Context.BtsPortTypeOperation.ToArray();

            // This keeps only message types whose operation belongs to this port's port type. Each
            // nOperationID must match exactly one operation row, or Single throws.
            var operationMessageTypes =
                Context.BtsOperationMessageType
                .Where(n => portTypeOperations.Single(op => op.nID == n.nOperationID).nPortTypeID == orchPort.nPortTypeID)
                .SelectMany(operationMsgType => Context.BtsMessageType.Where(DbCondition.Equals(nameof(BtsMessageType.nID), operationMsgType.nMessageTypeID)))
                .ToArray();
            
            // These tables are reused across GetNode calls until GetNodeTimestamps clears them.
            _btsMessageTypeParts = _btsMessageTypeParts ?? Context.BtsMessageTypePart.ToArray();
            _btDocumentSpecs     = _btDocumentSpecs     ?? Context.BtDocumentSpec.ToArray();

            foreach (var msgType in operationMessageTypes)
            {
                // "." is the name produced when there is no schema part, and it is treated as "no
                // schema" below.
                var fullSchemaName = ".";

                // Only the first part found for a message type is used.
                var schemaPart = _btsMessageTypeParts.FirstOrDefault(p => p.nMessageTypeID == msgType.nID);

                if (schemaPart != null)
                    fullSchemaName = $"{schemaPart.nvcSchemaURTNameSpace ?? ""}.{schemaPart.nvcSchemaURTTypeName ?? ""}";

                if (fullSchemaName != ".")
                {

                    var msgSpec = _btDocumentSpecs.FirstOrDefault(n => n.docspec_name == fullSchemaName);

                    // Properties are set only when a document spec with a non-blank message type
                    // matches. When several message types match, each overwrites the last, so the
                    // node keeps the final match.
                    if (msgSpec != null && !string.IsNullOrWhiteSpace(msgSpec.msgtype))
                    {
                        node.Properties["lorleno.bts.schema-urt-name"]    = fullSchemaName;
                        node.Properties["lorleno.bts.message-schema-name"] = msgSpec.msgtype;
                    }
                }
            }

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
            //Clear the cached lists used by this extractor
            _btDocumentSpecs = null;
            // Clearing the caches makes the next GetNode reload parts and specs, so a new scan
            // sees current schema data.
            _btsMessageTypeParts = null;

            var orchs = Context.BtsOrchestration.ToArray();
            // A port's modification time is its orchestration's dtModified, so a change to the
            // orchestration marks all of its ports changed. Single throws if a port's
            // orchestration is missing.
            return Context.BtsOrchestrationPort.Select(node => new NodeInfo(CreateNodeId(GetOrchestrationPortType(node), node.uidGUID, node.nID), orchs.Single(o => o.nID == node.nOrchestrationID).dtModified)).ToArray();
        }
    }
}
