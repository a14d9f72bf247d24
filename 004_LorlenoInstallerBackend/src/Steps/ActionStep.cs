/*
 * Wizard step that runs a batch of installer actions. InitScheduler must run first. It collects
 * each agent's actions through the selector into a new InstallerScheduler and uses Parent as the
 * message host, so Parent must implement IMessageHost. Action queues the run on the thread pool
 * and Rollback starts a dedicated thread, so both return at once. GetCompleteStep then gathers the
 * actions that kept a FailureReason into a CompleteStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lorleno.Installer.Backend;

namespace Lorleno.Installer.Backend.Steps
{
	public abstract class ActionStep : Step, IActionStep
	{
		private readonly Func<IAgent, IEnumerable<IInstallerAction>> _selector;
		private InstallerScheduler _scheduler;

		protected ActionStep(IAgent[] agents, Func<IAgent, IEnumerable<IInstallerAction>> selector)
		{
			Agents = agents;
			_selector = selector;
		}

		public IAgent[] Agents { get; private set; }

		public override bool IsActionStep
		{
			get { return true; }
		}

		public override string Name
		{
			get { return string.Empty; }
		}

		public abstract string ActionName { get; }

		public InstallerScheduler Scheduler
		{
			get { return _scheduler; }
		}

		public int TotalCount
		{
			get { return _scheduler.Actions.Length; }
		}

		public void Action()
		{
			ThreadPool.QueueUserWorkItem(_ => _scheduler.Action());
		}

		public virtual IStep GetCompleteStep()
		{
			var errors = _scheduler.Actions.Where(x => x.FailureReason != null).ToArray();
			var isSuccessful = !errors.Any();
			var text = GetCompleteMessage(isSuccessful);

			return new CompleteStep(text, errors);
		}

		protected abstract string GetCompleteMessage(bool isSuccessful);

		protected string GetProductName()
		{
			// With a single agent the result is that agent's name plus " Agent". An empty Agents
			// array makes Agents[0] throw.
			if (Agents.Length > 1)
			{
				return "LORLENO Multi Agent";
			}
			var agentInfo = Agents[0].AgentInfo;
			return agentInfo.Name + " Agent";
		}

		public void InitScheduler()
		{
			_scheduler = new InstallerScheduler((IMessageHost)Parent, Agents.SelectMany(_selector));
		}

		public void Rollback()
		{
			new Thread(() => _scheduler.Rollback()).Start();
		}
	}
}
