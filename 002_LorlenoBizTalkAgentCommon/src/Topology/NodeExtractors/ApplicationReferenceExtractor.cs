/*
 * Emits one dependency link per application-reference row, running from the referencing
 * application to the referenced one. It has no nodes of its own.
 */
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    internal class ApplicationReferenceExtractor : NodeExtractor
    {
        public ApplicationReferenceExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        public override Link[] GetSeparateLinks()
        {
            // GetValueOrDefault turns a null id into 0, so a row missing either id yields a link
            // to or from bts-id "0". Both ends use the numeric key shape that ApplicationExtractor
            // reports.
            return Context.BtsApplicationReference.Select(appRef =>
                new Link
                {
                    From = CreateNodeId("lorleno.bts.application", null, appRef.nApplicationID.GetValueOrDefault()),
                    To = CreateNodeId("lorleno.bts.application",
                        null, appRef.nReferencedApplicationID.GetValueOrDefault()),
                    LinkType = LinkType.Dependency
                }).ToArray();
        }
    }
}
