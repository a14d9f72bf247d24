using System.Linq;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology.NodeExtractors
{
    /// <summary>
    /// A node extractor for retrieving and returning links and bindings associated with orchestration and port associations within the DB used by BizTalk.
    /// </summary>
    internal class OrchestrationPortBindingExtractor : NodeExtractor
    {
        /// <summary>
        ///  Constructs a new <see cref="OrchestrationPortBindingExtractor"/> instance.
        /// </summary>
        /// <param name="contextManager"> 
        /// The <see cref="DbContextManager{MgmtContext}"/> instance managing the <see cref="MgmtContext"/> instance to retrieve associations from.
        /// </param>
        public OrchestrationPortBindingExtractor(DbContextManager<MgmtContext> contextManager) : base(contextManager)
        {
        }

        /// <summary>
        /// Gets a set of <see cref="Link"/> instances describing the relationships between the <see cref="BtsPortType" /> instances and their associated receive ports, send ports, and spg's 
        /// contained inside the database used and indexed by BizTalk.
        /// </summary>
        /// <returns> An array of <see cref="Link"/> instances. </returns>
        public override Link[] GetSeparateLinks()
        {
            // Links are collected in the order receive ports, send ports, send port groups. A
            // binding row with more than one of the three IDs set gives one link for each ID that
            // is set.
            var linkList = new System.Collections.Generic.List<Link>();
            linkList.AddRange(GetReceivePortBindings());
            linkList.AddRange(GetSendPortBindings());
            linkList.AddRange(GetSpgBindings());

            return linkList.ToArray();
        }

        /// <summary>
        /// Gets a set of <see cref="Link"/> instances describing the relationships between the <see cref="BtsPortType" /> instances and their associated receive ports.
        /// </summary>
        /// <returns> An enumeration of <see cref="Link"/> instances. </returns>
        private System.Collections.Generic.IEnumerable<Link> GetReceivePortBindings()
        {
            // Receive ports are loaded into memory once, so looking up each binding's port type
            // does not query again. Single throws if no port, or more than one port, has the
            // binding's ID.
            var receivePorts = Context.BtsReceivePort.ToArray();
            
            // Receive links run from the receive port into the orchestration port.
            // GetValueOrDefault never sees a null here because the filter has already dropped rows
            // with no nReceivePortID.
            return Context.BtsOrchestrationPortBinding.Where(DbCondition.IsNotNull("nReceivePortID")).Select(link =>
                new Link
                {
                    From     = CreateNodeId(GetReceivePortType(receivePorts.Single(rp=>rp.nID==link.nReceivePortID.GetValueOrDefault())),Context.GetReceivePort(link.nReceivePortID.GetValueOrDefault()).uidGUID),
                    To       = CreateNodeId("lorleno.bts.orchestration-receive-port", Context.GetOrchestrationPort(link.nOrcPortID).uidGUID, link.nOrcPortID),
                    LinkType = LinkType.ActivatesWith
                });
        }

        /// <summary>
        /// Gets a set of <see cref="Link"/> instances describing the relationships between the <see cref="BtsPortType" /> instances and their associated send ports.
        /// </summary>
        /// <returns> An enumeration of <see cref="Link"/> instances. </returns>
        private System.Collections.Generic.IEnumerable<Link> GetSendPortBindings()
        {
            // This mirrors the receive case, but the link runs the other way, from the
            // orchestration port out to the send port. Single throws if the send port ID matches
            // zero rows or more than one.
            var sendPorts = Context.BtsSendPort.ToArray();            
            return Context.BtsOrchestrationPortBinding.Where(DbCondition.IsNotNull("nSendPortID")).Select(link =>
                new Link
                {
                    From     = CreateNodeId("lorleno.bts.orchestration-send-port", Context.GetOrchestrationPort(link.nOrcPortID).uidGUID, link.nOrcPortID),
                    To       = CreateNodeId(GetSendPortType(sendPorts.Single(sp=>sp.nID==link.nSendPortID.GetValueOrDefault())), Context.GetSendPort(link.nSendPortID.GetValueOrDefault()).uidGUID),
                    LinkType = LinkType.ActivatesWith
                });
        }
        
        /// <summary>
        /// Gets a set of <see cref="Link"/> instances describing the relationships between the <see cref="BtsPortType" /> instances and their associated spg's.
        /// </summary>
        /// <returns> An enumeration of <see cref="Link"/> instances. </returns>
        private System.Collections.Generic.IEnumerable<Link> GetSpgBindings()
        {
            // Send port group bindings use the same orchestration-send-port node type as send port
            // bindings, so both kinds of target hang off one source node. The group node type is
            // fixed, so no port lookup is needed.
            return Context.BtsOrchestrationPortBinding.Where(DbCondition.IsNotNull("nSpgID")).Select(link =>
                new Link
                {
                    From     = CreateNodeId("lorleno.bts.orchestration-send-port", Context.GetOrchestrationPort(link.nOrcPortID).uidGUID, link.nOrcPortID),
                    To       = CreateNodeId("lorleno.bts.send-port-group",         Context.GetSendPortGroup(link.nSpgID.GetValueOrDefault()).uidGUID),
                    LinkType = LinkType.ActivatesWith
                });
        }
    }
}
