// Stand-in for System.Management's ManagementClass (see ManagementObjectSearcher.cs). A path
// without a namespace is in root\cimv2.
namespace System.Management
{
    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
            : base(path.Contains(":") ? path.Substring(0, path.IndexOf(':')) : @"root\cimv2", path.Substring(path.IndexOf(':') + 1))
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectSearcher(Scope, "SELECT * FROM " + ClassName).Get();
        }

        public ManagementObject CreateInstance()
        {
            return new ManagementObject(Scope, ClassName);
        }
    }
}
