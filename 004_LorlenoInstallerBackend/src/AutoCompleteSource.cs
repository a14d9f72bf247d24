/*
 * Holds a shared list of suggestion strings and signals when a refresh starts and ends.
 * StartRefresh empties the list before raising RefreshingStarted, so whoever fills the list calls
 * StartRefresh, adds items, then calls FinishRefresh.
 */
using System;
using System.Collections.Concurrent;
using Lorleno.Common.Helpers;

namespace Lorleno.Installer.Backend
{
	public class AutoCompleteSource
	{
		private readonly ObservableConcurrentCollection<string> _items = new ObservableConcurrentCollection<string>();

		public event EventHandler RefreshingFinished;
		public event EventHandler RefreshingStarted;

		public ObservableConcurrentCollection<string> Items
		{
			get { return _items; }
		}

		public void FinishRefresh()
		{
			RefreshingFinished.Raise(this, EventArgs.Empty);
		}

		public void StartRefresh()
		{
			_items.Clear();
			RefreshingStarted.Raise(this, EventArgs.Empty);
		}
	}
}
