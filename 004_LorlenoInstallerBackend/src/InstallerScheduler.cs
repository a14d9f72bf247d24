using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend.Enums;

namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// Runs actions in order and undoes them in reverse. State goes None, InProgress, Finished; a
	/// rollback goes to InRollback and then back to None.
	/// </summary>
	public class InstallerScheduler
	{
		private readonly object _sync = new object();
		private readonly Mutex _actionInProgress = new Mutex();
		private readonly IMessageHost _messageHost;
		private InstallerState _state;

		public event EventHandler<ActionEventArgs> ActionProgress;
		public event EventHandler ActionComplete;
		public event EventHandler RollbackComplete;

		public InstallerState State
		{
			get
			{
				lock (_sync)
				{
					return _state;
				}
			}
			protected set
			{
				lock (_sync)
				{
					_state = value;
				}
			}
		}

		public readonly IInstallerAction[] Actions;

		public InstallerScheduler(IMessageHost messageHost, IEnumerable<IInstallerAction> newActions)
		{
			_messageHost = messageHost;
			Actions = newActions.ToArray();
		}

		public void Action()
		{
			lock (_sync)
			{
				// A run may start only from None or Finished. Completed actions are skipped, so a
				// rerun resumes after the last success.
				if (_state != InstallerState.None && _state != InstallerState.Finished)
				{
					throw new InvalidOperationException("Action can't be performed because installer is in progress or in roll back action.");
				}
				_state = InstallerState.InProgress;
			}

			for (int i = 0; i < Actions.Length; i++)
			{
				if (Actions[i].Status == InstallerStatus.Completed)
				{
					continue;
				}
				try
				{
					// Held for each action so that Rollback waits until the current action
					// returns.
					_actionInProgress.WaitOne();
					// The handler stays subscribed once, so a rerun asks once and a rollback can
					// still ask. A rejected prompt calls Rollback on this thread, which already owns
					// _actionInProgress, so Rollback's WaitOne re-enters instead of blocking.
					Actions[i].ShowMessage -= OnActionShowMessage;
					Actions[i].ShowMessage += OnActionShowMessage;

					Actions[i].Status = InstallerStatus.InProgress;
					OnActionProgress(Actions[i], i);
					Actions[i].Action();
					// A rollback started during this action, still under way or already done on
					// this thread, ends the run without raising ActionComplete and leaves the
					// action as the rollback left it.
					if (_state != InstallerState.InProgress)
					{
						return;
					}
					Actions[i].Status = InstallerStatus.Completed;
				}
				catch (Exception e)
				{
					// A failed action does not stop the run; later actions still execute unless a
					// rollback has begun.
					Actions[i].Status = InstallerStatus.Failed;
					Actions[i].FailureReason = e;
					if (_state != InstallerState.InProgress)
					{
						return;
					}
				}
				finally
				{
					_actionInProgress.ReleaseMutex();
				}
			}
			lock (_sync)
			{
				// A run stopped by rollback keeps its InRollback state here.
				if (_state == InstallerState.InProgress)
				{
					_state = InstallerState.Finished;
				}
			}
			ActionComplete.Raise(this);
		}

		public void Rollback()
		{
			lock (_sync)
			{
				// Rollback needs a started run. It is refused from None or while another rollback
				// is under way.
				if (_state == InstallerState.None || _state == InstallerState.InRollback)
				{
					throw new InvalidOperationException("Roll back action can't be performed because installer already is in roll back action or no actions has started.");
				}
				_state = InstallerState.InRollback;
			}
			_actionInProgress.WaitOne();
			try
			{
				// Reverse order undoes the most recently applied action first.
				for (int i = Actions.Length - 1; i > -1; i--)
				{
					if (Actions[i].Status == InstallerStatus.Failed)
					{
						Actions[i].Status = InstallerStatus.NotStarted;
					}
					if (Actions[i].Status == InstallerStatus.Completed || Actions[i].Status == InstallerStatus.InProgress)
					{
						try
						{
							Actions[i].Rollback();
							Actions[i].Status = InstallerStatus.NotStarted;
						}
						catch (Exception e)
						{
							// A failed undo is kept as the action's failure, and the rest are still
							// undone.
							Actions[i].Status = InstallerStatus.Failed;
							Actions[i].FailureReason = e;
						}
					}
					OnActionProgress(Actions[i], i);
				}
				State = InstallerState.None;
			}
			catch
			{
			}
			finally
			{
				_actionInProgress.ReleaseMutex();
			}
			// Raised after every rollback. An action whose undo threw keeps its FailureReason.
			RollbackComplete.Raise(this);
		}

		private void OnActionShowMessage(object sender, ShowMessageEventArgs e)
		{
			if (!e.Callback(_messageHost.ShowMessage(e.Text, e.Caption)))
			{
				Rollback();
			}
		}

		protected void OnActionProgress(IInstallerAction action, int actionNumber)
		{
			ActionProgress.Raise(this, new ActionEventArgs(action, actionNumber));
		}

		#region Nested types

		public enum InstallerState
		{
			None,
			InProgress,
			InRollback,
			Finished
		}

		public class ActionEventArgs : EventArgs
		{
			public ActionEventArgs(IInstallerAction action, int actionNumber)
			{
				Action = action;
				ActionNumber = actionNumber;
			}

			public IInstallerAction Action { get; private set; }
			public int ActionNumber { get; private set; }
		}

		#endregion
	}
}
