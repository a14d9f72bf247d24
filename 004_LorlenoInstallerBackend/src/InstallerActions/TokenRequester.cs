/*
 * Installer step that gets an agent token from the server and deletes it again on rollback.
 * ActionI logs in with the Lorleno user's name and password and, when no system was picked,
 * creates one in the chosen environment and stores its id. It then requests the token and stores
 * it in the shared CustomInstallationData for later steps. RollbackI authenticates with that token
 * itself and deletes it by id.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Lorleno.Common.Configuration;
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend.InstallerActions
{
    public class TokenRequester : InstallerAction
    {
        private readonly AgentInfo _agentInfo;
        private readonly InstallationData _installationData;
        private readonly CustomInstallationData _customInstallationData;
        private readonly Func<string> _systemNameSelector;

        public override string Name => "Requesting an authentication token";
        public override string InvertedName => "Deactivating the authentication token";

        public TokenRequester(AgentInfo agentInfo, InstallationData installationData,
            CustomInstallationData customInstallationData, Func<string> systemNameSelector)
        {
            _agentInfo = agentInfo;
            _installationData = installationData;
            _customInstallationData = customInstallationData;
            _systemNameSelector = systemNameSelector;
        }

        protected internal override void ActionI()
        {
            // Create a HttpHelper to handle the requests
            var client = new HttpHelper(_installationData.LorlenoUser.UserName, _installationData.LorlenoUser.Password.GetValue());

            // Prepare the requests
            Uri serverAddress = new Uri(_installationData.ServerAddress);
            Uri authUri = new Uri(serverAddress, "api/auth/token");
            Uri systemsUri = new Uri(serverAddress, $"api/environments/{_installationData.Environment.GroupId}/systems");

            // Create a new system if one wasn't selected.
            if (_customInstallationData.SystemId == 0)
            {
                // The server's reply, deserialized as SystemModel, supplies the id that replaces 0
                // and is used in the token query below.
                SystemModel postSystemModel = new SystemModel()
                {
                    AgentId = _agentInfo.Id,
                    MajorVersion = _agentInfo.Version.Major,
                    MinorVersion = _agentInfo.Version.Minor,
                    Name = _systemNameSelector()
                };

                postSystemModel = client.Post(systemsUri, postSystemModel,
                    JsonHelper.Deserialize<SystemModel>);
                _customInstallationData.SystemId = postSystemModel.Id;
            }

            // BuildUri turns these four entries into query parameters, as
            // response_type=agent&agent_id=...&environment_id=...&system_id=....
            var query = new Dictionary<string, object>
            {
                { "response_type", "agent" },
                { "agent_id", _agentInfo.Id },
                { "environment_id", _installationData.Environment.GroupId },
                { "system_id", _customInstallationData.SystemId },
            };

            // Request the token
            TokenResponse tokenResponse = client.Post(authUri, string.Empty,
                JsonHelper.Deserialize<TokenResponse>, query);
            // Later steps read the token from the shared CustomInstallationData.
            _customInstallationData.Token = tokenResponse.access_token;
        }

        protected internal override void RollbackI()
        {
            // The first six characters of the token name it in the delete URL.
            string tokenId = _customInstallationData.Token.Substring(0, 6);

            // A system id of 0 sends no X-System header.
            var client = new HttpHelper(_customInstallationData.Token, 0);
            Uri serverAddress = new Uri(_installationData.ServerAddress);
            Uri deleteUri = new Uri(serverAddress, $"api/tokens/{tokenId}");
            try
            {
                // The empty dictionary still adds a trailing "?" to the URL.
                client.Delete(deleteUri, new Dictionary<string, object>());
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                // A 404 means the token is already gone, so rollback counts as done; other
                // failures propagate.
                if (response?.StatusCode == HttpStatusCode.NotFound)
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Holds the fields read from the token reply; only access_token is used.
        /// </summary>
        private class TokenResponse
        {
            public string access_token { get; set; }

            public string token_type { get; set; }
        }
    }
}
