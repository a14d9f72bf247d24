using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    /// <summary>
    /// Emits no nodes, only links between each send port and its group: an AttachTo link from the
    /// port and a Containment link from the group.
    /// </summary>
    internal partial class SpgSendPortExtractor : NodeExtractor
    {
        public override Sdk.Link[] GetSeparateLinks()
        {
            // All send ports are loaded once to pick each port's node kind. Single throws if a
            // link names a missing or duplicated port id.
            var sendPorts = Context.BtsSendPort.ToArray();
            return Context.BtsSpgSendPort.Select(link => new Sdk.Link
            {
                From = CreateNodeId(GetSendPortType(sendPorts.Single(sp => sp.nID == link.nSendPortID)),
                    uuid: Context.GetSendPort(link.nSendPortID).uidGUID),
                To = CreateNodeId("lorleno.bts.send-port-group",
                    uuid: Context.GetSendPortGroup(link.nSendPortGroupID).uidGUID),
                LinkType = Sdk.LinkType.AttachTo
            }).Concat(GetContainmentLinks(sendPorts)).ToArray();
        }
    }
}
