namespace Lorleno.Common.Enums
{
	/// <summary>
	/// How the readings of counters that share one path combine: None adds them up.
	/// </summary>
	public enum Aggregation
	{
		None,
		Average,
		Maximum
	}
}
