/*
 * Identifies a performance counter by category and counter name, with an optional aggregation and
 * an optional function that maps a system instance name to the name used for grouping. Equality
 * and hashing cover category, counter name and aggregation only, so two paths that differ just in
 * the selector count as the same dictionary key.
 */
using System;
using Lorleno.Common.Enums;

namespace Lorleno.BizTalk.Agent.Performance
{
    public class PerformanceCounterPath : IEquatable<PerformanceCounterPath>
    {
        public PerformanceCounterPath(string categoryName, string counterName)
        {
            _categoryName = categoryName;
            _counterName = counterName;
        }

        public PerformanceCounterPath(string categoryName, string counterName, Func<string, string> instanceNameSelector, Aggregation aggregation = default(Aggregation))
            : this(categoryName, counterName)
        {
            _aggregation = aggregation;
            _instanceNameSelector = instanceNameSelector;
        }

        public Aggregation Aggregation => _aggregation;

        public string CategoryName => _categoryName;

        public string CounterName => _counterName;

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Both operands are typed as object here, so this is a reference comparison.
            if (obj == this)
            {
                return true;
            }

            var counter = obj as PerformanceCounterPath;

            return counter != null && Equals(counter);
        }

        public bool Equals(PerformanceCounterPath other)
        {
            return other != null
                && _aggregation == other._aggregation
                && _categoryName == other._categoryName
                && _counterName == other._counterName;
        }

        public override int GetHashCode()
        {
            // XOR of the three hashes, matching the fields that Equals compares.
            return _aggregation.GetHashCode()
                   ^ _categoryName.GetHashCode()
                   ^ _counterName.GetHashCode();
        }

        /// <summary>
        /// Without a selector, the system name is returned unchanged.
        /// InstancePerformanceDataCollector groups counters by this result.
        /// </summary>
        public string GetInstanceName(string systemName)
        {
            return _instanceNameSelector == null ? systemName : _instanceNameSelector(systemName);
        }

        private readonly Aggregation _aggregation;

        private readonly string _categoryName;

        private readonly string _counterName;

        private readonly Func<string, string> _instanceNameSelector;
    }
}
