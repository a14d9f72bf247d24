/*
 * Runs a collect-then-send pipeline for one kind of item. A Collector loop calls Collect and
 * passes the result through its ItemsCollected event into the Sender's queue. A Sender loop drains
 * that queue through Send in batches. Both loops share one period, and subclasses supply only
 * Collect and Send.
 */
using System.Collections.Generic;
using Lorleno.Common;
using InoSoft.Tools;

namespace Lorleno.BizTalk.Agent
{
    public abstract class MonitorBase<T> : IRunnable
    {
        public class Collector : AsyncIterationRunner
        {
            private readonly MonitorBase<T> _monitor;

            public Collector(MonitorBase<T> monitor, int iterationTime)
                : base(iterationTime)
            {
                _monitor = monitor;
            }

            public event CustomEventHandler<Collector, T[]> ItemsCollected;

            protected override void RunIteration()
            {
                ItemsCollected.Raise(this, _monitor.Collect());
            }
        }

        private sealed class Sender : AsyncIterationRunner
        {
            private readonly int _maxItemsSent;
            private readonly MonitorBase<T> _monitor;
            private readonly CacheQueue<T> _queue;

            public Sender(MonitorBase<T> monitor, int iterationTime, int queueCapacity, int maxItemsSent)
                : base(iterationTime)
            {
                _monitor = monitor;
                _queue = new CacheQueue<T>(queueCapacity);
                _maxItemsSent = maxItemsSent;
            }

            public void AddRange(IEnumerable<T> items)
            {
                lock (_queue)
                {
                    _queue.EnqueueRange(items);
                }
            }

            protected override void RunIteration()
            {
                // The same lock guards AddRange, so a collect waits while a send round is in
                // progress.
                lock (_queue)
                {
                    while (_queue.Count > 0)
                    {
                        // Items leave the queue only after Send returns, and only as many as were
                        // peeked, so a throwing Send leaves them queued. The loop keeps sending
                        // until the queue is empty.
                        var items = _queue.PeekRange(_maxItemsSent);
                        _monitor.Send(items);
                        _queue.DequeueRange(items.Length);
                    }
                }
            }
        }

        private readonly Collector _collector;

        private readonly Sender _sender;

        protected MonitorBase(int iterationTime, int queueCapacity = 5000, int maxItemsSent = 100)
        {
            _collector = new Collector(this, iterationTime);
            // The handler reads _sender when the event fires, not now, so subscribing before
            // _sender is assigned works because nothing is collected before Start.
            _collector.ItemsCollected += (o, i) => _sender.AddRange(i);
            _sender = new Sender(this, iterationTime, queueCapacity, maxItemsSent);
        }

        public bool IsRunning { get; private set; }

        public abstract T[] Collect();

        public abstract void Send(T[] items);

        public void Start()
        {
            IsRunning = true;
            _collector.Start();
            _sender.Start();
        }

        public void Stop()
        {
            IsRunning = false;
            _collector.Stop();
            _sender.Stop();
        }
    }
}
