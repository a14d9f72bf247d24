/*
 * Routes node type strings to extractors and merges what they return. ExtractNode picks the
 * extractor registered for a reference's type and normalises its properties and links.
 * GetSeparateLinks and GetTimeStamps walk every extractor in list order and concatenate the
 * results. Each extractor call is preceded by a Thread.Sleep of the configured interval, and all
 * extractors share one DbContextManager built in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Topology
{
    public class TopologyProvider
    {
        /// <summary>
        /// Milliseconds slept before each extractor call. The list holds 19 extractors, so one
        /// GetTimeStamps pass sleeps 19 times, for example 19 × 50 = 950 ms at an interval of 50.
        /// </summary>
        private readonly int _queryInterval;
        /// <summary>
        /// Holds each extractor once, including the four link-only ones that no type string
        /// reaches. It drives the aggregate walks.
        /// </summary>
        private readonly List<NodeExtractor> _extractors = new List<NodeExtractor>();
        /// <summary>
        /// Several type strings can share one extractor; the link-only extractors are absent here.
        /// </summary>
        private readonly Dictionary<string, NodeExtractor> _extractorsByNodeType = new Dictionary<string, NodeExtractor>();

        public TopologyProvider(string mgmtConnectionString, int queryInterval)
        {
            _queryInterval = queryInterval;
            InitializeExtractors(new DbContextManager<MgmtContext>(new MgmtContextProvider(mgmtConnectionString)));
        }

        public BtsNode ExtractNode(NodeRef key)
        {
            // An unregistered type returns null at once, without sleeping or querying.
            if (!_extractorsByNodeType.ContainsKey(key.NodeType)) return null;

            Thread.Sleep(_queryInterval);
            var node = _extractorsByNodeType[key.NodeType].GetNode(key);
            if (node == null) return null;

            // Entries with null values are dropped and a missing dictionary becomes empty. For
            // example, an assembly with a null culture loses its "lorleno.bts.culture" key.
            node.Properties = node.Properties != null
                ? node.Properties.Where(kvp => kvp.Value != null).ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
                : new Dictionary<string, string>();
            // A null link array becomes empty, so callers never receive null links.
            node.Links ??= new Link[] { };

            return node;
        }

        public BtsNode[] GetNodes(NodeRef[] keys)
        {
            // Unknown or unresolved references are filtered out, so the result can be shorter than
            // keys and positions need not line up with them.
            return keys.Select(ExtractNode).Where(node => node != null).ToArray();
        }

        public Link[] GetSeparateLinks()
        {
            var links = new List<Link>();
            foreach (var extractor in _extractors)
            {
                Thread.Sleep(_queryInterval);
                // An extractor that does not override this contributes an empty array but still
                // costs one sleep.
                links.AddRange(extractor.GetSeparateLinks());
            }
            return links.ToArray();
        }

        public NodeInfo[] GetTimeStamps()
        {
            var timestamps = new List<NodeInfo>();
            foreach (var extractor in _extractors)
            {
                Thread.Sleep(_queryInterval);
                timestamps.AddRange(extractor.GetNodeTimestamps());
            }
            return timestamps.ToArray();
        }

        /// <summary>
        /// The order here matters. AddRange copies the eleven single-type extractors before any
        /// shared extractor is registered, so each shared extractor, which has two or four keys,
        /// enters _extractors exactly once. Done later, it would appear once per key and repeat its
        /// timestamps and links.
        /// </summary>
        private void InitializeExtractors(DbContextManager<MgmtContext> contextManager)
        {
            // Dictionary.Add throws on a duplicate key, so each type string can be registered only
            // once.
            _extractorsByNodeType.Add("lorleno.bts.application", new NodeExtractors.ApplicationExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.assembly", new NodeExtractors.AssemblyExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.biztalk-group", new NodeExtractors.BizTalkExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.host", new NodeExtractors.HostExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.host-instance", new NodeExtractors.HostInstanceExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.orchestration", new NodeExtractors.OrchestrationExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.receive-adapter", new NodeExtractors.ReceiveAdapterExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.receive-location", new NodeExtractors.ReceiveLocationExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.send-adapter", new NodeExtractors.SendAdapterExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.send-port-group", new NodeExtractors.SendPortGroupExtractor(contextManager));
            _extractorsByNodeType.Add("lorleno.bts.server", new NodeExtractors.ServerExtractor(contextManager));

            _extractors.AddRange(_extractorsByNodeType.Values);

            var orchestrationPortExtractor = new NodeExtractors.OrchestrationPortExtractor(contextManager);
            // These two strings must equal what GetOrchestrationPortType returns, or references
            // built from ports would find no extractor.
            _extractorsByNodeType.Add("lorleno.bts.orchestration-receive-port", orchestrationPortExtractor);
            _extractorsByNodeType.Add("lorleno.bts.orchestration-send-port", orchestrationPortExtractor);

            var pipelineExtractor = new NodeExtractors.PipelineExtractor(contextManager);
            // These must match GetPipelineType's two results.
            _extractorsByNodeType.Add("lorleno.bts.receive-pipeline", pipelineExtractor);
            _extractorsByNodeType.Add("lorleno.bts.send-pipeline", pipelineExtractor);

            var receivePortExtractor = new NodeExtractors.ReceivePortExtractor(contextManager);
            // These must match GetReceivePortType's two results.
            _extractorsByNodeType.Add("lorleno.bts.receive-send-port", receivePortExtractor);
            _extractorsByNodeType.Add("lorleno.bts.receive-port", receivePortExtractor);

            var sendPortExtractor = new NodeExtractors.SendPortExtractor(contextManager);
            // These four must match every result of GetSendPortType.
            _extractorsByNodeType.Add("lorleno.bts.send-port", sendPortExtractor);
            _extractorsByNodeType.Add("lorleno.bts.send-receive-port", sendPortExtractor);
            _extractorsByNodeType.Add("lorleno.bts.dynamic-send-port", sendPortExtractor);
            _extractorsByNodeType.Add("lorleno.bts.dynamic-send-receive-port", sendPortExtractor);
            
            _extractors.Add(orchestrationPortExtractor);
            _extractors.Add(pipelineExtractor);
            _extractors.Add(receivePortExtractor);
            _extractors.Add(sendPortExtractor);

            // These extractors only supply separate links, so they go into the list and never into
            // the type map.
            _extractors.Add(new NodeExtractors.ApplicationReferenceExtractor(contextManager));
            _extractors.Add(new NodeExtractors.OrchestrationInvocationExtractor(contextManager));
            _extractors.Add(new NodeExtractors.OrchestrationPortBindingExtractor(contextManager));
            _extractors.Add(new NodeExtractors.SpgSendPortExtractor(contextManager));
        }
    }
}
