/*
 * Plain data carrier for one receive port row, with settable properties and no logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_receiveport.
    /// </summary>
    public class BtsReceivePort
    {
        public int nID { get; set; }
        public Guid uidGUID { get; set; }
        public string nvcName { get; set; }
        public bool bTwoWay { get; set; }
        public int nApplicationID { get; set; }
        /// <summary>
        /// Nullable here, unlike nSendPipelineID on send ports, so readers must handle null.
        /// </summary>
        public int? nSendPipelineId { get; set; }
        public DateTime DateModified { get; set; }
    }
}
