/*
 * Plain data carrier for one orchestration port row.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_orchestration_port.
    /// </summary>
    public class BtsOrchestrationPort
    {
        public int nID { get; set; }
        public Guid uidGUID { get; set; }
        public int nOrchestrationID { get; set; }
        public string nvcName { get; set; }
        public int nPortTypeID { get; set; }
        /// <summary>
        /// Kept as a raw int, and no meaning is given to its values here.
        /// </summary>
        public int nPolarity { get; set; }
    }
}
