/*
 * Lists the machine's performance counter categories with their counter and instance names, and
 * can clear the framework's cached counter tables. GetCategories walks every category through
 * GetCategory and GetCounters. InstancePerformanceDataCollector calls FlushCache before it
 * rediscovers instances.
 */
using System.Diagnostics;
using System.Reflection;
using Lorleno.Common;
using Lorleno.Common.Helpers;

namespace Lorleno.BizTalk.Agent.Performance
{
    public static class PerformanceMonitorHelper
    {
        public static PerfCategory[] GetCategories()
        {
            return PerformanceCounterCategory
                .GetCategories()
                .SelectArray(GetCategory);
        }

        public static void FlushCache()
        {
            var assembly = Assembly.GetAssembly(typeof(PerformanceCounterCategory));
            var type = assembly.GetType("System.Diagnostics.PerformanceCounterLib");
            // CloseAllTables is a non-public static method of PerformanceCounterLib, so it is
            // found by name with NonPublic and Static binding flags. It is then invoked with no
            // target and no arguments.
            var method = type.GetMethod("CloseAllTables", BindingFlags.NonPublic | BindingFlags.Static);

            method.Invoke(null, null);
        }

        private static PerfCategory GetCategory(PerformanceCounterCategory category)
        {
            try
            {
                var instances = category.GetInstanceNames();
                var counters = GetCounters(category, instances);

                return new PerfCategory
                {
                    Name = category.CategoryName,
                    Counters = counters,
                    Instances = counters.Length > 0 ? instances : new string[0]
                };
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown with the category name attached, so one bad category
                // ends the whole GetCategories call.
                throw new System.Exception("An error occurred while retrieving performance counter category '" + category.CategoryName + "'.", ex);
            }
        }

        private static string[] GetCounters(PerformanceCounterCategory category, string[] instances)
        {
            if (instances.Length == 0)
            {
                return category.GetCounters().SelectArray(c => c.CounterName);
            }

            // Use instances to determine category counters, because not all instances have same set of counters bound.
            foreach (var instanceName in instances)
            {
                try
                {
                    return category.GetCounters(instanceName).SelectArray(c => c.CounterName);
                }
                catch (System.InvalidOperationException)
                {
                    // Possible that this instance not contains any of counter, try next instance.
                    continue;
                }
            }

            return new string[0];
        }
    }
}
