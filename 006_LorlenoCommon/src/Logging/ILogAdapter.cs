namespace Lorleno.Common.Logging
{
	/// <summary>
	/// Writes log entries; format is a composite format string for args.
	/// </summary>
	public interface ILogAdapter
	{
		void WriteError(string format, params object[] args);

		void WriteNotice(string format, params object[] args);
	}
}
