using System;
using System.Linq;
using System.Management;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.BizTalk.Agent.Common.Topology;
using Lorleno.Common.Helpers;

namespace Lorleno.BizTalk.Agent
{
    public static class BizTalkHelper
    {
        /// <summary>
        /// 	<para>Refer <a href="https://msdn.microsoft.com/en-us/library/bb242099"/>
        /// 		for more details.</para>
        /// </summary>
        public static HostInstance[] GetHostInstances()
        {
            // The machine name goes into the WQL filter, so only host instances running on this
            // server are returned.
            var query = string.Format("SELECT UniqueID, HostName, ServiceState FROM MSBTS_HostInstance WHERE RunningServer='{0}'", Environment.MachineName);

            using var searcher = new ManagementObjectSearcher(@"root\MicrosoftBizTalkServer", query);
            using var hostInstances = searcher.Get();

            // A null property throws on ToString and a malformed one throws on Parse, so one bad
            // row fails the whole call. HostType is not selected here and stays 0.
            return hostInstances.Cast<ManagementObject>().SelectArray(hi =>
                   new HostInstance
                   {
                       Id = Guid.Parse(hi["UniqueID"].ToString()),
                       Name = hi["HostName"].ToString(),
                       State = int.Parse(hi["ServiceState"].ToString())
                   }
                  );
        }

        /// <summary>
        /// The group's UUID as its management database (adm_Group) holds it, the key under which
        /// the topology reports the group; null when the group or its UUID is unknown.
        /// </summary>
        public static Guid? GetGroupId(BizTalkGroup group)
        {
            var connectionStrings = BizTalkConnectionStrings.GetBizTalkConnectionStrings(group.Name);
            return connectionStrings == null
                ? null
                : new MgmtContextProvider(connectionStrings.MgmtConnectionString).GetContext().GetGroup()?.UUID;
        }
    }
}
