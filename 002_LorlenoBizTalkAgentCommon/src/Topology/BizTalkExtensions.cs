/*
 * Extension methods on MgmtContext that fetch one management database row by numeric id, by GUID,
 * or by the ids carried in a topology NodeRef. The NodeRef overloads read the bts-id or bts-guid
 * part through GetBtsId and GetBtsGuid and pass the result into the query. GetOrchestration and
 * GetOrchestrationPort try the GUID first and fall back to the id. Most lookups use
 * SingleOrDefault.
 */
namespace Lorleno.BizTalk.Agent.Common.Topology
{
    using System;
    using Common.Database;
    using Common.Database.Mgmt;
    using Common.Database.Mgmt.Entities;
    using Sdk;

    public static class BizTalkExtensions
    {
        #region Methods

        /// <summary>
        /// Unlike the other lookups, this one uses Single rather than SingleOrDefault, and filters
        /// on the Id column.
        /// </summary>
        public static AdmAdapter GetAdapter(this MgmtContext context, int id)
        {
            return context.AdmAdapter.Single(DbCondition.Equals("Id", id));
        }

        public static BtsApplication GetApplication(this MgmtContext context, NodeRef nodeRef)
        {
            return context.BtsApplication.SingleOrDefault(DbCondition.Equals("nID", GetBtsId(nodeRef)));
        }

        public static BtsAssembly GetAssembly(this MgmtContext context, NodeRef nodeRef)
        {
            return GetAssembly(context, GetBtsId(nodeRef));
        }

        public static BtsAssembly GetAssembly(this MgmtContext context, int id)
        {
            return context.BtsAssembly.SingleOrDefault(DbCondition.Equals("nID", id));
        }

        public static AdmGroup GetGroup(this MgmtContext context)
        {
            // Passes null as the condition rather than a column filter.
            return context.AdmGroup.SingleOrDefault(null);
        }

        public static AdmHost GetHost(this MgmtContext context, NodeRef nodeRef)
        {
            return context.AdmHost.SingleOrDefault(DbCondition.Equals("Id", GetBtsId(nodeRef)));
        }

        public static AdmHostInstance GetHostInstance(this MgmtContext context, NodeRef nodeRef)
        {
            // Host instances are matched by GUID on their UniqueId column, while hosts match the
            // numeric Id.
            return context.AdmHostInstance.SingleOrDefault(DbCondition.Equals("UniqueId", GetBtsGuid(nodeRef)));
        }

        public static BtsOrchestration GetOrchestration(this MgmtContext context, NodeRef nodeRef)
        {
            // When no row matches the GUID, including a NodeRef without a usable bts-guid that
            // gives Guid.Empty, the lookup is repeated with bts-id against the nID column.
            return context.BtsOrchestration.SingleOrDefault(DbCondition.Equals("uidGUID", GetBtsGuid(nodeRef)))
                ?? GetOrchestration(context, GetBtsId(nodeRef));
        }

        public static BtsOrchestration GetOrchestration(this MgmtContext context, int id)
        {
            return context.BtsOrchestration.SingleOrDefault(DbCondition.Equals("nID", id));
        }

        public static BtsOrchestrationPort GetOrchestrationPort(this MgmtContext context, NodeRef nodeRef)
        {
            return context.BtsOrchestrationPort.SingleOrDefault(DbCondition.Equals("uidGUID", GetBtsGuid(nodeRef)))
                ?? GetOrchestrationPort(context, GetBtsId(nodeRef));
        }

        public static BtsOrchestrationPort GetOrchestrationPort(this MgmtContext context, int id)
        {
            return context.BtsOrchestrationPort.SingleOrDefault(DbCondition.Equals("nID", id));
        }

        public static BtsPipeline GetPipeline(this MgmtContext context, NodeRef nodeRef)
        {
            // Pipelines use the PipelineID column for the GUID and Id for the number, not the
            // uidGUID and nID columns that ports and orchestrations use.
            return context.BtsPipeline.SingleOrDefault(DbCondition.Equals("PipelineID", GetBtsGuid(nodeRef)));
        }

