/*
 * Keeps one counter per path for every live instance of a single category, reusing counters across
 * calls. Each GetCounters call lists the current instances, closes and forgets counters for
 * instances that disappeared, and adds counters for new ones. It returns all of them flattened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Lorleno.BizTalk.Agent.Performance
{
    public class ResilientCounterCategoryWatcher
    {
        private readonly PerformanceCounterPath[] _paths;

        private readonly PerformanceCounterCategory _category;

        private readonly Dictionary<string, ResilientPerformanceCounter[]> _countersByInstance = new Dictionary<string, ResilientPerformanceCounter[]>();

        public ResilientCounterCategoryWatcher(IEnumerable<PerformanceCounterPath> paths)
        {
            _paths = paths.ToArray();

            var names = _paths.Select(p => p.CategoryName).Distinct().ToArray();

            // Zero paths also fail here, since they yield no category name.
            if (names.Length != 1)
            {
                throw new ArgumentException("All the paths must have single category.", "paths");
            }

            _category = new PerformanceCounterCategory(names[0]);
        }

        public PerformanceCounterCategory Category => _category;

        public PerformanceCounterPath[] Paths => _paths.ToArray();

        public ResilientPerformanceCounter[] GetCounters()
        {
            try
            {
                var instances = new HashSet<string>(_category.GetInstanceNames());

                // ToArray copies the keys first, because entries are removed from the dictionary
                // inside the loop.
                foreach (var ins in _countersByInstance.Keys.Where(ins => !instances.Contains(ins)).ToArray())
                {
                    var counters = _countersByInstance[ins];

                    for (var i = 0; i < counters.Length; ++i)
                    {
                        counters[i].Close();
                    }

                    _countersByInstance.Remove(ins);
                }

                foreach (var ins in instances)
                {
                    // Existing counters are kept rather than recreated, so rate counters keep
                    // their previous sample.
                    if (!_countersByInstance.ContainsKey(ins))
                    {
                        _countersByInstance.Add(ins, GetInstanceCounters(ins));
                    }
                }

                return _countersByInstance.SelectMany(kvp => kvp.Value).ToArray();
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException anywhere above returns no counters. Removals or
                // additions made before it stay in the dictionary.
                return new ResilientPerformanceCounter[0];
            }
        }

        private ResilientPerformanceCounter[] GetInstanceCounters(string instance)
        {
            return _paths.Select(path => new ResilientPerformanceCounter(path, instance)).ToArray();
        }
    }
}
