/*
 * Plain data carrier for one application row, with properties named as the columns are and no
 * logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_application.
    /// </summary>
    public class BtsApplication
    {
        public int nID { get; set; }
        public string nvcName { get; set; }
        public bool isDefault { get; set; }
        public bool isSystem { get; set; }
        public DateTime DateModified { get; set; }
    }
}
