namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_porttype_operation.
    /// </summary>
    public class BtsPortTypeOperation
    {
        public int nID { get; set; }
        public int nPortTypeID { get; set; }
    }
}
