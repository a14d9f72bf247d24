/*
 * Holds one row of the adm_Adapter table, which MgmtContext binds it to and DbTable reads with
 * SELECT *; SendAdapterExtractor copies its Name, Capabilities and type names into node
 * properties.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    public class AdmAdapter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Capabilities { get; set; }
        public string Comment { get; set; }
        public DateTime DateModified { get; set; }
        public Guid MgmtCLSID { get; set; }
        /// <summary>
        /// Nullable, unlike MgmtCLSID, so a row may carry no inbound engine id.
        /// </summary>
        public Guid? InboundEngineCLSID { get; set; }
        public string InboundAssemblyPath { get; set; }
        public string InboundTypeName { get; set; }
        public Guid? OutboundEngineCLSID { get; set; }
        public string OutboundAssemblyPath { get; set; }
        public string OutboundTypeName { get; set; }
        public string PropertyNameSpace { get; set; }
        public string DefaultRHCfg { get; set; }
        public string DefaultTHCfg { get; set; }
    }
}
