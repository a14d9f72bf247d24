// Stand-in for InoSoft.Tools.AsyncIterationRunner, which no registry serves: runs RunIteration on a
// background thread, then again after each interval, until Stop.
using System;
using System.Threading;

namespace InoSoft.Tools
{
    public abstract class AsyncIterationRunner
    {
        private readonly int _iterationTime;
        private readonly object _sync = new object();
        private ManualResetEvent _stopped;
        private Thread _thread;

        /// <summary>
        /// iterationTime is the pause between two iterations, in milliseconds.
        /// </summary>
        protected AsyncIterationRunner(int iterationTime)
        {
            _iterationTime = iterationTime;
        }

        public virtual void Start()
        {
            lock (_sync)
            {
                if (_thread != null)
                {
                    return;
                }

                var stopped = _stopped = new ManualResetEvent(false);
                _thread = new Thread(() => Run(stopped)) { IsBackground = true, Name = GetType().Name };
                _thread.Start();
            }
        }

        /// <summary>
        /// Returns at once; an iteration under way runs to its end.
        /// </summary>
        public virtual void Stop()
        {
            lock (_sync)
            {
                _stopped?.Set();
                _thread = null;
            }
        }

        protected abstract void RunIteration();

        /// <summary>
        /// Called with what an iteration threw; the runner goes on.
        /// </summary>
        protected virtual void OnRunIterationException(Exception ex)
        {
        }

        private void Run(WaitHandle stopped)
        {
            do
            {
                try
                {
                    RunIteration();
                }
                catch (Exception ex)
                {
                    OnRunIterationException(ex);
                }
            }
            while (!stopped.WaitOne(_iterationTime));
        }
    }
}
