using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Lorleno.BizTalk.Agent;
using Lorleno.BizTalk.Agent.BizTalk;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.Common.Logging;
using Mono.Data.Sqlite;
using Xunit;

namespace Lorleno.Tests.Agent
{
	/// <summary>
	/// Each line is prefixed with the kind of call that wrote it (error, notice, exception,
	/// success), so a test can tell an adapter write from a logger call. Add locks the list because
	/// writers on other threads may add while a test is running.
	/// </summary>
	class RecordingLog : ILogAdapter, ILogger
	{
		public readonly List<string> Lines = new List<string>();

		public void WriteError(string format, params object[] args) => Add("error " + string.Format(format, args));
		public void WriteNotice(string format, params object[] args) => Add("notice " + string.Format(format, args));
		public void Flush() { }
		public void LogException(string format, params object[] args) => Add("exception " + string.Format(format, args));
		public void LogSuccess(string format, params object[] args) => Add("success " + string.Format(format, args));

		private void Add(string line)
		{
			lock (Lines) Lines.Add(line);
		}
	}

	[Collection("stub data")]
	public class AgentTests
	{
		private readonly StubDataFixture _data;
		private readonly ServerFixture _server;

		public AgentTests(StubDataFixture data, ServerFixture server)
		{
			_data = data;
			_server = server;
		}

		/// <summary>
		/// Each call makes a new EnvironmentId. The server requests then carry an id of their own,
		/// which the first test uses to match only its own lookup lines.
		/// </summary>
		private AgentConfiguration Configuration(string group) => new AgentConfiguration("test.conf")
		{
			HostName = _server.Uri.ToString(),
			EnvironmentId = Guid.NewGuid(),
			BizTalkGroupName = group,
			BamIterationTime = 50,
			WatchBizTalkHostEnvironment = false
		};

		/// <summary>
		/// A new environment Guid per call means a monitor starts with nothing sent under its
		/// environment, so its first Collect is compared against an empty record.
		/// </summary>
		private BizTalkEnvironmentApi Api() =>
			new BizTalkApi(new Uri(_server.Uri, "api/"), "token").BizTalkForEnvironment(Guid.NewGuid());

		private T Sql<T>(string database, string sql, Func<SqliteCommand, T> run)
		{
			using (var connection = new SqliteConnection($"Data Source={_data.Folder}/{database}.db"))
			{
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandText = sql;
					return run(command);
				}
			}
		}

		private void Sql(string database, string sql) => Sql(database, sql, c => c.ExecuteNonQuery());

		/// <summary>
		/// Returns column 0 of each row read with GetString, so the query must select a single text
		/// column.
		/// </summary>
		private string[] Query(string database, string sql) => Sql(database, sql, c =>
		{
			var values = new List<string>();
			using (var reader = c.ExecuteReader())
			{
				while (reader.Read())
				{
					values.Add(reader.GetString(0));
				}
			}

			return values.ToArray();
		});

		/// <summary>
		/// Polls read every 50 ms until done holds or 30 seconds pass, then returns the last value
		/// even if done never held. The following Assert then reports what was actually seen, for
		/// example a count of 2 instead of 3, rather than a timeout.
		/// </summary>
		private static T WaitFor<T>(Func<T> read, Func<T, bool> done)
		{
			var watch = Stopwatch.StartNew();
			var value = read();
			while (!done(value) && watch.Elapsed < TimeSpan.FromSeconds(30))
			{
				Thread.Sleep(50);
				value = read();
			}

			return value;
		}

		[Fact]
		public void InstanceStartsForTheGroupAndRefusesAnUnknownOne()
		{
			var log = new RecordingLog();
			var configuration = Configuration("BizTalkGroup");
			IDisposable instance = new LorlenoAgentInstance(configuration, log);
			((LorlenoAgentInstance)instance).Start();
			try
			{
				// The host instance monitor's first pass looks up the group's three host instances.
				var lookup = $"GET /api/environments/{configuration.EnvironmentId}/nodes/lorleno.bts.host-instance";
				// The wait ends only on exactly 3. If the count passes 3 before it is read, done
				// never holds, and after 30 seconds the assertion sees the larger count.
				Assert.Equal(3, WaitFor(() => _server.Lines.Count(line => line.StartsWith(lookup)), n => n == 3));
			}
			finally
			{
				instance.Dispose();
			}

			// The constructor itself throws for a group with no data, so there is no instance to
			// start or dispose.
			var refused = Assert.Throws<Exception>(() => new LorlenoAgentInstance(Configuration("UnknownGroup"), log));
			Assert.Equal("Failed to initialize connections to BizTalk databases.", refused.Message);
		}

