using System.Linq;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal partial class SpgSendPortExtractor : NodeExtractor
    {
        public SpgSendPortExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        private Link[] GetContainmentLinks(BtsSendPort[] sendPorts)
        {
            // The group contains each of its send ports. Both ends are keyed as their own
            // extractors report them: the group by GUID, the send port by its type and GUID.
            return Context.BtsSpgSendPort.Select(spgsend =>
            {
                var sendPort = sendPorts.Single(sp => sp.nID == spgsend.nSendPortID);
                return new Link
                {
                    From = CreateNodeId("lorleno.bts.send-port-group", Context.GetSendPortGroup(spgsend.nSendPortGroupID).uidGUID),
                    To = CreateNodeId(GetSendPortType(sendPort), sendPort.uidGUID),
                    LinkType = LinkType.Containment
                };
            }).ToArray();
        }
    }
}
