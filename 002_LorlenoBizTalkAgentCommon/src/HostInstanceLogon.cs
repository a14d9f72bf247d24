/*
 * Lists, through WMI, the host name and logon account of the isolated host instances running on a
 * given server.
 */
namespace Lorleno.BizTalk.Agent.Common
{
    using System.Linq;
    using System.Management;

    public class HostInstanceLogon
    {
        public string Logon { get; set; }
        public string Name { get; set; }

        public static HostInstanceLogon[] GetIsolatedHostInstanceLogons(string serverName)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote is not doubled again. Inside the WQL string literal, O'Brien becomes O\'Brien
            // and a\b becomes a\\b.
            var escapedServerName = serverName?.Replace(@"\", @"\\").Replace("'", @"\'");

            using var searcher = new ManagementObjectSearcher(@"root\MicrosoftBizTalkServer",
                    $@"SELECT HostName, Logon FROM MSBTS_HostInstance WHERE HostType=2 AND RunningServer='{escapedServerName}'");
            using var hostInstances = searcher.Get();
            return hostInstances.Cast<ManagementObject>()
                        .Select(mo => new HostInstanceLogon
                                          {
                                              Name = mo["HostName"].ToString(),
                                              Logon = mo["Logon"].ToString()
                                          })
                        .ToArray();
        }
    }
}