		[Fact]
		public void IsolatedHostWatcherSetsTheProfilerThenTheProfileLoadingOfTheHostsPool()
		{
			var config = System.IO.Path.Combine(_data.Folder, "applicationHost.config");
			var watcher = new IsolatedHostWatcher(50, new RecordingLog());
			watcher.Start();
			try
			{
				// This is SQL run on cimv2.db, so the backslash in the account name is an ordinary
				// character, not the escape it would be in WQL.
				string[] Variables() => Query("cimv2", @"SELECT Name FROM Win32_Environment WHERE UserName = 'NT AUTHORITY\NETWORK SERVICE'");
				Assert.Contains("COR_ENABLE_PROFILING", WaitFor(Variables, v => v.Contains("COR_ENABLE_PROFILING")));
				Assert.Contains("COR_PROFILER", Variables());
				// The text matches how ApplicationPoolProcessModel writes the flag, and it appears
				// only once CommitChanges has saved the file.
				Assert.Contains("loadUserProfile=\"true\"", WaitFor(() => System.IO.File.ReadAllText(config), c => c.Contains("loadUserProfile=\"true\"")));
			}
			finally
			{
				watcher.Stop();
			}
		}

		[Fact]
		public void ServiceLogsAFailingConfigurationAndThatNoInstanceStarted()
		{
			var eventLog = System.IO.Path.Combine(_data.Folder, "eventlog");
			// The local: type of Mono's EventLog writes entries as files under the given folder,
			// which Entries reads back.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
			using (new ConfigurationTests.ConfigFolder())
			{
				System.IO.Directory.CreateDirectory(AgentConfiguration.ConfigDirPath);
				new AgentConfiguration(System.IO.Path.Combine(AgentConfiguration.ConfigDirPath, "unknown.conf")) { HostName = _server.Uri.ToString(), BizTalkGroupName = "UnknownGroup" }.Save();

				new LorlenoAgent().Start();

				string Entries() => System.IO.Directory.Exists(eventLog)
					? string.Join("\n", System.IO.Directory.GetFiles(eventLog, "*.log", System.IO.SearchOption.AllDirectories).Select(System.IO.File.ReadAllText))
					: "";
				// Waits for the last message; the connection failure is expected to have been
				// written along with it.
				var entries = WaitFor(Entries, e => e.Contains("No instances were initialized successfully."));
				Assert.Contains("Failed to initialize connections to BizTalk databases.", entries);
				Assert.Contains("No instances were initialized successfully.", entries);
			}
		}

		[Fact]
		public void InstallerRegistersTheEventSource()
		{
			// Each top-level installer is followed by its children, one level deep, and Single
			// requires exactly one EventLogInstaller among them.
			var eventLogInstaller = new ProjectInstaller().Installers.Cast<System.Configuration.Install.Installer>()
				.SelectMany(i => i.Installers.Cast<System.Configuration.Install.Installer>().Prepend(i))
				.OfType<System.Diagnostics.EventLogInstaller>().Single();

			Assert.Equal("Application", eventLogInstaller.Log);
			Assert.Equal("LORLENO Agent", eventLogInstaller.Source);
		}

		[Fact]
		public void HostInstanceMonitorSendsOnlyChangedStatuses()
		{
			var monitor = new HostInstanceMonitor(Api(), 60000);

			var first = monitor.Collect();
			Assert.Equal(new[] { "lorleno.core.running", "lorleno.core.undefined", "lorleno.core.stopped" },
				first.OrderBy(n => n.Name).Select(n => n.Status));
			Assert.Equal("BizTalkServerApplication (" + Environment.MachineName + ")", first.OrderBy(n => n.Name).First().Name);
			monitor.Send(first);
			// After Send, nothing is reported until a status differs from what was sent.
			Assert.Empty(monitor.Collect());

			// State 4 for ProcessingHost is expected to come back as running. The finally block
			// restores 1 so later tests see the seeded row.
			Sql("MicrosoftBizTalkServer", "UPDATE MSBTS_HostInstance SET ServiceState = 4 WHERE HostName = 'ProcessingHost'");
			try
			{
				var changed = Assert.Single(monitor.Collect());
				Assert.Equal("lorleno.core.running", changed.Status);
				Assert.Equal("7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c52", changed.NodeRef.Parts["bts-guid"]);
			}
			finally
			{
				Sql("MicrosoftBizTalkServer", "UPDATE MSBTS_HostInstance SET ServiceState = 1 WHERE HostName = 'ProcessingHost'");
			}
		}

