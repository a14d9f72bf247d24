/*
 * Exposes an environment's BizTalk endpoints as two small clients, Topology and Messages. Each
 * posts through the inherited HttpHelper to a path under BizTalkApiUri.
 */
using System;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.Common.Helpers;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent
{
    public class BizTalkEnvironmentApi : EnvironmentApi
    {
        private readonly Uri _bizTalkApiUri;

        internal BizTalkEnvironmentApi(BizTalkApi api, Guid environmentId)
            : base(api, environmentId)
        {
            Topology = new TopologyApi(this);
            Messages = new MessagesApi(this);
            // The trailing slash keeps bts/ as a directory, so relative paths such as messages
            // resolve beneath it instead of replacing it. The clients above read this URI only
            // when called, so setting it after creating them works.
            _bizTalkApiUri = new Uri(EnvironmentUri, "bts/");
        }

        public Uri BizTalkApiUri { get { return _bizTalkApiUri; } }

        internal class MessagesApi
        {
            private readonly BizTalkEnvironmentApi _api;

            public MessagesApi(BizTalkEnvironmentApi api)
            {
                _api = api;
            }

            public void Send(BtsMessage[] messages)
            {
                _api.HttpHelper.Post(new Uri(_api.BizTalkApiUri, "messages"), messages);
            }
        }

        internal MessagesApi Messages { get; private set; }

        internal class TopologyApi
        {
            private readonly BizTalkEnvironmentApi _api;

            public TopologyApi(BizTalkEnvironmentApi api)
            {
                _api = api;
            }

            public NodeRef[] Check(NodeInfo[] nodes)
            {
                // Posts the local node infos and returns the node references the server answers
                // with; these are the nodes the caller then reads in full.
                return _api.HttpHelper.Post(new Uri(_api.BizTalkApiUri, "nodes"), nodes, JsonHelper.Deserialize<NodeRef[]>);
            }

            public void Send(TopologyItem[] nodes)
            {
                _api.HttpHelper.Post(new Uri(_api.BizTalkApiUri, "topology"), nodes);
            }
        }

        internal TopologyApi Topology { get; private set; }
    }
}
