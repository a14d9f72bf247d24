/*
 * Plain data carrier for one assembly row, with properties named as the columns are and no logic.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_assembly.
    /// </summary>
    public class BtsAssembly
    {
        public int nID { get; set; }
        public string nvcName { get; set; }
        public string nvcVersion { get; set; }
        public string nvcCulture { get; set; }
        public string nvcPublicKeyToken { get; set; }
        public string nvcFullName { get; set; }
        public string nvcModifiedBy { get; set; }
        /// <summary>
        /// Read in as a single string, and any XML in it is left unparsed here.
        /// </summary>
        public string ntxtModuleXML { get; set; }
        /// <summary>
        /// An int rather than a bool, unlike the flags on other rows.
        /// </summary>
        public int nSystemAssembly { get; set; }
        public int nApplicationID { get; set; }
        public DateTime dtDateModified { get; set; }
    }
}
