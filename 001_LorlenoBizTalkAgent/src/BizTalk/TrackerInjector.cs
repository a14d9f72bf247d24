/*
 * Keeps the registry entries of services under the machine's Services key whose names start with
 * BTSSvc$ supplied with environment settings through ServiceInjectorHelper. Start sets every
 * matching service once, and a watcher on the Services key repeats that whenever its subkeys
 * change. When rewriting is enabled, each matching service also gets its own value watcher. If a
 * value change leaves that service failing CheckEnvironment, the service is queued on
 * EnvironmentSetter, which applies queued names in batches on its own runner. The watcher map is
 * shared across threads and guarded by locking on itself, and Stop disposes everything Start set
 * up.
 */
using Lorleno.BizTalk.Agent.Common;
using InoSoft.Tools;
using Lorleno.Common;
using Lorleno.Common.Helpers;
using TorreRel.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace Lorleno.BizTalk.Agent.BizTalk
{
    public class TrackerInjector : IDisposable, IRunnable
    {
        /// <summary>
        /// Watches the whole Services key for subkey changes, which is how services being added or
        /// removed reach RefreshServices.
        /// </summary>
        private readonly RegistryMonitor _monitor = new RegistryMonitor(RegistryHive.LocalMachine, @"System\CurrentControlSet\Services", RegistryMonitor.Filter.Subkey);
        /// <summary>
        /// Per-service value watchers keyed by service name; only filled when rewriting is enabled,
        /// and locked on itself wherever it is read or changed.
        /// </summary>
        private readonly Dictionary<string, ServiceMonitor> _serviceMonitors = new Dictionary<string, ServiceMonitor>();
        private readonly ILogger _logger;
        private readonly bool _rewriteEnvironmentKey;
        private readonly EnvironmentSetter _setter;

        public TrackerInjector(ILogger logger, bool rewriteEnvironmentKey)
        {
            _logger = logger;
            _rewriteEnvironmentKey = rewriteEnvironmentKey;
            _setter = new EnvironmentSetter(this);
        }

        public bool IsRunning { get; private set; }

        private ILogger Logger
        {
            get { return _logger; }
        }

        public void Dispose()
        {
            // Stop runs first so handlers are detached and per-service watchers disposed before
            // the shared watcher goes away; on a stopped instance only the shared watcher is
            // disposed.
            Stop();
            _monitor.Dispose();
        }

        public void Start()
        {
            if (!IsRunning)
            {
                IsRunning = true;
                // Current services are handled before the change handler is attached, so the first
                // pass does not wait for any registry event.
                RefreshServices();
                _monitor.KeyChanged += OnRegistryKeyChanged;
                _monitor.Start();
                _setter.Start();
            }
        }

        public void Stop()
        {
            if (IsRunning)
            {
                _setter.Stop();
                _monitor.KeyChanged -= OnRegistryKeyChanged;
                _monitor.Stop();
                ServiceMonitor[] monitors;
                // The map is copied and emptied under the lock, and the watchers are disposed
                // after it is released, so the lock is not held during their teardown.
                lock (_serviceMonitors)
                {
                    monitors = _serviceMonitors.Values.ToArray();
                    _serviceMonitors.Clear();
                }
                foreach (ServiceMonitor monitor in monitors)
                {
                    monitor.Dispose();
                }
                IsRunning = false;
            }
        }

        private static string[] GetBtsServices()
        {
            using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services", false))
            {
                // A missing Services key yields an empty array rather than null; matching is a
                // case-sensitive prefix test on each subkey name.
                return servicesKey == null
                    ? new string[0]
                    : servicesKey.GetSubKeyNames().Where(s => s.StartsWith("BTSSvc$")).ToArray();
            }
        }

        private void OnRegistryKeyChanged(object sender, EventArgs eventArgs)
        {
            RefreshServices();
        }

        private void RefreshServices()
        {
            var btsServices = GetBtsServices();
            // Watchers are added or removed only when rewriting is on; the loop at the end still
            // sets every matching service's environment either way.
            if (_rewriteEnvironmentKey)
            {
                var removed = new List<ServiceMonitor>();
                lock (_serviceMonitors)
                {
                    var newServices = new HashSet<string>(btsServices);
                    var oldServices = new HashSet<string>(_serviceMonitors.Keys);

                    // The loops below treat what stays in newServices as names to start watching
                    // and what stays in oldServices as names to drop.
                    HashSetHelper.SplitSets(newServices, oldServices);

                    foreach (var newService in newServices)
                    {
                        _serviceMonitors[newService] = new ServiceMonitor(this, newService);
                    }

                    foreach (var oldService in oldServices)
                    {
                        // Disposal is skipped here so the dropped watchers are disposed only after
                        // the lock is released.
                        removed.Add(RemoveService(oldService, false));
                    }
                }
                foreach (var monitor in removed)
                {
                    monitor.Dispose();
                }
            }
            foreach (var btsService in btsServices)
            {
                ServiceInjectorHelper.SetEnvironment(btsService);
            }
        }

        /// <summary>
        /// Removes the entry under the lock and returns it, or null for an unknown name; disposal,
        /// when requested, also happens outside the lock.
        /// </summary>
        private ServiceMonitor RemoveService(string serviceName, bool dispose = true)
        {
            ServiceMonitor removed;

            lock (_serviceMonitors)
            {
                removed = _serviceMonitors.GetValueOrDefault(serviceName);
                _serviceMonitors.Remove(serviceName);
            }

            if (dispose && removed != null)
            {
                removed.Dispose();
            }
            return removed;
        }

        private void SetServiceEnvironment(string serviceName)
        {
            // Only queues the name; the registry write happens on the setter's next iteration.
            _setter.EnqueueService(serviceName);
        }

        /// <summary>
        /// Batches service names and applies their environment during the runner's iterations, so
        /// the value-change handlers never write to the registry themselves.
        /// </summary>
        private class EnvironmentSetter : AsyncIterationRunner
        {
            private readonly TrackerInjector _injector;
            /// <summary>
            /// A set, so a service queued several times before the next iteration is set only once.
            /// </summary>
            private readonly HashSet<string> _services = new HashSet<string>();

            public EnvironmentSetter(TrackerInjector injector) :
                base(2000)
            {
                _injector = injector;
            }

            public void EnqueueService(string service)
            {
                lock (_services)
                {
                    _services.Add(service);
                }
            }

            protected override void RunIteration()
            {
                string[] pending;
                lock (_services)
                {
                    // Snapshot and clear under the lock; names queued while this batch runs wait
                    // for the next iteration.
                    pending = _services.ToArray();
                    _services.Clear();
                }
                foreach (string service in pending)
                {
                    // Each service is tried on its own, so one failure is logged and the rest of
                    // the batch still runs.
                    try
                    {
                        ServiceInjectorHelper.SetEnvironment(service);
                    }
                    catch (Exception ex)
                    {
                        _injector.Logger.LogException("An exception occurred while updating registry: {0}", ex);
                    }
                }
            }
        }

        private class ServiceMonitor : IDisposable
        {
            /// <summary>
            /// Minimum gap between two log entries of the same kind for one service; occurrences in
            /// between still act but are not logged.
            /// </summary>
            private static readonly TimeSpan LogInterval = TimeSpan.FromMinutes(10);
            private readonly RegistryMonitor _serviceMonitor;
            private readonly string _serviceName;
            private readonly TrackerInjector _trackerInjector;
            /// <summary>
            /// MinValue makes the first conflict and the first error always pass the interval
            /// check.
            /// </summary>
            private DateTime _lastConflictLogged = DateTime.MinValue;
            private DateTime _lastErrorLogged = DateTime.MinValue;

            public ServiceMonitor(TrackerInjector trackerInjector, string serviceName)
            {
                _trackerInjector = trackerInjector;
                _serviceName = serviceName;
                var serviceKeyName = Path.Combine(@"System\CurrentControlSet\Services", serviceName);
                _serviceMonitor = new RegistryMonitor(RegistryHive.LocalMachine, serviceKeyName, RegistryMonitor.Filter.Value);
                _serviceMonitor.KeyChanged += OnKeyChanged;
                _serviceMonitor.ErrorOccurred += OnErrorOccurred;
                _serviceMonitor.Start();
            }

            public void Dispose()
            {
                _serviceMonitor.ErrorOccurred -= OnErrorOccurred;
                _serviceMonitor.KeyChanged -= OnKeyChanged;
                _serviceMonitor.Dispose();
            }

            private void OnErrorOccurred(object o, ErrorEventArgs e)
            {
                if (!ServiceInjectorHelper.Exists(_serviceName))
                {
                    // When the service key is gone, removal runs on a pool thread so this watcher
                    // is not disposed from inside its own error handler, and nothing is logged.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        _trackerInjector.RemoveService(_serviceName);
                    });
                    return;
                }
                // Example: an error logged at minute 0 suppresses those at minutes 3 and 9; one at
                // minute 11 is logged and restarts the window.
                if (DateTime.UtcNow - _lastErrorLogged < LogInterval)
                {
                    return;
                }
                var ex = e.GetException();
                var win32Ex = ex as Win32Exception;
                _trackerInjector.Logger.LogException(
                    "An exception {0}occurred during registry changes subscription: {1}",
                    win32Ex == null ? "" : String.Format("(0x{0:X8}) ", win32Ex.NativeErrorCode), ex);
                _lastErrorLogged = DateTime.UtcNow;
            }

            private void OnKeyChanged(object sender, EventArgs e)
            {
                // Nothing is queued when the service key no longer exists or its environment
                // already passes CheckEnvironment.
                if (!ServiceInjectorHelper.Exists(_serviceName) || ServiceInjectorHelper.CheckEnvironment(_serviceName))
                {
                    return;
                }
                // The service is queued before the rate check, so a suppressed log entry never
                // skips the rewrite.
                _trackerInjector.SetServiceEnvironment(_serviceName);
                if (DateTime.UtcNow - _lastConflictLogged < LogInterval)
                {
                    return;
                }
                _trackerInjector.Logger.LogException(
                    "A conflicting registry change was detected for the {0} service.",
                    _serviceName.EscapeFormatting());
                _lastConflictLogged = DateTime.UtcNow;
            }
        }
    }
}
