using Lorleno.Common;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;

namespace Lorleno.BizTalk.Agent
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();

            // An existing source is deleted first so that the event log installer can register it
            // again under LorlenoAgent.Log.
            if (EventLog.SourceExists(LorlenoAgent.EventSource))
            {
                EventLog.DeleteEventSource(LorlenoAgent.EventSource);
            }

            InstallerHelper.ConfigureEventLogInstaller(
                Installers, 
                LorlenoAgent.Log,
                LorlenoAgent.EventSource);
        }
    }
}
