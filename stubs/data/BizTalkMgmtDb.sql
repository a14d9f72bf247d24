-- Stand-in data: a small BizTalk group in BizTalkMgmtDb, the tables and columns the agent reads.
-- GUIDs are lower case, as .NET writes them into the agent's conditions.
CREATE TABLE adm_Group (Id INTEGER, Name TEXT, DateModified TEXT, UUID TEXT COLLATE NOCASE);
INSERT INTO adm_Group VALUES (1, 'BizTalkGroup', '2026-01-05 10:00:00', '3f2504e0-4f89-41d3-9a0c-0305e82c3301');

CREATE TABLE adm_Server (Id INTEGER, Name TEXT, DateModified TEXT);
INSERT INTO adm_Server VALUES (1, '@MACHINE@', '2026-01-05 10:00:00');

CREATE TABLE adm_Host (Id INTEGER, GroupId INTEGER, Name TEXT, NTGroupName TEXT, LastUsedLogon TEXT, DateModified TEXT);
INSERT INTO adm_Host VALUES
  (1, 1, 'BizTalkServerApplication', 'BizTalk Application Users', 'CONTOSO\svc-bts', '2026-01-05 10:00:00'),
  (2, 1, 'ProcessingHost', 'BizTalk Application Users', 'CONTOSO\svc-bts', '2026-01-05 10:00:00'),
  (3, 1, 'BizTalkServerIsolatedHost', 'BizTalk Isolated Host Users', 'NT AUTHORITY\NETWORK SERVICE', '2026-01-05 10:00:00');

CREATE TABLE adm_Server2HostMapping (Id INTEGER, ServerId INTEGER, HostId INTEGER);
INSERT INTO adm_Server2HostMapping VALUES (1, 1, 1), (2, 1, 2), (3, 1, 3);

CREATE TABLE adm_HostInstance (Id INTEGER, Svr2HostMappingId INTEGER, Name TEXT, LoginName TEXT, InstallationContext TEXT, UniqueId TEXT COLLATE NOCASE, DateModified TEXT);
INSERT INTO adm_HostInstance VALUES
  (1, 1, 'Microsoft BizTalk Server BizTalkServerApplication @MACHINE@', 'CONTOSO\svc-bts', 'x86', '7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c51', '2026-01-05 10:00:00'),
  (2, 2, 'Microsoft BizTalk Server ProcessingHost @MACHINE@', 'CONTOSO\svc-bts', 'x64', '7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c52', '2026-01-05 10:00:00'),
  (3, 3, 'Microsoft BizTalk Server BizTalkServerIsolatedHost @MACHINE@', 'NT AUTHORITY\NETWORK SERVICE', 'x64', '7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c53', '2026-01-05 10:00:00');

CREATE TABLE adm_Adapter (Id INTEGER, Name TEXT, Capabilities INTEGER, InboundTypeName TEXT, OutboundTypeName TEXT, PropertyNameSpace TEXT, DateModified TEXT);
INSERT INTO adm_Adapter VALUES
  (1, 'FILE', 11, 'Microsoft.BizTalk.Adapter.File.FileReceiver', 'Microsoft.BizTalk.Adapter.File.FileTransmitter', 'http://schemas.microsoft.com/BizTalk/2003/file-properties', '2026-01-05 10:00:00'),
  (2, 'HTTP', 2187, 'Microsoft.BizTalk.Adapter.Http.HttpReceiver', 'Microsoft.BizTalk.Adapter.Http.HttpTransmitter', 'http://schemas.microsoft.com/BizTalk/2003/http-properties', '2026-01-05 10:00:00');

CREATE TABLE adm_ReceiveHandler (Id INTEGER, AdapterId INTEGER, HostId INTEGER, GroupId INTEGER, DateModified TEXT);
INSERT INTO adm_ReceiveHandler VALUES (1, 1, 1, 1, '2026-01-05 10:00:00');

CREATE TABLE adm_SendHandler (Id INTEGER, AdapterId INTEGER, HostId INTEGER, GroupId INTEGER, IsDefault INTEGER, DateModified TEXT);
INSERT INTO adm_SendHandler VALUES (1, 1, 1, 1, 1, '2026-01-05 10:00:00'), (2, 2, 2, 1, 1, '2026-01-05 10:00:00');

CREATE TABLE bts_application (nID INTEGER, nvcName TEXT, isDefault INTEGER, isSystem INTEGER, DateModified TEXT);
INSERT INTO bts_application VALUES (1, 'BizTalk.System', 0, 1, '2026-01-05 10:00:00'), (2, 'Orders', 1, 0, '2026-02-01 09:30:00');

CREATE TABLE bts_application_reference (nID INTEGER, nApplicationID INTEGER, nReferencedApplicationID INTEGER);
INSERT INTO bts_application_reference VALUES (1, 2, 1);

