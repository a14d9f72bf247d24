/*
 * Builds host-instance nodes that sit under both a server and a host, found through the
 * server-to-host mapping row the instance points to. Timestamps are keyed by the instance's unique
 * GUID rather than a numeric id, so host-instance references carry bts-guid. The display name is
 * rewritten by FormatName.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class HostInstanceExtractor : NodeExtractor
    {
        public HostInstanceExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override BtsNode GetNode(NodeRef nodeRef)
        {
            var hostInstance = Context.GetHostInstance(nodeRef);
            if (hostInstance == null)
                return null;

            // SingleOrDefault returns null when no mapping has this id and throws if more than one
            // does.
            var serverHostMapping = Context.AdmServer2HostMapping
                .SingleOrDefault(map => map.Id == hostInstance.Svr2HostMappingId);
            
            // Without a mapping there is no server or host to link from, so the instance is
            // reported as not found.
            if (serverHostMapping == null)
                return null;

            BtsNode node = new BtsNode
            {
                NodeRef = nodeRef,
                Guid = hostInstance.UniqueId,
                Name = FormatName(hostInstance.Name),
                ModificationTime = hostInstance.DateModified,
                Links = new[]
                {
                    new Link
                    {
                        // Both parents use numeric keys taken from the mapping row; the host key
                        // has the same shape HostExtractor reports.
                        From = CreateNodeId("lorleno.bts.server", null, serverHostMapping.ServerId),
                        To = nodeRef,
                        LinkType = LinkType.Containment,
                    },
                    new Link
                    {
                        From = CreateNodeId("lorleno.bts.host", null, serverHostMapping.HostId),
                        To = nodeRef,
                        LinkType = LinkType.Containment,
                    },
                },
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.login-name", hostInstance.LoginName },
                    { "lorleno.bts.installation-context", hostInstance.InstallationContext },
                },
            };
            return node;
        }

        public override NodeInfo[] GetNodeTimestamps()
        {
            return Context.AdmHostInstance
                .Select(node => new NodeInfo(CreateNodeId("lorleno.bts.host-instance", node.UniqueId), node.DateModified))
                .ToArray();
        }

        /// <summary>
        /// Replace removes every occurrence of the prefix, then "(" is inserted after the last
        /// space and ")" appended. With no space, LastIndexOf gives -1, the insert lands at 0, and
        /// "Host" becomes "(Host)".
        /// </summary>
        private static string FormatName(string name)
        {
            // Formatting from "Microsoft BizTalk Server TEST Host" to "TEST (Host)"
            name = name.Replace("Microsoft BizTalk Server ", string.Empty);
            return name.Insert(name.LastIndexOf(' ') + 1, "(") + ")";
        }
    }
}
