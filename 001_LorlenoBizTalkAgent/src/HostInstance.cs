/*
 * Reads the BizTalk host instances running on this machine from WMI and maps each result row to a
 * HostInstance.
 */
using System;
using System.Linq;
using System.Management;
using Lorleno.Common.Helpers;

namespace Lorleno.BizTalk.Agent
{
    public class HostInstance
    {
        public int HostType { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public int State { get; set; }

        public static HostInstance[] GetForCurrentServer()
        {
            var query = string.Format("SELECT UniqueID, HostName, ServiceState, HostType FROM MSBTS_HostInstance WHERE RunningServer='{0}'", Environment.MachineName);

            using var searcher = new ManagementObjectSearcher(@"root\MicrosoftBizTalkServer", query);
            using var hostInstances = searcher.Get();

            // A missing or malformed UniqueID, HostName, HostType or ServiceState makes the whole
            // call throw; HostInstanceMonitor catches that and reports nothing for that round.
            return hostInstances.Cast<ManagementObject>().SelectArray(hi =>
                new HostInstance
                {
                    Id = Guid.Parse(hi["UniqueID"].ToString()),
                    Name = hi["HostName"].ToString(),
                    HostType = int.Parse(hi["HostType"].ToString()),
                    State = int.Parse(hi["ServiceState"].ToString())
                });
        }
    }
}
