using System;

namespace Lorleno.Installer.Controls.Core
{
    /// <summary>
    /// The agent's settings as the wizard gathers them, with the secrets in plain text until they
    /// are saved.
    /// </summary>
    public class ConfigModel
    {
        public string Host { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public long SystemId { get; set; }

        public string Token { get; set; }

        public Guid EnvironmentId { get; set; }

        public Guid? BizTalkId { get; set; }

        public string BizTalkGroupName { get; set; }
    }
}
