/*
 * Lists the agent's activity categories; Unspecified comes first, so it is the zero default value.
 */
namespace Lorleno.BizTalk.Agent
{
    public enum AgentActivity
    {
        Unspecified, General, Network, Security, BizTalk, PerfMon, Wmi
    }
}
