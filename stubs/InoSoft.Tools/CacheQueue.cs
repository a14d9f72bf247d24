// Stand-in for InoSoft.Tools.CacheQueue, which no registry serves: a queue of bounded capacity that
// drops its oldest items to make room. Callers lock it themselves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace InoSoft.Tools
{
    public class CacheQueue<T>
    {
        private readonly int _capacity;
        private readonly LinkedList<T> _items = new LinkedList<T>();

        public CacheQueue(int capacity)
        {
            _capacity = capacity;
        }

        public int Count => _items.Count;

        public void EnqueueRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                _items.AddLast(item);
                if (_items.Count > _capacity)
                {
                    _items.RemoveFirst();
                }
            }
        }

        /// <summary>
        /// The oldest count items, or all when there are fewer; they stay queued.
        /// </summary>
        public T[] PeekRange(int count)
        {
            return _items.Take(count).ToArray();
        }

        public void DequeueRange(int count)
        {
            for (var i = Math.Min(count, _items.Count); i > 0; i--)
            {
                _items.RemoveFirst();
            }
        }
    }
}
