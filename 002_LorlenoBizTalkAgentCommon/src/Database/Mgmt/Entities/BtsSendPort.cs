/*
 * Plain data carrier for one send port row, with settable properties and no logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_sendport.
    /// </summary>
    public class BtsSendPort
    {
        public int nID { get; set; }
        public Guid uidGUID { get; set; }
        public string nvcName { get; set; }
        public bool bDynamic { get; set; }
        public bool bTwoWay { get; set; }
        public int nApplicationID { get; set; }
        public int nSendPipelineID { get; set; }
        /// <summary>
        /// Only the receive pipeline id is nullable, and the send pipeline id always has a value.
        /// </summary>
        public int? nReceivePipelineID { get; set; }
        public int nPortStatus { get; set; }
        /// <summary>
        /// Kept as one raw string, and it is not parsed here.
        /// </summary>
        public string nvcFilter { get; set; }
        public DateTime DateModified { get; set; }
    }
}
