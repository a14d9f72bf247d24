/*
 * Plain data carrier for one receive handler row.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of adm_ReceiveHandler.
    /// </summary>
    public class AdmReceiveHandler
    {
        public int Id { get; set; }
        public int AdapterId { get; set; }
        /// <summary>
        /// Nullable, so a handler may have no host id and readers must check for null.
        /// </summary>
        public int? HostId { get; set; }
        public int GroupId { get; set; }
        public DateTime DateModified { get; set; }
    }
}
