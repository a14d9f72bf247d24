/*
 * Test doubles for the installer. Two kinds of action log or count what they do and can fail or
 * raise a question. A message host counts questions and returns a set answer, and a step view
 * builds on it. A test agent returns one fixed action list for both install and uninstall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Enums;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Tests.Installer
{
	/// <summary>
	/// An action that records what it does into a shared log; it can throw or ask a question.
	/// </summary>
	class RecordingAction : InstallerAction
	{
		/// <summary>
		/// Shared between actions, so a test can read the order of do and undo calls across all of
		/// them.
		/// </summary>
		private readonly List<string> _log;
		private readonly string _name;

		public RecordingAction(List<string> log, string name)
		{
			_log = log;
			_name = name;
		}

		public bool Fail { get; set; }

		public bool Ask { get; set; }

		public override string Name => _name;

		protected override void ActionI()
		{
			_log.Add("do " + _name);
			if (Ask)
			{
				// The question is raised before the failure check, so one action can both ask and
				// then throw. The callback passes the answer through unchanged.
				OnShowMessage("Go on?", _name, answer => answer);
			}

			if (Fail)
			{
				throw new InvalidOperationException(_name + " failed");
			}
		}

		protected override void RollbackI()
		{
			_log.Add("undo " + _name);
		}
	}

	/// <summary>
	/// An action that keeps the status the scheduler gives it; it can ask a question, and its undo
	/// can throw.
	/// </summary>
	class PlainAction : IInstallerAction
	{
		/// <summary>
		/// The event is raised here with no base class involved, so Status and FailureReason change
		/// only when the caller sets them.
		/// </summary>
		public event EventHandler<ShowMessageEventArgs> ShowMessage;

		public string Name => "plain";
		public InstallerStatus Status { get; set; }
		public Exception FailureReason { get; set; }
		public bool Ask { get; set; }
		public bool FailUndo { get; set; }
		public int Undone { get; private set; }

		public void Action()
		{
			if (Ask)
			{
				ShowMessage?.Invoke(this, new ShowMessageEventArgs("Go on?", Name, answer => answer));
			}
		}

		public void Rollback()
		{
			// Counted before the throw, so a failing undo still shows as attempted.
			Undone++;
			if (FailUndo)
			{
				throw new InvalidOperationException("undo failed");
			}
		}
	}

	class MessageHost : IMessageHost
	{
		public bool Answer { get; set; } = true;

		public int Asked { get; private set; }

		public bool ShowMessage(string text, string caption)
		{
			// Counts every question, whatever answer it returns.
			Asked++;
			return Answer;
		}
	}

	/// <summary>
	/// A view that only holds its step and answers yes to every question.
	/// </summary>
	class HostControl : MessageHost, IStepControl
	{
		public IStep Step { get; set; }
		public bool IsBusy { get; set; }
		public bool IsValid => true;
		public bool ShowStepsList => true;
		/// <summary>
		/// Runs the work at once on the calling thread.
		/// </summary>
		public void Run(Action action) => action();
		public void OnActivate() { }
		public bool OnDeactivate() => true;
	}

	class TestAgent : IAgent, IAgentInstaller
	{
		public TestAgent(string name, params IInstallerAction[] actions)
		{
			AgentInfo = new AgentInfo { Name = name };
			Actions = actions;
		}

		public IInstallerAction[] Actions { get; }
		public AgentInfo AgentInfo { get; }
		public Settings Settings => Settings.Empty;
		public CustomInstallationData InstallationData { get; } = new CustomInstallationData();
		public IAgentInstaller Installer => this;
		public Dictionary<string, string> Summary { get; } = new Dictionary<string, string>();
		public IEnumerable<KeyValuePair<string, string>> GetSummary() => Summary;
		public IEnumerable<IRequirement> GetUserRequirements(Credentials user) => Enumerable.Empty<IRequirement>();
		/// <summary>
		/// Install and uninstall return the same actions, so a test builds one list for both.
		/// </summary>
		public IEnumerable<IInstallerAction> GetInstallerActions() => Actions;
		public IEnumerable<IInstallerAction> GetUninstallerActions() => Actions;
	}
}
