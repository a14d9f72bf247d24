/*
 * Builds host nodes contained by the BizTalk group, with the admin group name and last-used logon
 * as properties. GetNodeTimestamps lists every host's modification time, keyed by numeric id.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class HostExtractor : NodeExtractor
    {
        public HostExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override BtsNode GetNode(NodeRef nodeRef)
        {
            var host = Context.GetHost(nodeRef);

            if (host == null)
                return null;
            
            BtsNode node = new BtsNode
            {
                NodeRef = nodeRef,
                ModificationTime = host.DateModified,
                Name = host.Name,
                Links = new[]
                {
                    new Link
                    {
                        // host.GroupId goes in as the id, but with the group GUID set CreateNodeId
                        // emits only bts-guid, matching the key the group node uses.
                        From = CreateNodeId("lorleno.bts.biztalk-group", Context.GetGroup().UUID, host.GroupId),
                        To = nodeRef,
                        LinkType = LinkType.Containment,
                    },
                },
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.admin-group", host.NTGroupName },
                    { "lorleno.bts.login-name", host.LastUsedLogon },
                },
            };
            return node;
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            // Numeric bts-id keys here are what HostInstanceExtractor and OrchestrationExtractor
            // use when they link to a host.
            return Context.AdmHost
                .Select(node => new NodeInfo(CreateNodeId("lorleno.bts.host", null, node.Id), node.DateModified))
                .ToArray();
        }
    }
}
