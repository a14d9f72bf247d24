// Stand-in for System.Management's ManagementException (see ManagementObjectSearcher.cs).
namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
