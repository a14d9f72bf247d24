/*
 * Plain data carrier for one pipeline row.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_pipeline.
    /// </summary>
    public class BtsPipeline
    {
        public int Id { get; set; }
        /// <summary>
        /// A Guid alongside the int Id, so a pipeline can be matched by either one.
        /// </summary>
        public Guid PipelineID { get; set; }
        public string Name { get; set; }
        public string FullyQualifiedName { get; set; }
        public int Category { get; set; }
        public int nAssemblyID { get; set; }
    }
}
