using System;

namespace Lorleno.Common.Models
{
	/// <summary>
	/// One reading of a statistic for a node of a system.
	/// </summary>
	public class StatPoint
	{
		public long NodeId { get; set; }

		public long SystemId { get; set; }

		public string StatType { get; set; }

		public DateTime Time { get; set; }

		public float Value { get; set; }
	}
}
