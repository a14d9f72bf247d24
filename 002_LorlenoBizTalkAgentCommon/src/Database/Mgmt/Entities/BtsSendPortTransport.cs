/*
 * Plain data carrier for one send port transport row.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_sendport_transport.
    /// </summary>
    public class BtsSendPortTransport
    {
        public int nID { get; set; }
        public int nSendPortID { get; set; }
        /// <summary>
        /// Nullable, so a transport may have no send handler id.
        /// </summary>
        public int? nSendHandlerID { get; set; }
        public string nvcAddress { get; set; }
        public bool bIsPrimary { get; set; }
    }
}
