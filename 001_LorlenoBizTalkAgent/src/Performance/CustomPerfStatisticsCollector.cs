/*
 * Reads a configurable list of performance counters and turns each successful reading into a
 * StatPoint tagged with the node and stat type from its PerfSetting. Initialize swaps in a new
 * counter set, and Collect samples whatever set is current. Before the first Initialize the set is
 * empty, so Collect returns an empty array.
 */
using System;
using System.Linq;
using Lorleno.Common;
using Lorleno.Common.Helpers;
using Lorleno.Common.Models;

namespace Lorleno.BizTalk.Agent.Performance
{
    public class CustomPerfStatisticsCollector
    {
        public StatPoint[] Collect()
        {
            return _counters
                .Select(GetValue)
                .SkipNull()
                .ToArray();
        }

        /// <summary>
        /// Closes and replaces all counters with new ones, so counters for rates start over from
        /// their first sample.
        /// </summary>
        public void Initialize(PerfSetting[] settings)
        {
            foreach (var counter in _counters)
            {
                counter.Item2.Close();
            }

            _counters = settings.SelectArray(s => new Tuple<PerfSetting, ResilientPerformanceCounter>(s, new ResilientPerformanceCounter(s.Category, s.Counter, s.Instance)));
        }

        private static StatPoint GetValue(Tuple<PerfSetting, ResilientPerformanceCounter> counter)
        {
            var value = 0f;

            // A counter that cannot be read yields null here instead of a point, and Collect then
            // passes the sequence through SkipNull.
            if (!counter.Item2.NextValue(out value))
            {
                return null;
            }

            return new StatPoint
            {
                NodeId = counter.Item1.NodeId,
                SystemId = 0,
                StatType = counter.Item1.StatType,
                Time = DateTime.UtcNow,
                Value = value
            };
        }

        private Tuple<PerfSetting, ResilientPerformanceCounter>[] _counters = new Tuple<PerfSetting, ResilientPerformanceCounter>[0];
    }
}
