namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bt_DocumentSpec.
    /// </summary>
    public class BtDocumentSpec
    {
        public string docspec_name { get; set; }
        public string msgtype { get; set; }
    }
}
