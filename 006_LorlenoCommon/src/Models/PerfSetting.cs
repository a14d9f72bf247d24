namespace Lorleno.Common.Models
{
	/// <summary>
	/// A performance counter to read and the node and statistic type its readings belong to.
	/// </summary>
	public class PerfSetting
	{
		public long NodeId { get; set; }

		public string StatType { get; set; }

		public string Category { get; set; }

		public string Counter { get; set; }

		public string Instance { get; set; }
	}
}
