/*
 * Exposes the management database tables as typed DbTable properties that all share one
 * SqlContext. The constructor pairs each entity type with its table name, and that name is pasted
 * into every SELECT the table issues, so it must match the database exactly. Construction runs no
 * query, because DbTable only formats strings. Extractors reach these properties through their
 * Context and either enumerate a whole table or call Where, First or Single on it.
 */
using Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities;
using InoSoft.Tools.Data;
using System.Data.Common;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt
{
    public class MgmtContext
    {
        /// <summary>
        /// Every table gets the same SqlContext argument, so all queries from one MgmtContext go
        /// through it.
        /// </summary>
        public MgmtContext(SqlContext context)
        {
            // Names with the adm_ prefix keep mixed case, such as adm_ReceiveLocation, while bts_
            // names are lower case with underscores, so each string has to be copied exactly
            // rather than derived from the property name.
            AdmAdapter = new DbTable<AdmAdapter>(context, "adm_Adapter");
            AdmGroup = new DbTable<AdmGroup>(context, "adm_Group");
            AdmHost = new DbTable<AdmHost>(context, "adm_Host");
            AdmHostInstance = new DbTable<AdmHostInstance>(context, "adm_HostInstance");
            AdmReceiveHandler = new DbTable<AdmReceiveHandler>(context, "adm_ReceiveHandler");
            AdmReceiveLocation = new DbTable<AdmReceiveLocation>(context, "adm_ReceiveLocation");
            AdmSendHandler = new DbTable<AdmSendHandler>(context, "adm_SendHandler");
            // ServerExtractor reads AdmServer for its timestamps, keyed by Id.
            AdmServer = new DbTable<AdmServer>(context, "adm_Server");
            AdmServer2HostMapping = new DbTable<AdmServer2HostMapping>(context, "adm_Server2HostMapping");
            // The only table here with the bt_ prefix rather than bts_.
            BtDocumentSpec = new DbTable<BtDocumentSpec>(context, "bt_DocumentSpec");
            BtsApplication = new DbTable<BtsApplication>(context, "bts_application");
            BtsApplicationReference = new DbTable<BtsApplicationReference>(context, "bts_application_reference");
            BtsAssembly = new DbTable<BtsAssembly>(context, "bts_assembly");
            BtsMessageType = new DbTable<BtsMessageType>(context, "bts_messagetype");
            BtsMessageTypePart = new DbTable<BtsMessageTypePart>(context, "bts_messagetype_part");
            // The property spells out OperationMessageType while the table name shortens it to
            // msgtype; changing the string breaks every SELECT on this table.
            BtsOperationMessageType = new DbTable<BtsOperationMessageType>(context, "bts_operation_msgtype");
            BtsOrchestration = new DbTable<BtsOrchestration>(context, "bts_orchestration");
            BtsOrchestrationInvocation = new DbTable<BtsOrchestrationInvocation>(context, "bts_orchestration_invocation");
            BtsOrchestrationPort = new DbTable<BtsOrchestrationPort>(context, "bts_orchestration_port");
            BtsOrchestrationPortBinding = new DbTable<BtsOrchestrationPortBinding>(context, "bts_orchestration_port_binding");
            BtsPipeline = new DbTable<BtsPipeline>(context, "bts_pipeline");
            BtsPortType = new DbTable<BtsPortType>(context, "bts_porttype");
            BtsPortTypeOperation = new DbTable<BtsPortTypeOperation>(context, "bts_porttype_operation");
            BtsReceivePort = new DbTable<BtsReceivePort>(context, "bts_receiveport");
            // SendPortExtractor and SpgSendPortExtractor enumerate BtsSendPort in full;
            // SendPortExtractor filters BtsSendPortTransport by nSendPortID.
            BtsSendPort = new DbTable<BtsSendPort>(context, "bts_sendport");
            BtsSendPortGroup = new DbTable<BtsSendPortGroup>(context, "bts_sendportgroup");
            BtsSendPortTransport = new DbTable<BtsSendPortTransport>(context, "bts_sendport_transport");
            // BtsSpgSendPort rows pair a send port id with a send port group id, which
            // SpgSendPortExtractor turns into links.
            BtsSpgSendPort = new DbTable<BtsSpgSendPort>(context, "bts_spg_sendport");
        }

        /// <summary>
        /// Setters are private and run only in the constructor, so each property keeps the DbTable
        /// created there for the life of the context.
        /// </summary>
        public DbTable<AdmAdapter> AdmAdapter { get; private set; }
        public DbTable<AdmGroup> AdmGroup { get; private set; }
        public DbTable<AdmHost> AdmHost { get; private set; }
        public DbTable<AdmHostInstance> AdmHostInstance { get; private set; }
        public DbTable<AdmReceiveHandler> AdmReceiveHandler { get; private set; }
        public DbTable<AdmReceiveLocation> AdmReceiveLocation { get; private set; }
        public DbTable<AdmSendHandler> AdmSendHandler { get; private set; }
        public DbTable<AdmServer> AdmServer { get; private set; }
        public DbTable<AdmServer2HostMapping> AdmServer2HostMapping { get; private set; }
        public DbTable<BtDocumentSpec> BtDocumentSpec { get; private set; }
        public DbTable<BtsApplication> BtsApplication { get; private set; }
        public DbTable<BtsApplicationReference> BtsApplicationReference { get; private set; }
        public DbTable<BtsAssembly> BtsAssembly { get; private set; }
        public DbTable<BtsMessageType> BtsMessageType { get; private set; }
        public DbTable<BtsMessageTypePart> BtsMessageTypePart { get; private set; }
        public DbTable<BtsOperationMessageType> BtsOperationMessageType { get; private set; }
        public DbTable<BtsOrchestration> BtsOrchestration { get; private set; }
        public DbTable<BtsOrchestrationInvocation> BtsOrchestrationInvocation { get; private set; }
        public DbTable<BtsOrchestrationPort> BtsOrchestrationPort { get; private set;  }
        public DbTable<BtsOrchestrationPortBinding> BtsOrchestrationPortBinding { get; private set; }
        public DbTable<BtsPipeline> BtsPipeline { get; private set; }
        public DbTable<BtsPortType> BtsPortType { get; private set; }
        public DbTable<BtsPortTypeOperation> BtsPortTypeOperation { get; private set; }
        public DbTable<BtsReceivePort> BtsReceivePort { get; private set; }
        public DbTable<BtsSendPort> BtsSendPort { get; private set; }
        public DbTable<BtsSendPortGroup> BtsSendPortGroup { get; private set; }
        public DbTable<BtsSendPortTransport> BtsSendPortTransport { get; private set; }
        public DbTable<BtsSpgSendPort> BtsSpgSendPort { get; private set; }
    }
}
