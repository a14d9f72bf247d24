/*
 * Guards a plain list with a lock on the list itself and raises the change notice only after that
 * lock is released, so handlers run outside it. Taking removes the newest item, so the bag acts as
 * a stack. Reads and copies work on snapshot arrays.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Lorleno.Common.Helpers
{
	/// <summary>
	/// A thread-safe bag that raises CollectionChanged after each change, on the thread that made
	/// it.
	/// </summary>
	public class ObservableConcurrentCollection<T> : IProducerConsumerCollection<T>, INotifyCollectionChanged
	{
		private readonly List<T> _items = new List<T>();

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public int Count
		{
			get { lock (_items) return _items.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return true; }
		}

		object ICollection.SyncRoot
		{
			// This is the same list every member locks, so outside code that holds it blocks all
			// of them.
			get { return _items; }
		}

		public void Clear()
		{
			lock (_items)
			{
				_items.Clear();
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public bool TryAdd(T item)
		{
			lock (_items)
			{
				_items.Add(item);
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
			// Adding always succeeds; the list grows without bound and keeps duplicates.
			return true;
		}

		public bool TryTake(out T item)
		{
			lock (_items)
			{
				if (_items.Count == 0)
				{
					item = default(T);
					return false;
				}

				// Last in, first out: with A added and then B, TryTake yields B.
				item = _items[_items.Count - 1];
				_items.RemoveAt(_items.Count - 1);
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
			return true;
		}

		public T[] ToArray()
		{
			lock (_items) return _items.ToArray();
		}

		public void CopyTo(T[] array, int index)
		{
			// Copies a snapshot, so the array needs room for Count as it stood when ToArray ran.
			ToArray().CopyTo(array, index);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			ToArray().CopyTo(array, index);
		}

		/// <summary>
		/// Enumerates a snapshot, so changes during enumeration are not seen.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			CollectionChanged?.Invoke(this, args);
		}
	}
}
