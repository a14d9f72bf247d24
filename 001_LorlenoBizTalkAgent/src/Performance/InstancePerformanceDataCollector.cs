/*
 * Base collector that groups counters by instance name and builds one container of type T per
 * instance on each Collect call. Subclasses supply the container, the way each value is stored,
 * and an optional final step. Counter instances are rediscovered on the first call, after every
 * IterationsBeforeFlush calls, and after any failed read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorleno.BizTalk.Agent.Performance
{
    public abstract class InstancePerformanceDataCollector<T> where T : class
    {
        protected abstract T GetContainer(string instanceName);

        protected abstract void SetValue(T data, PerformanceCounterPath path, float value);

        public int IterationsBeforeFlush
        {
            get { return _iterationsBeforeFlush; }
            set { _iterationsBeforeFlush = value; _iterationsLeftToFlush = value; }
        }

        protected InstancePerformanceDataCollector(IEnumerable<PerformanceCounterPath> counterPaths)
        {
            _watchers = counterPaths
                .GroupBy(p => p.CategoryName)
                .Select(g => new ResilientCounterCategoryWatcher(g))
                .ToArray();

            UpdateInstances();
        }

        public IEnumerable<T> Collect()
        {
            if (NeedUpdate())
            {
                PerformanceMonitorHelper.FlushCache();
                UpdateInstances();
            }

            // The result is lazy: counters are read, and failures reset the flush countdown, only
            // when the caller enumerates it.
            return _countersByInstance
                .Select(kvp => Collect(kvp.Key, kvp.Value))
                .Where(s => s != null);
        }

        protected virtual T Postprocess(T data)
        {
            return data;
        }

        private T Collect(string name, IEnumerable<IResilientPerformanceCounter> counters)
        {
            var container = GetContainer(name);

            float value;

            foreach (var counter in counters)
            {
                if (!counter.NextValue(out value))
                {
                    // One failed read drops the whole instance, including values already set on
                    // the container, and forces a refresh on the next Collect.
                    _iterationsLeftToFlush = 0;
                    return null;
                }

                SetValue(container, counter.Path, value);
            }

            return Postprocess(container);
        }

        private bool NeedUpdate()
        {
            // Starting from zero with the default of 10, refreshes happen on calls 1, 11, 21 and
            // so on. A value of 0 or less refreshes on every call.
            --_iterationsLeftToFlush;

            if (_iterationsLeftToFlush > 0)
            {
                return false;
            }

            _iterationsLeftToFlush = IterationsBeforeFlush;

            return true;
        }

        private void UpdateInstances()
        {
            // Names are lower-cased after the path's instance name selector runs, so counters of
            // the same logical instance from different categories share one group.
            _countersByInstance = _watchers
                .SelectMany(w => w.GetCounters())
                .GroupBy(c => c.Path.GetInstanceName(c.InstanceName).ToLowerInvariant())
                .ToDictionary(g => g.Key, AggregateResilientPerformanceCounter.AggregateCounters);
        }

        private Dictionary<string, IResilientPerformanceCounter[]> _countersByInstance = new Dictionary<string, IResilientPerformanceCounter[]>();
        private readonly ResilientCounterCategoryWatcher[] _watchers;

        private int _iterationsBeforeFlush = 10, _iterationsLeftToFlush;
    }
}