        public static BtsPipeline GetPipeline(this MgmtContext context, int id)
        {
            return context.BtsPipeline.SingleOrDefault(DbCondition.Equals("Id", id));
        }

        public static AdmReceiveHandler GetReceiveHandler(this MgmtContext context, NodeRef nodeRef)
        {
            // Besides the id, the row must have a non-null HostId; a handler row with no host is
            // not returned.
            return context.AdmReceiveHandler.SingleOrDefault(DbCondition.Equals("Id", GetBtsId(nodeRef)).And(DbCondition.IsNotNull("HostId")));
        }

        public static AdmReceiveLocation GetReceiveLocation(this MgmtContext context, NodeRef nodeRef)
        {
            return context.AdmReceiveLocation.SingleOrDefault(DbCondition.Equals("Id", GetBtsId(nodeRef)));
        }

        public static BtsReceivePort GetReceivePort(this MgmtContext context, NodeRef nodeRef)
        {
            // Receive ports have no id fallback here; the int overload is a separate lookup.
            return context.BtsReceivePort.SingleOrDefault(DbCondition.Equals("uidGUID", GetBtsGuid(nodeRef)));
        }

        public static BtsReceivePort GetReceivePort(this MgmtContext context, int id)
        {
            return context.BtsReceivePort.SingleOrDefault(DbCondition.Equals("nID", id));
        }

        public static AdmSendHandler GetSendHandler(this MgmtContext context, NodeRef nodeRef)
        {
            // Same HostId rule as GetReceiveHandler.
            return context.AdmSendHandler.SingleOrDefault(DbCondition.Equals("Id", GetBtsId(nodeRef)).And(DbCondition.IsNotNull("HostId")));
        }

        public static BtsSendPort GetSendPort(this MgmtContext context, NodeRef nodeRef)
        {
            return context.BtsSendPort.SingleOrDefault(DbCondition.Equals("uidGUID", GetBtsGuid(nodeRef)));
        }

        public static BtsSendPort GetSendPort(this MgmtContext context, int id)
        {
            return context.BtsSendPort.SingleOrDefault(DbCondition.Equals("nID", id));
        }

        public static BtsSendPortGroup GetSendPortGroup(this MgmtContext context, NodeRef nodeRef)
        {
            return context.BtsSendPortGroup.SingleOrDefault(DbCondition.Equals("uidGUID", GetBtsGuid(nodeRef)));
        }

        public static BtsSendPortGroup GetSendPortGroup(this MgmtContext context, int id)
        {
            return context.BtsSendPortGroup.SingleOrDefault(DbCondition.Equals("nID", id));
        }

        public static AdmServer GetServer(this MgmtContext context, NodeRef nodeRef)
        {
            return context.AdmServer.SingleOrDefault(DbCondition.Equals("Id", GetBtsId(nodeRef)));
        }

        /// <summary>
        /// A missing bts-guid part, or text that does not parse, gives Guid.Empty, which is passed
        /// into the query like any other value.
        /// </summary>
        private static Guid GetBtsGuid(NodeRef nodeRef)
        {
            Guid guid;

            if (!nodeRef.Parts.ContainsKey("bts-guid") || !Guid.TryParse(nodeRef.Parts["bts-guid"], out guid)) return Guid.Empty;

            return guid;
        }

        /// <summary>
        /// A missing or non-numeric bts-id gives -1: for example, bts-id "42" gives 42 and "abc"
        /// gives -1.
        /// </summary>
        private static int GetBtsId(NodeRef nodeRef)
        {
            int id;

            if (!nodeRef.Parts.ContainsKey("bts-id") || !int.TryParse(nodeRef.Parts["bts-id"], out id)) return -1;

            return id;
        }

        #endregion
    }
}
