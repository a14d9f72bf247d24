namespace Lorleno.Common
{
	/// <summary>
	/// A performance counter category with the names of its counters and instances.
	/// </summary>
	public class PerfCategory
	{
		public string Name { get; set; }

		public string[] Counters { get; set; }

		public string[] Instances { get; set; }
	}
}
