/*
 * Emits one communication link per invocation row, running from the invoking orchestration to the
 * invoked one.
 */
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class OrchestrationInvocationExtractor : NodeExtractor
    {
        public OrchestrationInvocationExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override Link[] GetSeparateLinks()
        {
            // Each row does two GetOrchestration lookups that turn numeric ids into GUIDs. Both
            // ends are bts-guid keys, the form OrchestrationExtractor uses when a GUID is set.
            return Context.BtsOrchestrationInvocation.Select(node => new Link
            {
                From = CreateNodeId("lorleno.bts.orchestration",
                    Context.GetOrchestration(node.nOrchestrationID).uidGUID),
                To = CreateNodeId("lorleno.bts.orchestration",
                    Context.GetOrchestration(node.nInvokedOrchestrationID).uidGUID),
                LinkType = LinkType.Communication
            }).ToArray();
        }
    }
}
