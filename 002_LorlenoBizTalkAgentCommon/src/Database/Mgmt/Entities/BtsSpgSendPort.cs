namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_spg_sendport.
    /// </summary>
    public class BtsSpgSendPort
    {
        public int nID { get; set; }
        public int nSendPortGroupID { get; set; }
        public int nSendPortID { get; set; }
    }
}
