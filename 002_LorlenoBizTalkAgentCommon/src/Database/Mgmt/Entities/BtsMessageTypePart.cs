/*
 * Plain data carrier for one message type part row. It has no id property of its own, only
 * nMessageTypeID.
 */
namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_messagetype_part.
    /// </summary>
    public class BtsMessageTypePart
    {
        public int nMessageTypeID { get; set; }
        public string nvcSchemaURTNameSpace { get; set; }
        public string nvcSchemaURTTypeName { get; set; }
    }
}
