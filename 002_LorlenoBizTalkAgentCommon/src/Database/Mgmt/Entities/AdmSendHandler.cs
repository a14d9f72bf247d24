/*
 * Plain data carrier for one send handler row.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of adm_SendHandler.
    /// </summary>
    public class AdmSendHandler
    {
        public int Id { get; set; }
        public int AdapterId { get; set; }
        /// <summary>
        /// Nullable like the receive handler's HostId, but IsDefault here is a bool.
        /// </summary>
        public int? HostId { get; set; }
        public int GroupId { get; set; }
        public bool IsDefault { get; set; }
        public DateTime DateModified { get; set; }
    }
}
