/*
 * Builds an environment's base address from the API's address and gives the shared HttpHelper to
 * two nested clients, one for nodes and one for statistic points. Each nested client keeps its
 * parent and resolves relative paths against EnvironmentUri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Sdk
{
    /// <summary>
    /// The calls that concern one environment, under the API's environments/{id}/ path.
    /// </summary>
    public class EnvironmentApi
    {
        public EnvironmentApi(Api api, Guid environmentId)
        {
            HttpHelper = api.HttpHelper;
            // new Uri(base, relative) drops the base's last segment unless it ends in '/', so
            // api.Uri needs a trailing slash too; the trailing slash here makes "nodes" and
            // "stats" land under the id.
            EnvironmentUri = new Uri(api.Uri, string.Format("environments/{0}/", environmentId));
            Nodes = new NodesApi(this);
            StatPoints = new StatPointsApi(this);
        }

        public Uri EnvironmentUri { get; private set; }

        public HttpHelper HttpHelper { get; private set; }

        public NodesApi Nodes { get; private set; }

        public StatPointsApi StatPoints { get; private set; }

        public class NodesApi
        {
            private readonly EnvironmentApi _api;

            public NodesApi(EnvironmentApi api)
            {
                _api = api;
            }

            /// <summary>
            /// The node the service keeps under the reference, or null when it has none.
            /// </summary>
            public Node Get(NodeRef nodeRef)
            {
                try
                {
                    // The node type becomes the last path segment, and each part of the reference
                    // is passed to Get as a key with its value.
                    return _api.HttpHelper.Get<Node>(new Uri(_api.EnvironmentUri, "nodes/" + nodeRef.NodeType),
                        nodeRef.Parts.ToDictionary(p => p.Key, p => (object)p.Value));
                }
                catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    // Only a 404 becomes null; any other failure reaches the caller.
                    return null;
                }
            }

            public void Send(Node[] nodes)
            {
                _api.HttpHelper.Post(new Uri(_api.EnvironmentUri, "nodes"), nodes);
            }
        }

        public class StatPointsApi
        {
            private readonly EnvironmentApi _api;

            public StatPointsApi(EnvironmentApi api)
            {
                _api = api;
            }

            public void Send(StatPoint[] points)
            {
                _api.HttpHelper.Post(new Uri(_api.EnvironmentUri, "stats"), points);
            }
        }
    }
}
