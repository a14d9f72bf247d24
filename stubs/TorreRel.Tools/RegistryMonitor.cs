// Stand-in for TorreRel.Tools.RegistryMonitor, which no registry serves. Registry change
// notification is not available under Mono, so it polls the key and compares what it sees.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace TorreRel.Tools
{
    public class RegistryMonitor : IDisposable
    {
        private const int PollInterval = 1000;

        private readonly RegistryHive _hive;
        private readonly string _key;
        private readonly Filter _filter;
        private Timer _timer;
        private string _last;

        public RegistryMonitor(RegistryHive hive, string key, Filter filter)
        {
            _hive = hive;
            _key = key;
            _filter = filter;
        }

        /// <summary>
        /// What a change is: a subkey added or removed, or a value added, removed or changed.
        /// </summary>
        public enum Filter
        {
            Subkey,
            Value
        }

        public event EventHandler KeyChanged;

        public event ErrorEventHandler ErrorOccurred;

        public void Start()
        {
            _last = Snapshot();
            _timer = _timer ?? new Timer(_ => Poll(), null, PollInterval, PollInterval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll()
        {
            try
            {
                var current = Snapshot();
                if (current == null)
                {
                    throw new IOException($"The registry key {_key} does not exist.");
                }

                if (current != _last)
                {
                    _last = current;
                    KeyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(e));
            }
        }

        /// <summary>
        /// The key's subkey names or its values as text; null when the key is missing.
        /// </summary>
        private string Snapshot()
        {
            using (var root = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (var key = root.OpenSubKey(_key))
            {
                if (key == null)
                {
                    return null;
                }

                return _filter == Filter.Subkey
                    ? string.Join("\n", key.GetSubKeyNames().OrderBy(n => n))
                    : string.Join("\n", key.GetValueNames().OrderBy(n => n).Select(n => n + "=" + Text(key.GetValue(n))));
            }
        }

        private static string Text(object value)
        {
            return value is string[] strings ? string.Join("\0", strings) : Convert.ToString(value);
        }
    }
}