		[Fact]
		public void TopologyMonitorSendsEverythingThenOnlyWhatChanged()
		{
			var monitor = new TopologyMonitor(Api(), 1, _data.MgmtConnectionString, new RecordingLog());
			try
			{
				// Collect is polled until the first iteration has produced something. 31 is the
				// count of nodes expected from the seeded management database.
				var first = WaitFor(monitor.Collect, items => items.Length > 0).First();
				Assert.Equal(31, first.Nodes.Length);
				Assert.NotEmpty(first.Links);
				monitor.Send(new[] { first });

				// An iteration that began before the send may still report everything.
				var next = WaitFor(monitor.Collect, items => items.Any(i => i.Nodes.Length < 31)).First(i => i.Nodes.Length < 31);
				// Pipelines report the epoch as their time: their content is read every time.
				Assert.Equal(new[] { "lorleno.bts.receive-pipeline", "lorleno.bts.send-pipeline", "lorleno.bts.send-pipeline" },
					next.Nodes.Select(n => n.NodeRef.NodeType).OrderBy(t => t));
			}
			finally
			{
				monitor.Dispose();
			}
		}

		[Fact]
		public void MessageTrackerReadsEachRowOnceInBatchesAndRecovers()
		{
			var configuration = Configuration("BizTalkGroup");
			configuration.InterceptorSelectTopCount = 10;
			var log = new RecordingLog();
			var tracker = new MessageTracker(2, configuration, log);
			var batches = new List<BtsMessage[]>();
			tracker.MessageBatchReady += (s, messages) => { lock (batches) batches.Add(messages); };
			BtsMessage[] Received() { lock (batches) return batches.SelectMany(b => b).ToArray(); }

			tracker.Start();
			try
			{
				Assert.Equal(3, WaitFor(Received, m => m.Length >= 3).Length);
				// Three seeded rows arrive as a batch of 2 and then 1, matching the tracker's
				// first argument of 2.
				Assert.Equal(new[] { 2, 1 }, batches.Select(b => b.Length));
				Assert.Equal("OrdersIn", batches[0][0].PortName);

				// Renaming the table makes the tracker's reads fail until it is renamed back. The
				// test waits for the exception line before restoring it and adding a fourth row.
				Sql("BAMPrimaryImport", "ALTER TABLE LorlenoTrackedMessages RENAME TO Away");
				WaitFor(() => log.Lines.ToArray(), l => l.Any(line => line.StartsWith("exception")));
				Sql("BAMPrimaryImport", "ALTER TABLE Away RENAME TO LorlenoTrackedMessages");
				Sql("BAMPrimaryImport", "INSERT INTO LorlenoTrackedMessages (MessageId, Direction, HostName, Size) VALUES ('f1e2d3c4-0006-4000-8000-000000000004', 1, 'BizTalkServerApplication', 1)");

				var all = WaitFor(Received, m => m.Length >= 4);
				// Gives any repeated delivery time to arrive, so the next check proves each id 1
				// to 4 came exactly once.
				Thread.Sleep(200);
				Assert.Equal(new long[] { 1, 2, 3, 4 }, Received().Select(m => m.Id));
				Assert.Contains(log.Lines.ToArray(), line => line.StartsWith("success"));
			}
			finally
			{
				tracker.Stop();
			}
		}

		[Fact]
		public void LoggerWritesAnActivitysExceptionOnceUntilASuccess()
		{
			var log = new RecordingLog();
			var logger = new AgentLogger(log).GetActivityLogger(AgentActivity.BizTalk);

			logger.LogException("failed {0}", 1);
			logger.LogException("failed {0}", 2);
			logger.LogSuccess("recovered");
			logger.LogException("failed {0}", 3);

			// The second exception is not written because the activity is already failing. The
			// success is written through WriteNotice and resets the activity, so the third
			// exception is written again through WriteError.
			Assert.Equal(new[] { "error failed 1", "notice recovered", "error failed 3" }, log.Lines);
		}
	}
}
