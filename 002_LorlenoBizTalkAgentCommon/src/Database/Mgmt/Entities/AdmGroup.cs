/*
 * Holds one row of the adm_Group table as read through MgmtContext.AdmGroup; the topology
 * extractors here read only UUID, from Context.GetGroup(), when building the group node id for
 * their links.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    public class AdmGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime DateModified { get; set; }
        public string BizTalkAdminGroup { get; set; }
        public string TrackingDBServerName { get; set; }
        public string TrackingDBName { get; set; }
        public string SubscriptionDBServerName { get; set; }
        public string SubscriptionDBName { get; set; }
        public string TrackAnalysisServerName { get; set; }
        public string TrackAnalysisDBName { get; set; }
        public string BamDBServerName { get; set; }
        public string BamDBName { get; set; }
        public string RuleEngineDBServerName { get; set; }
        public string RuleEngineDBName { get; set; }
        public string SSOServerName { get; set; }
        public int GlobalTrackingOption { get; set; }
        public string SignCertName { get; set; }
        public string SignCertThumbprint { get; set; }
        public int ConfigurationCacheRefreshInterval { get; set; }
        /// <summary>
        /// Binary column read as raw bytes; nothing here interprets them.
        /// </summary>
        public byte[] TrackingConfiguration { get; set; }
        public int LMSFragmentSize { get; set; }
        public int LMSThreshold { get; set; }
        /// <summary>
        /// Nullable int, so a group row may have no default host.
        /// </summary>
        public int? DefaultHostId { get; set; }
        public string BizTalkOperatorGroup { get; set; }
        public Guid GroupPropertyIdentifier { get; set; }
        public string BizTalkB2BOperatorGroup { get; set; }
        /// <summary>
        /// Nullable, and passed as it is to CreateNodeId together with a group id, so a row without
        /// a UUID still reaches that call.
        /// </summary>
        public Guid? UUID { get; set; }
    }
}
