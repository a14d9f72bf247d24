/*
 * Plain data carrier for one binding row of an orchestration port.
 */
namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_orchestration_port_binding.
    /// </summary>
    public class BtsOrchestrationPortBinding
    {
        public int nOrcPortID { get; set; }
        /// <summary>
        /// All three targets are nullable, so a row may fill any of them.
        /// </summary>
        public int? nReceivePortID { get; set; }
        public int? nSendPortID { get; set; }
        public int? nSpgID { get; set; }
    }
}
