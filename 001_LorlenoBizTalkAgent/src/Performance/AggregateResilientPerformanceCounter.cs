/*
 * Combines several performance counters that share one path into a single counter. Its value is a
 * sum, an average or a maximum, chosen by the path's Aggregation. AggregateCounters groups any
 * counters by path and wraps only groups of two or more, leaving single counters as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorleno.Common;
using Lorleno.Common.Enums;
using Lorleno.Common.Helpers;

namespace Lorleno.BizTalk.Agent.Performance
{
    public class AggregateResilientPerformanceCounter : IResilientPerformanceCounter
    {
        private readonly Aggregation _aggregation;

        private readonly IResilientPerformanceCounter[] _counters;

        private readonly PerformanceCounterPath _path;

        public AggregateResilientPerformanceCounter(IEnumerable<IResilientPerformanceCounter> counters)
        {
            if (counters == null)
                throw new ArgumentNullException("counters");

            _counters = counters.ToArray();

            if (_counters.Length == 0)
                throw new ArgumentException("There must be at least one counter.", "counters");

            // Equality here is PerformanceCounterPath's own, so counters count as one path only
            // when that type says they are equal.
            var paths = new HashSet<PerformanceCounterPath>(_counters.Select(p => p.Path));

            if (paths.Count != 1)
                throw new ArgumentException("All counters must have the same path.", "counters");

            _path = paths.Single();

            _aggregation = _path.Aggregation;
        }

        public PerformanceCounterPath Path { get { return _path; } }

        public static IResilientPerformanceCounter[] AggregateCounters(IEnumerable<IResilientPerformanceCounter> counters)
        {
            return counters.GroupBy(c => c.Path).SelectArray(Aggregate);
        }

        public void Close()
        {
            foreach (var counter in _counters)
            {
                counter.Close();
            }
        }

        public bool NextValue(out float value)
        {
            value = 0.0f;

            var values = new float[_counters.Length];

            for (var i = 0; i < _counters.Length; i++)
            {
                // If any counter has no value, the whole read fails and value stays 0.
                if (!_counters[i].NextValue(out values[i]))
                    return false;
            }

            switch (_aggregation)
            {
                // Example with readings 2, 3 and 5: None gives 10, Average gives about 3.33, and
                // Maximum gives 5.
                case Aggregation.None:
                    value = values.Sum();
                    break;

                case Aggregation.Average:
                    value = values.Average();
                    break;

                case Aggregation.Maximum:
                    value = values.Max();
                    break;

                default:
                    throw new InvalidOperationException("Invalid aggregation.");
            }

            return true;
        }

        private static IResilientPerformanceCounter Aggregate(IEnumerable<IResilientPerformanceCounter> counters)
        {
            var counterArray = counters.ToArray();
            // GroupBy never yields an empty group, so Single returns the lone counter of a
            // one-member group.
            if (counterArray.Length <= 1)
                return counterArray.Single();

            return new AggregateResilientPerformanceCounter(counterArray);
        }
    }
}
