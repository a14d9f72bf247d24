namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt.Entities
{
    /// <summary>
    /// A row of bts_orchestration_invocation.
    /// </summary>
    public class BtsOrchestrationInvocation
    {
        public int nOrchestrationID { get; set; }
        public int nInvokedOrchestrationID { get; set; }
    }
}
