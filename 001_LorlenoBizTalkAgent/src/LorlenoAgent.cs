/*
 * Windows service that runs one LorlenoAgentInstance per loaded configuration. OnStart returns at
 * once and builds the instances on a thread-pool thread. A configuration that fails to build or
 * start is logged and skipped, and the service stops itself if none succeeds. OnStop disposes the
 * started instances under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Common.Logging;

namespace Lorleno.BizTalk.Agent
{
    public partial class LorlenoAgent : ServiceBase
    {
	    private readonly List<LorlenoAgentInstance> _agents = new List<LorlenoAgentInstance>();

	    public const string EventSource = "LORLENO Agent";
        public const string Log = "Application";

		private readonly EventLog _eventLog;

	    private readonly ILogAdapter _log;

	    public LorlenoAgent()
		{
			InitializeComponent();

			_eventLog = new EventLog(Log) { Source = EventSource };
		    _log = new EventLogAdapter(_eventLog);
	    }

	    /// <summary>
	    /// Used in console mode, where no service controller calls OnStart.
	    /// </summary>
	    internal void Start()
		{
			OnStart(new string[0]);
		}

		protected override void OnStart(string[] args)
		{
		    // Clearing lets a restarted service begin with no instances left from a previous run.
		    _agents.Clear();

			ThreadPool.QueueUserWorkItem(state =>
			{
				var agentConfigurations = AgentConfiguration.Load(_eventLog);
				foreach (var agentConfiguration in agentConfigurations)
				{
					try
					{
						var agent = new LorlenoAgentInstance(agentConfiguration, _log);
						agent.Start();
						// Instances are added only after Start succeeds, so OnStop disposes only
						// started ones. OnStop can run meanwhile, so the list is locked.
						lock (_agents)
						{
							_agents.Add(agent);
						}
					}
					catch (Exception ex)
					{
					    _log.WriteError(
							string.Format(
								"An error occured during agent initialization:{0}{1}",
								Environment.NewLine,
								ex));
					}
				}

				if (_agents.Count == 0)
				{
					_log.WriteError("No instances were initialized successfully.");
					Stop();
				}
			});
		}

		protected override void OnStop()
		{
			lock (_agents)
			{
				foreach (IDisposable agent in _agents)
				{
					// Each Dispose is wrapped so that one failing instance does not keep the rest
					// from stopping.
					try
					{
						agent.Dispose();
					}
					catch (Exception ex)
					{
					    _log.WriteError(
							string.Format(
								"An error occured while trying to stop an agent instance:{0}{1}",
								Environment.NewLine,
								ex));
					}
				}
			}
		}
	}
}