CREATE TABLE bts_assembly (nID INTEGER, nvcName TEXT, nvcVersion TEXT, nvcCulture TEXT, nvcPublicKeyToken TEXT, nvcFullName TEXT, nvcModifiedBy TEXT, ntxtModuleXML TEXT, nSystemAssembly INTEGER, nApplicationID INTEGER, dtDateModified TEXT);
INSERT INTO bts_assembly VALUES
  (1, 'Microsoft.BizTalk.DefaultPipelines', '3.0.1.0', 'neutral', '31bf3856ad364e35', 'Microsoft.BizTalk.DefaultPipelines, Version=3.0.1.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35', 'CONTOSO\admin', NULL, 1, 1, '2026-01-05 10:00:00'),
  (2, 'Orders.Processes', '1.0.0.0', 'neutral', '0123456789abcdef', 'Orders.Processes, Version=1.0.0.0, Culture=neutral, PublicKeyToken=0123456789abcdef', 'CONTOSO\admin', '<Module/>', 0, 2, '2026-02-01 09:30:00');

-- Category 1 is a receive pipeline, 2 a send pipeline.
CREATE TABLE bts_pipeline (Id INTEGER, PipelineID TEXT COLLATE NOCASE, Name TEXT, FullyQualifiedName TEXT, Category INTEGER, nAssemblyID INTEGER);
INSERT INTO bts_pipeline VALUES
  (1, '8c6b051c-0ff5-4fc2-9ae5-5016cb726282', 'Microsoft.BizTalk.DefaultPipelines.XMLReceive', 'Microsoft.BizTalk.DefaultPipelines.XMLReceive, Microsoft.BizTalk.DefaultPipelines', 1, 1),
  (2, '8c6b051c-0ff5-4fc2-9ae5-5016cb726283', 'Microsoft.BizTalk.DefaultPipelines.XMLTransmit', 'Microsoft.BizTalk.DefaultPipelines.XMLTransmit, Microsoft.BizTalk.DefaultPipelines', 2, 1),
  (3, '8c6b051c-0ff5-4fc2-9ae5-5016cb726284', 'Microsoft.BizTalk.DefaultPipelines.PassThruTransmit', 'Microsoft.BizTalk.DefaultPipelines.PassThruTransmit, Microsoft.BizTalk.DefaultPipelines', 2, 1);

-- nOrchestrationStatus 1 is unenlisted, 2 stopped, 3 started.
CREATE TABLE bts_orchestration (nID INTEGER, uidGUID TEXT COLLATE NOCASE, nAssemblyID INTEGER, nvcFullName TEXT, nAdminHostID INTEGER, nOrchestrationStatus INTEGER, dtModified TEXT);
INSERT INTO bts_orchestration VALUES
  (1, 'a1b2c3d4-0001-4000-8000-000000000001', 2, 'Orders.Processes.ProcessOrder', 1, 3, '2026-02-01 09:30:00'),
  (2, 'a1b2c3d4-0001-4000-8000-000000000002', 2, 'Orders.Processes.ShipOrder', NULL, 1, '2026-02-01 09:30:00');

CREATE TABLE bts_orchestration_invocation (nID INTEGER, nOrchestrationID INTEGER, nInvokedOrchestrationID INTEGER);
INSERT INTO bts_orchestration_invocation VALUES (1, 1, 2);

CREATE TABLE bts_porttype (nID INTEGER, nAssemblyID INTEGER, nvcFullName TEXT);
INSERT INTO bts_porttype VALUES (1, 2, 'Orders.Processes.OrderPortType');

CREATE TABLE bts_porttype_operation (nID INTEGER, nPortTypeID INTEGER);
INSERT INTO bts_porttype_operation VALUES (1, 1);

CREATE TABLE bts_messagetype (nID INTEGER);
INSERT INTO bts_messagetype VALUES (1);

CREATE TABLE bts_operation_msgtype (nID INTEGER, nOperationID INTEGER, nMessageTypeID INTEGER);
INSERT INTO bts_operation_msgtype VALUES (1, 1, 1);

CREATE TABLE bts_messagetype_part (nID INTEGER, nMessageTypeID INTEGER, nvcSchemaURTNameSpace TEXT, nvcSchemaURTTypeName TEXT);
INSERT INTO bts_messagetype_part VALUES (1, 1, 'Orders.Schemas', 'Order');

CREATE TABLE bt_DocumentSpec (id INTEGER, docspec_name TEXT, msgtype TEXT);
INSERT INTO bt_DocumentSpec VALUES (1, 'Orders.Schemas.Order', 'http://orders.contoso.com#Order');

