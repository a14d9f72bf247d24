namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of adm_Server2HostMapping.
    /// </summary>
    public class AdmServer2HostMapping
    {
        public int Id { get; set; }
        public int ServerId { get; set; }
        public int HostId { get; set; }
    }
}
