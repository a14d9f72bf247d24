/*
 * Turns send port group rows into topology nodes linked from their application, with the group
 * filter as a property, and lists each group's id, modification time and status for
 * GetNodeTimestamps.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using BtsNode = Lorleno.BizTalk.Agent.Common.Containers.BtsNode;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class SendPortGroupExtractor : NodeExtractor
    {
        public SendPortGroupExtractor(Database.DbContextManager<Database.Mgmt.MgmtContext> contextManager) : base(
            contextManager)
        {
        }

        public override BtsNode GetNode(Sdk.NodeRef nodeRef)
        {
            // Null when no group matches the reference, and no node is built.
            var node = Context.GetSendPortGroup(nodeRef);
            if (node == null)
            {
                return null;
            }

            return new BtsNode()
            {
                NodeRef = nodeRef,
                Guid = node.uidGUID,
                Name = node.nvcName,
                ModificationTime = node.DateModified,
                Status = GetStatus(node),
                Links = new[]
                {
                    new Sdk.Link
                    {
                        // The only link a group node carries; the links between ports and groups
                        // come from SpgSendPortExtractor.
                        From = CreateNodeId("lorleno.bts.application", id: node.nApplicationID),
                        To = nodeRef,
                        LinkType = Sdk.LinkType.Create
                    }
                },
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.filter-definition", node.nvcFilter },
                }
            };
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            // The kind lorleno.bts.send-port-group keyed by uuid matches the To side of
            // SpgSendPortExtractor's AttachTo links.
            return Context.BtsSendPortGroup.Select(node => new NodeInfo(CreateNodeId("lorleno.bts.send-port-group", uuid: node.uidGUID), node.DateModified, GetStatus(node))).ToArray();
        }

        /// <summary>
        /// Same mapping as for send ports, with 1 unenlisted, 2 stopped and every other value
        /// running; the two copies are separate, so each must be changed on its own.
        /// </summary>
        private static string GetStatus(Database.Mgmt.Entities.BtsSendPortGroup node)
        {
            switch (node.nPortStatus)
            {
                case 1:
                    return "lorleno.bts.unenlisted";
                case 2:
                    return "lorleno.core.stopped";
                default:
                    return "lorleno.core.running";
            }
        }
    }
}
