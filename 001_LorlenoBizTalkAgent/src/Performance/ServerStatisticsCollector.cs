/*
 * Reports the BizTalk Message Box spool size as one StatPoint for the given server node. Each
 * Collect refreshes the watched instances, aggregates them into exactly one counter, and reads it.
 * A failed read makes Collect return null.
 */
using System;
using System.Linq;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Performance
{
    public class ServerStatisticsCollector
    {
        public ServerStatisticsCollector(NodeRef serverRef)
        {
            _serverRef = serverRef;
            _watcher = new ResilientCounterCategoryWatcher(new[]
            {
                new PerformanceCounterPath("BizTalk:Message Box:General Counters", "Spool Size")
            });

            UpdateInstances();
        }

        public StatPoint[] Collect()
        {
            // This runs outside the try, so if AggregateCounters does not return exactly one
            // counter, the exception from Single reaches the caller.
            UpdateInstances();

            try
            {
                return new[]
                {
                    new StatPoint
                    {
                        NodeRef = _serverRef,
                        StatType = "lorleno.bts.spool-size",
                        Value = GetValue(_spoolSizeCounter)
                    },
                };
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private static float GetValue(IResilientPerformanceCounter counter)
        {
            float value;

            if (counter.NextValue(out value))
            {
                return value;
            }
            
            // Collect catches this exception and turns it into a null result.
            throw new InvalidOperationException();
        }

        private void UpdateInstances()
        {
            _spoolSizeCounter = AggregateResilientPerformanceCounter
                .AggregateCounters(_watcher.GetCounters())
                .Single();
        }

        private IResilientPerformanceCounter _spoolSizeCounter;

        private readonly ResilientCounterCategoryWatcher _watcher;

        private readonly NodeRef _serverRef;
    }
}
