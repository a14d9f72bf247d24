/*
 * Base for one undoable installer step. Action runs the subclass's ActionI under a mutex and moves
 * the status from InProgress to Completed. On any exception it marks the step Failed, keeps the
 * exception and calls Rollback. Rollback, when allowed, runs RollbackI only for a Completed step,
 * resets the status to NotStarted and swallows any error. OnShowMessage lets a subclass put a
 * question to the host through the ShowMessage event.
 */
using System;
using System.Threading;
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend.Enums;

namespace Lorleno.Installer.Backend
{
	public abstract class InstallerAction : InstallerActions.IInvertableAction, IInstallerAction
	{
		protected internal abstract void ActionI();
		protected internal abstract void RollbackI();

		#region Constructors

		~InstallerAction()
		{
			Dispose(false);
		}

		#endregion

		#region Fields

		private readonly Mutex _mutex = new Mutex();
		private Exception _failureReason;
		private bool _isDisposed;
		private bool _isRollbackPossible = true;
		private InstallerStatus _status;

		#endregion

		public event EventHandler<ShowMessageEventArgs> ShowMessage;

		protected void OnShowMessage(string text, string caption, Func<bool, bool> callback)
		{
			ShowMessage.Raise(this, new ShowMessageEventArgs(text, caption, callback));
		}

		#region Properties

		public Exception FailureReason
		{
			get { return _failureReason; }
			// Assignments are discarded, so the value only ever comes from an exception caught
			// inside Action.
			set { }
		}

		#endregion

		#region abstract Members

		public abstract string Name { get; }

		#endregion

		#region Public Members

		public virtual string InvertedName
		{
			get { return Name; }
		}

		public bool IsRollbackPossible
		{
			get { return _isRollbackPossible; }
			set { _isRollbackPossible = value; }
		}

		public InstallerStatus Status
		{
			get { return _status; }
			// Assignments are discarded; only Action and Rollback change the status.
			set { }
		}

		public void Action()
		{
			try
			{
				_mutex.WaitOne();

				_status = InstallerStatus.InProgress;
				ActionI();
				_status = InstallerStatus.Completed;
			}
			catch (Exception e)
			{
				_status = InstallerStatus.Failed;
				_failureReason = e;
				// The status is already Failed here, so Rollback only resets it to NotStarted and
				// does not call RollbackI. This thread already owns the mutex, so Rollback's
				// WaitOne re-enters instead of blocking.
				Rollback();
			}
			finally
			{
				_mutex.ReleaseMutex();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Rollback()
		{
			if (!_isRollbackPossible)
			{
				return;
			}

			try
			{
				_mutex.WaitOne();

				if (_status == InstallerStatus.Failed)
				{
					_status = InstallerStatus.NotStarted;
				}

				if (_status == InstallerStatus.Completed)
				{
					RollbackI();
					_status = InstallerStatus.NotStarted;
				}
			}
			catch
			{
			}
			finally
			{
				_mutex.ReleaseMutex();
			}
		}

		#endregion

		#region Virtual Members

		protected virtual void DisposeManaged()
		{}

		protected virtual void DisposeUnmanaged()
		{}

		#endregion

		#region Private Members

		/// <summary>
		/// Runs at most once. DisposeManaged runs only on an explicit Dispose, while
		/// DisposeUnmanaged also runs from the finalizer.
		/// </summary>
		private void Dispose(bool isDisposing)
		{
			if (!_isDisposed)
			{
				if (isDisposing)
				{
					DisposeManaged();
				}

				DisposeUnmanaged();
				_isDisposed = true;
			}
		}

		#endregion
	}
}
