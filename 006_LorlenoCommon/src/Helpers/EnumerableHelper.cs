/*
 * Provides LINQ shortcuts that project straight into an array, drop null items, or read a
 * dictionary with a fallback value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorleno.Common.Helpers
{
	public static class EnumerableHelper
	{
		public static TResult[] SelectArray<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			// ToArray runs the selector at once for every item, so later changes to the source do
			// not show in the result.
			return source.Select(selector).ToArray();
		}

		public static IEnumerable<T> SkipNull<T>(this IEnumerable<T> source) where T : class
		{
			// The filter is lazy and runs only when the result is enumerated.
			return source.Where(item => item != null);
		}

		/// <summary>
		/// The value under the key, or defaultValue when the key is absent.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
		{
			return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
		}
	}
}
