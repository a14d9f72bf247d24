/*
 * Builds application nodes from the management database. GetNode looks up the row by reference and
 * attaches a containment link from the BizTalk group plus primary and system flags.
 * GetNodeTimestamps lists every application keyed by its numeric id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class ApplicationExtractor : NodeExtractor
    {
        public ApplicationExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override BtsNode GetNode(NodeRef nodeRef)
        {
            // A reference that matches no row yields null, and the provider then drops it.
            var application = Context.GetApplication(nodeRef);

            if (application == null)
                return null;

            BtsNode node = new BtsNode
            {
                NodeRef = nodeRef,
                Name = application.nvcName,
                ModificationTime = application.DateModified,
                Links = new[]
                {
                    new Link
                    {
                        // Both the group GUID and id 1 are passed, but CreateNodeId keeps only the
                        // GUID when one is set, so the key matches the group's own key.
                        From = CreateNodeId("lorleno.bts.biztalk-group", Context.GetGroup().UUID, 1),
                        To = nodeRef,
                        LinkType = LinkType.Containment,
                    },
                },
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.is-primary", application.isDefault.ToString().ToLower() },
                    { "lorleno.bts.is-system-assembly", application.isSystem.ToString().ToLower() },
                },
            };
            return node;
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            // With no GUID, the key is bts-id holding nID, the same shape GetNode is later asked
            // to resolve.
            return Context.BtsApplication
                .Select(node => new NodeInfo(CreateNodeId("lorleno.bts.application", null, node.nID), node.DateModified))
                .ToArray();
        }
    }
}
