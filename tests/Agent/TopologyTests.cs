/*
 * Runs the topology provider and the database helpers against the shared fixture's data. One test
 * reads node timestamps, expands them into nodes with links and checks that every link endpoint is
 * a reported node. Others check the statuses and counts the rows yield, node lookup by reference,
 * and condition text and table queries on the management database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.BizTalk.Agent.Common.Database;
using Lorleno.BizTalk.Agent.Common.Database.Mgmt;
using Lorleno.BizTalk.Agent.Common.Topology;
using Lorleno.Sdk;
using Xunit;

namespace Lorleno.Tests.Agent
{
	[Collection("stub data")]
	public class TopologyTests
	{
		private readonly StubDataFixture _data;
		private readonly TopologyProvider _provider;

		public TopologyTests(StubDataFixture data)
		{
			_data = data;
			_provider = new TopologyProvider(data.MgmtConnectionString, 0);
		}

		/// <summary>
		/// Builds a comparable key from the node type plus the parts sorted by key, so references
		/// holding the same parts in a different order produce the same key.
		/// </summary>
		private static string Key(NodeRef nodeRef) =>
			nodeRef.NodeType + ":" + string.Join(",", nodeRef.Parts.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));

		[Fact]
		public void ConnectionStringsComeFromTheGroupSetting()
		{
			var strings = BizTalkConnectionStrings.GetBizTalkConnectionStrings("BizTalkGroup");

			Assert.Contains("Initial Catalog=BizTalkMgmtDb", strings.MgmtConnectionString);
			Assert.Contains("Initial Catalog=BAMPrimaryImport", strings.BamConnectionString);
			Assert.Contains("Initial Catalog=BizTalkDTADb", strings.DtaConnectionString);
			// A group missing from the settings yields null rather than an empty result.
			Assert.Null(BizTalkConnectionStrings.GetBizTalkConnectionStrings("OtherGroup"));
		}

		[Fact]
		public void EveryNodeIsReadAndEveryLinkJoinsReportedNodes()
		{
			var stamps = _provider.GetTimeStamps();
			// The fixture's rows are expected to yield 31 nodes, and GetNodes must return a node
			// for each of them.
			Assert.Equal(31, stamps.Length);

			var nodes = _provider.GetNodes(stamps.Select(s => s.NodeRef).ToArray());
			Assert.Equal(stamps.Length, nodes.Length);
			Assert.All(nodes, n => Assert.False(string.IsNullOrEmpty(n.Name)));

			var separate = _provider.GetSeparateLinks();
			// Links not carried by any node are expected to cover exactly these five link types.
			Assert.Equal(new[] { LinkType.Containment, LinkType.Dependency, LinkType.Communication, LinkType.ActivatesWith, LinkType.AttachTo },
				separate.Select(l => l.LinkType).Distinct().OrderBy(t => t).ToArray());

			var keys = new HashSet<string>(stamps.Select(s => Key(s.NodeRef)));
			// Every link, whether carried by a node or returned separately, must join two
			// references that GetTimeStamps reported.
			foreach (var link in nodes.SelectMany(n => n.Links).Concat(separate))
			{
				Assert.Contains(Key(link.From), keys);
				Assert.Contains(Key(link.To), keys);
			}
		}

		[Fact]
		public void StatusesAndTypesFollowTheRows()
		{
			var stamps = _provider.GetTimeStamps();
			// Joins the statuses of all stamps of one type in stamp order, so the orchestration
			// check expects the running one before the unenlisted one.
			string Status(string type) => string.Join(",", stamps.Where(s => s.NodeRef.NodeType == type).Select(s => s.Status));
			int Count(string type) => stamps.Count(s => s.NodeRef.NodeType == type);

			Assert.Equal("lorleno.core.running", Status("lorleno.bts.send-port"));
			Assert.Equal("lorleno.core.stopped", Status("lorleno.bts.dynamic-send-port"));
			Assert.Equal("lorleno.bts.unenlisted", Status("lorleno.bts.send-receive-port"));
			Assert.Equal("lorleno.core.running,lorleno.bts.unenlisted", Status("lorleno.bts.orchestration"));
			Assert.Equal("lorleno.core.enabled,lorleno.core.disabled", Status("lorleno.bts.receive-location"));
			Assert.Equal(1, Count("lorleno.bts.receive-port"));
			Assert.Equal(1, Count("lorleno.bts.receive-send-port"));
			Assert.Equal(1, Count("lorleno.bts.orchestration-receive-port"));
			Assert.Equal(2, Count("lorleno.bts.orchestration-send-port"));
			Assert.Equal(1, Count("lorleno.bts.receive-pipeline"));
			Assert.Equal(2, Count("lorleno.bts.send-pipeline"));
		}

		[Fact]
		public void HostInstanceNameAndMissingRows()
		{
			var hostInstance = new NodeRef
			{
				NodeType = "lorleno.bts.host-instance",
				Parts = new Dictionary<string, string> { ["bts-guid"] = "7c1d9a2e-3b4f-4a51-9e62-0d1f2a3b4c52" }
			};
			// The host instance name is the host name followed by the machine name in parentheses.
			Assert.Equal("ProcessingHost (" + Environment.MachineName + ")", _provider.ExtractNode(hostInstance).Name);

			hostInstance.Parts["bts-guid"] = Guid.NewGuid().ToString();
			// An unknown GUID or an unknown node type gives null rather than throwing.
			Assert.Null(_provider.ExtractNode(hostInstance));
			Assert.Null(_provider.ExtractNode(new NodeRef { NodeType = "lorleno.bts.unknown", Parts = new Dictionary<string, string>() }));
		}

		[Fact]
		public void ConditionsAndTableQueries()
		{
			// Column names go in brackets, a single quote inside a string is doubled, and the Or
			// group is parenthesised inside the And.
			Assert.Equal("[a] = 1 AND ([b] = 'it''s' OR [c] IS NOT NULL)",
				DbCondition.Equals("a", 1).And(DbCondition.Equals("b", "it's").Or(DbCondition.IsNotNull("c"))).ToString());

			var context = new MgmtContextProvider(_data.MgmtConnectionString).GetContext();
			// AdmHost holds three rows. SingleOrDefault returns null when nothing matches, while
			// Single throws because GroupId 1 does not match exactly one row.
			Assert.Equal(3, context.AdmHost.Count());
			Assert.Equal("ProcessingHost", context.AdmHost.Single(DbCondition.Equals("Id", 2)).Name);
			Assert.Null(context.AdmHost.SingleOrDefault(DbCondition.Equals("Id", 9)));
			Assert.NotNull(context.AdmHost.First());
			Assert.Throws<InvalidOperationException>(() => context.AdmHost.Single(DbCondition.Equals("GroupId", 1)));
		}
	}
}
