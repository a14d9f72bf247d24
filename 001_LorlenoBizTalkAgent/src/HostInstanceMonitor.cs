/*
 * Turns the local host instances into Lorleno nodes and emits only those whose status differs from
 * what the server holds, so unchanged nodes are not resent each round. Collect looks up each node
 * on the server once, keeps its stored name, times and properties, and replaces only the status.
 * Send posts the result through the Nodes API.
 */
using System;
using System.Linq;
using Lorleno.Common.Helpers;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent
{
    internal class HostInstanceMonitor : MonitorBase<Node>
    {
        private readonly EnvironmentApi _api;

        public HostInstanceMonitor(EnvironmentApi api, int iterationTime)
            : base(iterationTime)
        {
            _api = api;
        }

        public override Node[] Collect()
        {
            try
            {
                var hostInstances = HostInstance.GetForCurrentServer();
                // Example: HostType 1 with State 4 gives running, HostType 1 with any other state
                // gives stopped, and any other HostType gives undefined. The name appends the
                // machine, as in Host1 (SRV01).
                var nodes = hostInstances.Select(hi => new
                {
                    NodeRef = new NodeRef
                    {
                        NodeType = "lorleno.bts.host-instance",
                        Parts = new System.Collections.Generic.Dictionary<string, string> {{"bts-guid", hi.Id.ToString()}}
                    },
                    Name = string.Format("{0} ({1})", hi.Name, Environment.MachineName),
                    Status = (hi.HostType != 1) ? "lorleno.core.undefined" : (hi.State == 4) ? "lorleno.core.running" : "lorleno.core.stopped"

                });

                // A node the server does not return is built here with creation time now and the
                // epoch as modification time, and its Status is left unset.
                var knownNodes = nodes.Select(n => new
                {
                    NodeDetails = n,
                    Node = _api.Nodes.Get(n.NodeRef) ?? new Node
                    {
                        NodeRef = n.NodeRef,
                        Name = n.Name,
                        CreationTime = DateTimeOffset.UtcNow,
                        ModificationTime = MinTime,
                        Properties = new System.Collections.Generic.Dictionary<string, string>()
                    }
                });

                var updatedNodes = knownNodes.Where(n => n.Node.Status != n.NodeDetails.Status);

                return updatedNodes.Select(n => new Node
                {
                    NodeRef = n.Node.NodeRef,
                    Name = n.Node.Name,
                    ModificationTime = n.Node.ModificationTime,
                    CreationTime = n.Node.CreationTime,
                    Properties = n.Node.Properties,
                    Status = n.NodeDetails.Status
                }).ToArray();
            }
            catch (Exception)
            {
                // Any failure, from WMI or from the server, yields an empty array, so that round
                // sends nothing.
                return new Node[] {};
            }
        }

        public override void Send(Node[] items)
        {
            if (items.Length > 0)
                _api.Nodes.Send(items);
        }

        private static readonly DateTimeOffset MinTime
            = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
    }
}
