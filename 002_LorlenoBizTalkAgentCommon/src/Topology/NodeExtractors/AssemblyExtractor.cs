/*
 * Builds assembly nodes contained by their application. Each node carries version, culture, public
 * key token, full name, modifier, module XML and a system flag as properties. GetNodeTimestamps
 * lists every assembly's modification time, keyed by numeric id.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class AssemblyExtractor : NodeExtractor
    {
        public AssemblyExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override BtsNode GetNode(NodeRef nodeRef)
        {
            var assembly = Context.GetAssembly(nodeRef);

            if (assembly == null)
                return null;

            BtsNode node = new BtsNode
            {
                NodeRef = nodeRef,
                Name = assembly.nvcName,
                ModificationTime = assembly.dtDateModified,
                Links = new[]
                {
                    new Link
                    {
                        // The parent key uses the numeric application id, the same form
                        // ApplicationExtractor.GetNodeTimestamps reports, so the containment link
                        // meets that node.
                        From = CreateNodeId("lorleno.bts.application", null, assembly.nApplicationID),
                        To = nodeRef,
                        LinkType = LinkType.Containment,
                    },
                },
                Properties = new Dictionary<string, string>
                {
                    { "lorleno.bts.version", assembly.nvcVersion },
                    { "lorleno.bts.culture", assembly.nvcCulture },
                    { "lorleno.bts.public-key-token", assembly.nvcPublicKeyToken },
                    { "lorleno.bts.fully-qualified-name", assembly.nvcFullName },
                    { "lorleno.bts.modified-by", assembly.nvcModifiedBy },
                    { "lorleno.bts.xml", assembly.ntxtModuleXML },
                    { "lorleno.bts.is-system-assembly", assembly.nSystemAssembly == 1 ? "true" : "false" }
                },
            };
            return node;
        }
        
        public override NodeInfo[] GetNodeTimestamps()
        {
            // Keys use bts-id with nID, matching what GetNode receives for assemblies.
            return Context.BtsAssembly
                .Select(node => new NodeInfo(CreateNodeId("lorleno.bts.assembly", null, node.nID), node.dtDateModified))
                .ToArray();
        }
    }
}
