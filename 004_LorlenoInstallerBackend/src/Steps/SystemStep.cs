/*
 * Fetches the environment's systems and nodes from the server using the installer user's
 * credentials, and attaches each server-type node to its system.
 */
using System;
using System.Linq;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.Steps
{
    public class SystemStep : Step
    {
        #region Fields

        private readonly InstallationData _installationData;

        #endregion

        #region Constructors

        public SystemStep(IAgent[] agents, InstallationData installationData)
        {
            _installationData = installationData;
            Agents = agents;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return "SYSTEMS"; }
        }

        public IAgent[] Agents { get; private set; }

        #endregion

        #region Methods

        public SystemModel[] GetSystems()
        {
            Uri serverAddress = new Uri(_installationData.ServerAddress);
            // Both paths are resolved against the server address, so if that address lacks a
            // trailing slash, its last path segment is replaced rather than extended.
            Uri systemAddress = new Uri(serverAddress, string.Format("api/environments/{0}/systems", _installationData.Environment.GroupId));
            Uri nodeAddress = new Uri(serverAddress, string.Format("api/environments/{0}/nodes", _installationData.Environment.GroupId));

            HttpHelper httpHelper = new HttpHelper(_installationData.LorlenoUser.UserName, _installationData.LorlenoUser.Password.GetValue(), -1);

            // Systems are keyed by Id, so two systems with the same Id make ToDictionary throw.
            var systems =  httpHelper.Get<SystemModel[]>(systemAddress).ToDictionary(s => s.Id);
            // Only nodes of these two types are attached; other nodes are dropped.
            var nodes = httpHelper.Get<Node[]>(nodeAddress).Where(n => n.Type == "lorleno.win.server" || n.Type == "lorleno.bts.server");
            foreach (Node node in nodes)
            {
                // A node whose SystemId is not among the returned systems throws
                // KeyNotFoundException, and if two nodes share a system, the last one wins.
                systems[node.SystemId].Node = node;
            }
            return systems.Values.ToArray();
        }

        #endregion
    }
}
