namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_messagetype.
    /// </summary>
    public class BtsMessageType
    {
        public int nID { get; set; }
    }
}
