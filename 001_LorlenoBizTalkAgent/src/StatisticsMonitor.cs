/*
 * Feeds host instance statistic points through MonitorBase, with its default queue and batch
 * sizes, and posts them to the environment's StatPoints API.
 */
using Lorleno.BizTalk.Agent.Common;
using Lorleno.BizTalk.Agent.Performance;
using Lorleno.Sdk;
using System.Linq;

namespace Lorleno.BizTalk.Agent
{
    class StatisticsMonitor : MonitorBase<StatPoint>
    {
        private readonly EnvironmentApi _api;
        private readonly HostInstanceStatisticsCollector _hostInstanceStatisticsCollector;

        public StatisticsMonitor(EnvironmentApi api, int iterationTime, AgentConfiguration config)
            : base(iterationTime)
        {
            _api = api;
            // The collector's read interval and IterationsBeforeFlush come from the configuration
            // and are independent of this monitor's collect period.
            _hostInstanceStatisticsCollector = new HostInstanceStatisticsCollector(config.HostInstanceStatisticsReadInterval) { IterationsBeforeFlush = config.PerfMonIterationsBeforeFlush };
        }

        public override StatPoint[] Collect()
        {
            return _hostInstanceStatisticsCollector.CollectPoints().ToArray();
        }

        public override void Send(StatPoint[] items)
        {
            _api.StatPoints.Send(items);
        }
    }
}
