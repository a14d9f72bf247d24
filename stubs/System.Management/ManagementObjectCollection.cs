// Stand-in for System.Management's ManagementObjectCollection (see ManagementObjectSearcher.cs).
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Not an ICollection here, unlike System.Management's: it has no CopyTo.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public int Count => _objects.Count;

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        public void Dispose()
        {
        }
    }
}
