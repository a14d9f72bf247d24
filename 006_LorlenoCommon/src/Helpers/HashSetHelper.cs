using System.Collections.Generic;
using System.Linq;

namespace Lorleno.Common.Helpers
{
	public static class HashSetHelper
	{
		/// <summary>
		/// Removes the items the two sets share from both, so each keeps only what the other lacks.
		/// </summary>
		public static void SplitSets<T>(HashSet<T> first, HashSet<T> second)
		{
			var common = first.Where(second.Contains).ToArray();
			first.ExceptWith(common);
			second.ExceptWith(common);
		}
	}
}