-- nPolarity 1 is a send port, 2 a receive port.
CREATE TABLE bts_orchestration_port (nID INTEGER, uidGUID TEXT COLLATE NOCASE, nOrchestrationID INTEGER, nvcName TEXT, nPortTypeID INTEGER, nPolarity INTEGER);
INSERT INTO bts_orchestration_port VALUES
  (1, 'b2c3d4e5-0002-4000-8000-000000000001', 1, 'ReceiveOrder', 1, 2),
  (2, 'b2c3d4e5-0002-4000-8000-000000000002', 1, 'SendOrder', 1, 1),
  (3, 'b2c3d4e5-0002-4000-8000-000000000003', 1, 'BroadcastOrder', 1, 1);

CREATE TABLE bts_receiveport (nID INTEGER, uidGUID TEXT COLLATE NOCASE, nvcName TEXT, bTwoWay INTEGER, nApplicationID INTEGER, nSendPipelineId INTEGER, DateModified TEXT);
INSERT INTO bts_receiveport VALUES
  (1, 'c3d4e5f6-0003-4000-8000-000000000001', 'OrdersIn', 0, 2, NULL, '2026-02-01 09:30:00'),
  (2, 'c3d4e5f6-0003-4000-8000-000000000002', 'OrdersRequestResponse', 1, 2, 2, '2026-02-01 09:30:00');

-- Disabled -1 is a disabled location, 0 an enabled one.
CREATE TABLE adm_ReceiveLocation (Id INTEGER, Name TEXT, ReceivePortId INTEGER, InboundTransportURL TEXT, InboundAddressableURL TEXT, ReceiveHandlerId INTEGER, ReceivePipelineId INTEGER, SendPipelineId INTEGER, IsPrimary INTEGER, Disabled INTEGER, DateModified TEXT);
INSERT INTO adm_ReceiveLocation VALUES
  (1, 'OrdersIn_FILE', 1, 'C:\In\*.xml', 'C:\In\*.xml', 1, 1, NULL, 1, 0, '2026-02-01 09:30:00'),
  (2, 'OrdersRequestResponse_FILE', 2, 'C:\Rr\*.xml', 'C:\Rr\*.xml', 1, 1, 2, 1, -1, '2026-02-01 09:30:00');

-- nPortStatus 1 is unenlisted, 2 stopped, 3 started.
CREATE TABLE bts_sendport (nID INTEGER, uidGUID TEXT COLLATE NOCASE, nvcName TEXT, bDynamic INTEGER, bTwoWay INTEGER, nApplicationID INTEGER, nSendPipelineID INTEGER, nReceivePipelineID INTEGER, nPortStatus INTEGER, nvcFilter TEXT, DateModified TEXT);
INSERT INTO bts_sendport VALUES
  (1, 'd4e5f6a7-0004-4000-8000-000000000001', 'OrdersOut', 0, 0, 2, 2, NULL, 3, '', '2026-02-01 09:30:00'),
  (2, 'd4e5f6a7-0004-4000-8000-000000000002', 'OrdersDynamic', 1, 0, 2, 3, NULL, 2, '', '2026-02-01 09:30:00'),
  (3, 'd4e5f6a7-0004-4000-8000-000000000003', 'OrdersSolicit', 0, 1, 2, 2, 1, 1, '', '2026-02-01 09:30:00');

CREATE TABLE bts_sendport_transport (nID INTEGER, nSendPortID INTEGER, nSendHandlerID INTEGER, nvcAddress TEXT, bIsPrimary INTEGER);
INSERT INTO bts_sendport_transport VALUES
  (1, 1, 1, 'C:\Out\%MessageID%.xml', 1),
  (2, 3, 2, 'http://orders.contoso.com/submit', 1);

CREATE TABLE bts_sendportgroup (nID INTEGER, uidGUID TEXT COLLATE NOCASE, nvcName TEXT, nApplicationID INTEGER, nPortStatus INTEGER, nvcFilter TEXT, DateModified TEXT);
INSERT INTO bts_sendportgroup VALUES (1, 'e5f6a7b8-0005-4000-8000-000000000001', 'OrdersBroadcast', 2, 3, '', '2026-02-01 09:30:00');

CREATE TABLE bts_spg_sendport (nID INTEGER, nSendPortGroupID INTEGER, nSendPortID INTEGER);
INSERT INTO bts_spg_sendport VALUES (1, 1, 1), (2, 1, 3);

CREATE TABLE bts_orchestration_port_binding (nID INTEGER, nOrcPortID INTEGER, nReceivePortID INTEGER, nSendPortID INTEGER, nSpgID INTEGER);
INSERT INTO bts_orchestration_port_binding VALUES
  (1, 1, 1, NULL, NULL),
  (2, 2, NULL, 1, NULL),
  (3, 3, NULL, NULL, 1);
