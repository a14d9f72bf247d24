/*
 * Plain data carrier for one application reference row.
 */
namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_application_reference.
    /// </summary>
    public class BtsApplicationReference
    {
        public int nID { get; set; }
        /// <summary>
        /// Both application ids are nullable, so either side may be missing.
        /// </summary>
        public int? nApplicationID { get; set; }
        public int? nReferencedApplicationID { get; set; }
    }
}
