namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_porttype.
    /// </summary>
    public class BtsPortType
    {
        public int nID { get; set; }
        public int nAssemblyID { get; set; }
        public string nvcFullName { get; set; }
    }
}
