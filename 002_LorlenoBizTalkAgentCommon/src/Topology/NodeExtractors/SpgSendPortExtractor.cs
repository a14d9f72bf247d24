using System.Linq;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class SpgSendPortExtractor : NodeExtractor
    {
        public SpgSendPortExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override Link[] GetSeparateLinks()
        {
            // The group is keyed by its numeric id and the send port by GUID.
            return Context.BtsSpgSendPort.Select(spgsend => new Link
            {
                From = CreateNodeId("lorleno.bts.send-port-group", null, spgsend.SPGroupId),
                To = CreateNodeId("lorleno.bts.send-port", spgsend.SendPortId),
                LinkType = LinkType.Containment
            }).ToArray();
        }
    }
}
