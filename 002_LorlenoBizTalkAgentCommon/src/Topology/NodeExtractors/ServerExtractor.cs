/*
 * Turns adm_Server rows into topology nodes, each linked from the BizTalk group, and lists each
 * server's id and modification time.
 */
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using BtsNode = Lorleno.BizTalk.Agent.Common.Containers.BtsNode;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class ServerExtractor : NodeExtractor
    {
        public ServerExtractor(Database.DbContextManager<Database.Mgmt.MgmtContext> contextManager) : base(
            contextManager)
        {
        }

        public override BtsNode GetNode(Sdk.NodeRef nodeRef)
        {
            // A null row means no server matches, and no node is returned.
            var node = Context.GetServer(nodeRef);
            if (node == null)
            {
                return null;
            }

            return new BtsNode()
            {
                NodeRef = nodeRef,
                Name = node.Name,
                ModificationTime = node.DateModified,
                Links = new[]
                {
                    new Sdk.Link
                    {
                        // The group id argument is the literal 1 here, where SendAdapterExtractor
                        // passes the handler's GroupId.
                        From = CreateNodeId("lorleno.bts.biztalk-group", Context.GetGroup().UUID, 1),
                        To = nodeRef,
                        LinkType = Sdk.LinkType.Create
                    }
                }
            };
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            // Ids use the kind lorleno.bts.server and the adm_Server Id column; no status is
            // passed, unlike the port extractors.
            return Context.AdmServer.Select(
                node => new NodeInfo(CreateNodeId("lorleno.bts.server", id: node.Id), node.DateModified)).ToArray();
        }
    }
}
