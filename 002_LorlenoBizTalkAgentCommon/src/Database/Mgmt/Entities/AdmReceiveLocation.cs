/*
 * Plain data carrier for one receive location row, with settable properties and no logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of adm_ReceiveLocation.
    /// </summary>
    public class AdmReceiveLocation
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ReceivePortId { get; set; }
        public string InboundTransportURL { get; set; }
        public string InboundAddressableURL { get; set; }
        /// <summary>
        /// These three ids are nullable, so readers must handle null before they join on them.
        /// </summary>
        public int? ReceiveHandlerId { get; set; }
        public int? ReceivePipelineId { get; set; }
        public int? SendPipelineId { get; set; }
        /// <summary>
        /// IsPrimary and Disabled are ints rather than bools, so tests must compare them against a
        /// number.
        /// </summary>
        public int IsPrimary { get; set; }
        public int Disabled { get; set; }
        public DateTime DateModified { get; set; }
    }
}
