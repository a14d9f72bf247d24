namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_operation_msgtype.
    /// </summary>
    public class BtsOperationMessageType
    {
        public int nOperationID { get; set; }
        public int nMessageTypeID { get; set; }
    }
}
