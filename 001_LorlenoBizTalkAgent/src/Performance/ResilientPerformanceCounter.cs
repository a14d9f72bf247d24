/*
 * Wraps a PerformanceCounter that is opened on first read and reopened after a failure, so a
 * counter whose instance vanishes and returns can be read again later. NextValue reports success
 * as a bool instead of throwing for InvalidOperationException.
 */
using System;
using System.Diagnostics;

namespace Lorleno.BizTalk.Agent.Performance
{
    public class ResilientPerformanceCounter : IResilientPerformanceCounter
    {
        private readonly string _instanceName;

        private readonly PerformanceCounterPath _path;

        private PerformanceCounter _counter;

        public ResilientPerformanceCounter(string categoryName, string counterName, string instanceName)
            : this(new PerformanceCounterPath(categoryName, counterName), instanceName)
        {
        }

        public ResilientPerformanceCounter(PerformanceCounterPath path, string instanceName)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (instanceName == null)
            {
                throw new ArgumentNullException("instanceName");
            }

            _path = path;
            _instanceName = instanceName;
        }

        public string CategoryName => _path.CategoryName;

        public string CounterName => _path.CounterName;

        public string InstanceName => _instanceName;

        public PerformanceCounterPath Path => _path;

        public void Close()
        {
            var counter = _counter;

            if (counter != null)
            {
                counter.Close();
            }
        }

        public bool NextValue(out float value)
        {
            try
            {
                // The counter is created lazily, so constructing the wrapper never touches the
                // performance counter system. For calculated counters, the first NextValue after
                // creation has no earlier sample to compare with.
                if (_counter == null)
                {
                    _counter = new PerformanceCounter(_path.CategoryName, _path.CounterName, _instanceName);
                }

                value = _counter.NextValue();

                return true;
            }
            catch (InvalidOperationException)
            {
                // NaN marks the failed read. Closing and clearing the counter means the next call
                // creates a fresh one, which also restarts any rate calculation.
                value = float.NaN;

                if (_counter != null)
                {
                    _counter.Close();

                    _counter = null;
                }

                return false;
            }
        }
    }
}
