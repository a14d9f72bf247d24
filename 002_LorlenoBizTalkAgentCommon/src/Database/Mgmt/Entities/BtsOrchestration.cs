/*
 * Plain data carrier for one orchestration row, with settable properties and no logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_orchestration.
    /// </summary>
    public class BtsOrchestration
    {
        public int nID { get; set; }
        public Guid uidGUID { get; set; }
        public int nAssemblyID { get; set; }
        public string nvcFullName { get; set; }
        /// <summary>
        /// Nullable, so an orchestration may have no admin host id.
        /// </summary>
        public int? nAdminHostID { get; set; }
        public int nOrchestrationStatus { get; set; }
        public DateTime dtModified { get; set; }
    }
}
