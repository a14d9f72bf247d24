/*
 * Reads counters into an array and reports through success whether every read worked.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorleno.BizTalk.Agent.Performance
{
    public static class ResilientCounterExtensions
    {
        public static float[] GetCounterValues(this IEnumerable<ResilientPerformanceCounter> counters, ref bool success)
        {
            var s = success;
            var values = counters.Select(counter =>
                {
                    var value = 0f;

                    // After the first failure, the && skips NextValue, so later counters keep 0.
                    // For example, [ok 5, fail, ok 7] gives [5, NaN, 0] with success false.
                    s = s && counter.NextValue(out value);

                    return value;
                })
                .ToArray();

            success = s;

            return values;
        }
    }
}
