/*
 * Plain data carrier for one host row, with settable properties and no logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of adm_Host.
    /// </summary>
    public class AdmHost
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public string Name { get; set; }
        public string NTGroupName { get; set; }
        public string LastUsedLogon { get; set; }
        public DateTime DateModified { get; set; }
    }
}
