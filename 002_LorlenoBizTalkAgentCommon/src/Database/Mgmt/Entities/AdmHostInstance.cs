/*
 * Plain data carrier for one host instance row, with settable properties and no logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of adm_HostInstance.
    /// </summary>
    public class AdmHostInstance
    {
        public int Id { get; set; }
        /// <summary>
        /// An int key into a server-to-host mapping row, not a host id.
        /// </summary>
        public int Svr2HostMappingId { get; set; }
        public string Name { get; set; }
        public string LoginName { get; set; }
        public string InstallationContext { get; set; }
        public Guid UniqueId { get; set; }
        public DateTime DateModified { get; set; }
    }
}
