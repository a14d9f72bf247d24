/*
 * Exercises InstallerScheduler and the install, uninstall and summary steps built on it, using
 * helper actions, agents and a message host that record what happened to them. The scheduler facts
 * pass a list of actions to Action and Rollback. They then check the recorded log order, the final
 * State, which completion events fired, and the Status and FailureReason left on each action. The
 * step facts run the scheduler that InitScheduler creates and read the text and error list of the
 * resulting CompleteStep, or the summary rows.
 */
using System;
using System.Collections.Generic;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Enums;
using Lorleno.Installer.Backend.Steps;
using Xunit;

namespace Lorleno.Tests.Installer
{
	public class SchedulerTests
	{
		[Fact]
		public void RunsInOrderAndRollsBackInReverse()
		{
			var log = new List<string>();
			var scheduler = new InstallerScheduler(new MessageHost(), new IInstallerAction[]
			{
				new RecordingAction(log, "a"), new RecordingAction(log, "b"), new RecordingAction(log, "c")
			});
			var completed = false;
			scheduler.ActionComplete += (s, e) => completed = true;

			scheduler.Action();
			Assert.True(completed);
			Assert.Equal(InstallerScheduler.InstallerState.Finished, scheduler.State);

			scheduler.Rollback();
			// The three actions run in list order, and Rollback then undoes them in reverse, so c
			// is undone first and a last.
			Assert.Equal(new[] { "do a", "do b", "do c", "undo c", "undo b", "undo a" }, log);
			Assert.Equal(InstallerScheduler.InstallerState.None, scheduler.State);
		}

		[Fact]
		public void RefusesRollbackBeforeAnyRun()
		{
			var scheduler = new InstallerScheduler(new MessageHost(), new IInstallerAction[0]);
			// Even an empty scheduler throws if Rollback is called before any Action run.
			Assert.Throws<InvalidOperationException>(() => scheduler.Rollback());
		}

		[Fact]
		public void FailedActionRecordsItsReasonAndTheRunGoesOn()
		{
			var log = new List<string>();
			var failing = new RecordingAction(log, "b") { Fail = true };
			var scheduler = new InstallerScheduler(new MessageHost(), new IInstallerAction[]
			{
				new RecordingAction(log, "a"), failing, new RecordingAction(log, "c")
			});

			scheduler.Action();

			// The failure of b does not stop c from running; b keeps the thrown exception in
			// FailureReason and its Status is back at NotStarted.
			Assert.Equal(new[] { "do a", "do b", "do c" }, log);
			Assert.IsType<InvalidOperationException>(failing.FailureReason);
			Assert.Equal(InstallerStatus.NotStarted, failing.Status);
		}

		[Fact]
		public void RejectedMessageRollsBackWhatWasDone()
		{
			var log = new List<string>();
			// Answer is false, so the host rejects the question b raises.
			var scheduler = new InstallerScheduler(new MessageHost { Answer = false }, new IInstallerAction[]
			{
				new RecordingAction(log, "a"), new RecordingAction(log, "b") { Ask = true }, new RecordingAction(log, "c")
			});
			var rolledBack = false;
			var completed = false;
			scheduler.RollbackComplete += (s, e) => rolledBack = true;
			scheduler.ActionComplete += (s, e) => completed = true;

			scheduler.Action();

			Assert.True(rolledBack);
			Assert.False(completed);
			// The run stops at b, so c never runs and ActionComplete never fires; only a, done
			// before b, appears as undone.
			Assert.Equal(new[] { "do a", "do b", "undo a" }, log);
		}

		[Fact]
		public void RolledBackActionRerunsAskingOnceAndAFailedUndoStopsNoOther()
		{
			var host = new MessageHost { Answer = false };
			var asking = new PlainAction { Ask = true };
			var scheduler = new InstallerScheduler(host, new IInstallerAction[] { new PlainAction(), asking });
			scheduler.Action();
			// The rejected answer undoes the asking action exactly once and leaves it NotStarted,
			// so it can run again.
			Assert.Equal(1, asking.Undone);
			Assert.Equal(InstallerStatus.NotStarted, asking.Status);

			// A second run asks once more, not once per earlier run.
			scheduler.Action();
			// One question from the first run plus one from this run gives two in all.
			Assert.Equal(2, host.Asked);
			Assert.Null(asking.FailureReason);

			var first = new PlainAction();
			var failing = new PlainAction { FailUndo = true };
			scheduler = new InstallerScheduler(new MessageHost(), new IInstallerAction[] { first, failing, new PlainAction() });
			scheduler.Action();
			scheduler.Rollback();

			// The undo of failing throws, yet first is still undone, the exception is kept on
			// failing, and the scheduler still ends in None.
			Assert.Equal(1, first.Undone);
			Assert.IsType<InvalidOperationException>(failing.FailureReason);
			Assert.Equal(InstallerScheduler.InstallerState.None, scheduler.State);
		}

		[Fact]
		public void InstallStepReportsSuccessAndFailure()
		{
			var ok = new InstallStep(new IAgent[] { new TestAgent("BizTalk", new RecordingAction(new List<string>(), "a")) });
			ok.Parent = new HostControl();
			ok.InitScheduler();
			ok.Scheduler.Action();
			var complete = (CompleteStep)ok.GetCompleteStep();
			// With one successful agent, the text opens with the agent name followed by the
			// success sentence, and Errors is empty.
			Assert.StartsWith("BizTalk Agent was successfully installed on this computer.", complete.Text);
			Assert.Empty(complete.Errors);

			var failing = new RecordingAction(new List<string>(), "b") { Fail = true };
			var bad = new UninstallStep(new IAgent[] { new TestAgent("A"), new TestAgent("B", failing) }) { Parent = new HostControl() };
			bad.InitScheduler();
			bad.Scheduler.Action();
			complete = (CompleteStep)bad.GetCompleteStep();
			// The names A and B become "A Agent, B Agent", joined by a comma and a space, and only
			// the failed action is listed in Errors.
			Assert.Equal("A Agent, B Agent were uninstalled with errors:", complete.Text);
			Assert.Equal(new IInstallerAction[] { failing }, complete.Errors);
		}

		[Fact]
		public void SummaryRowsAreSortedAndAgentsOverrideThem()
		{
			var agent = new TestAgent("BizTalk");
			agent.Summary["BizTalk group"] = "BizTalkGroup";
			agent.Summary["Environment"] = "from agent";
			var data = new Lorleno.Installer.Backend.Models.InstallationData();
			data.LorlenoUser.UserName = "user@example.com";
			data.WindowsUser.UserName = @"DOMAIN\svc";

			var rows = new SummaryStep(new IAgent[] { agent }, data).Data;

			// Keys come back sorted by name, with the agent's rows mixed into the rest, and for
			// Environment the agent's value wins.
			Assert.Equal(new[] { "BizTalk group", "Environment", "LORLENO account", "Server name", "Windows user" }, rows.Keys);
			Assert.Equal("from agent", rows["Environment"]);
			Assert.Equal(@"DOMAIN\svc", rows["Windows user"]);
		}
	}
}
