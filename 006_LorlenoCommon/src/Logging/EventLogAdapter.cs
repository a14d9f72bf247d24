using System.Diagnostics;

namespace Lorleno.Common.Logging
{
	/// <summary>
	/// Writes errors and notices to an event log; the log is locked while one entry is written.
	/// </summary>
	public class EventLogAdapter : ILogAdapter
	{
		private readonly EventLog _eventLog;

		public EventLogAdapter(EventLog eventLog)
		{
			_eventLog = eventLog;
		}

		public void WriteError(string format, params object[] args)
		{
			Write(EventLogEntryType.Error, format, args);
		}

		public void WriteNotice(string format, params object[] args)
		{
			Write(EventLogEntryType.Information, format, args);
		}

		private void Write(EventLogEntryType type, string format, object[] args)
		{
			lock (_eventLog)
			{
				_eventLog.WriteEntry(string.Format(format, args), type);
			}
		}
	}
}
