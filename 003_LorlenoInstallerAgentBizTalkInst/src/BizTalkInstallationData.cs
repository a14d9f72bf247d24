using System.Linq;
using System.Management;
using Lorleno.BizTalk.Agent;
using Lorleno.Installer.Backend;

namespace Lorleno.Installer.Agent.BizTalk
{
    /// <summary>
    /// What the wizard gathers for the BizTalk agent, with the group it installs for.
    /// </summary>
    public class BizTalkInstallationData : CustomInstallationData
    {
        /// <summary>
        /// The group this server belongs to: the group setting of the BizTalk WMI namespace, as
        /// BizTalkConnectionStrings reads it; null on a server without one.
        /// </summary>
        public BizTalkInstallationData()
        {
            try
            {
                Group = new ManagementObjectSearcher(@"root\MicrosoftBizTalkServer", "SELECT Name FROM MSBTS_GroupSetting").Get()
                    .Cast<ManagementObject>()
                    .Select(mo => new BizTalkGroup { Name = mo["Name"].ToString() })
                    .FirstOrDefault();
            }
            catch (ManagementException)
            {
                // Without BizTalk its WMI namespace is missing.
            }
        }

        public BizTalkGroup Group { get; set; }
    }
}
