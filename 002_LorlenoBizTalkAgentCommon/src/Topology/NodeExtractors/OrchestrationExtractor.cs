/*
 * Builds orchestration nodes whose status comes from the orchestration's status code. Each node is
 * contained by its assembly and, when an admin host id is set, also by that host.
 * GetNodeTimestamps carries the same status next to the modification time, with keys built from
 * the GUID.
 */
using System;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class OrchestrationExtractor : NodeExtractor
    {
        public OrchestrationExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override BtsNode GetNode(NodeRef nodeRef)
        {
            // A reference with no matching row yields null.
            var orchestration = Context.GetOrchestration(nodeRef);

            if (orchestration == null)
                return null;

            BtsNode node = new BtsNode
            {
                NodeRef = nodeRef,
                Guid = orchestration.uidGUID,
                ModificationTime = orchestration.dtModified,
                Name = orchestration.nvcFullName,
                Status = GetStatus(orchestration),
            };

            // The assembly link is always present and uses the numeric assembly id that
            // AssemblyExtractor reports.
            var assemblyLink = new Link
            {
                From = CreateNodeId("lorleno.bts.assembly", null, orchestration.nAssemblyID),
                To = nodeRef,
                LinkType = LinkType.Containment,
            };

            // Orchestration is enlisted
            if (orchestration.nAdminHostID.HasValue)
            {
                // The host link uses the numeric admin host id, matching HostExtractor's bts-id
                // keys.
                var hostLink = new Link
                {
                    From = CreateNodeId("lorleno.bts.host", null, orchestration.nAdminHostID.Value),
                    To = nodeRef,
                    LinkType = LinkType.Containment,
                };

            
                // The assembly link stays first, whether or not the host link follows.
                node.Links = new[]
                {
                    assemblyLink,
                    hostLink,
                };
            }
            else
            {
                node.Links = new[]
                {
                    assemblyLink,
                };
            }
            

            return node;
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            return Context.BtsOrchestration
                .Select(node => new NodeInfo(CreateNodeId("lorleno.bts.orchestration", node.uidGUID, node.nID), node.dtModified, GetStatus(node)))
                .ToArray();
        }

        /// <summary>
        /// Status code 1 gives unenlisted and 2 gives stopped. Every other value, such as 0 or 3,
        /// falls to running.
        /// </summary>
        private static string GetStatus(BtsOrchestration node)
        {
            return node.nOrchestrationStatus switch
            {
                1 => "lorleno.bts.unenlisted",
                2 => "lorleno.core.stopped",
                _ => "lorleno.core.running"
            };
        }
    }
}
