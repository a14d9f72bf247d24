/*
 * Reports the BizTalk group node and lists a timestamp for each group row.
 */
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class BizTalkExtractor : NodeExtractor
    {
        public BizTalkExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override BtsNode GetNode(NodeRef nodeRef)
        {
            // The reference's parts are not consulted. Any reference of this type resolves to
            // whatever GetGroup returns, and a null group means not found.
            var group = Context.GetGroup();

            if (group == null)
                return null;

            BtsNode node = new BtsNode
            {
                NodeRef = nodeRef,
                Guid = group.UUID,
                Name = group.Name,
                ModificationTime = group.DateModified
            };
            return node;
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            // The id 1 is passed alongside the UUID; whenever the UUID is present, CreateNodeId
            // keeps only bts-guid.
            return Context.AdmGroup
                .Select(node => new NodeInfo(CreateNodeId("lorleno.bts.biztalk-group", node.UUID, 1), node.DateModified))
                .ToArray();
        }
    }
}
