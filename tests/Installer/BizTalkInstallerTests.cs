/*
 * Tests the BizTalk agent installer against the shared fixture's data and a local HTTP server
 * fixture. The constructor points ProgramFiles(x86) into the fixture folder so that install paths
 * land there. WizardData builds the input a wizard would collect. The tests cover the requirement
 * check when MicrosoftBizTalkServer.db is moved away, the order of install actions over an
 * existing install, environment creation through the service, and ConfigUpdater writing and
 * rolling back the agent configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Lorleno.BizTalk.Agent;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Installer.Agent.BizTalk;
using Lorleno.Installer.Agent.BizTalk.InstallerActions;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.InstallerActions;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Steps;
using Lorleno.Tests.Agent;
using Xunit;
using Environment = Lorleno.Installer.Backend.Models.Environment;

namespace Lorleno.Tests.Installer
{
	[Collection("stub data")]
	public class BizTalkInstallerTests
	{
		/// <summary>
		/// ConfigUpdater is expected to write this value as the group's BizTalkId.
		/// </summary>
		private static readonly Guid GroupUuid = Guid.Parse("3f2504e0-4f89-41d3-9a0c-0305e82c3301");

		private readonly StubDataFixture _data;
		private readonly ServerFixture _server;

		/// <summary>
		/// Sends the calls to the service's fixed address to the stand-in instead.
		/// </summary>
		private class ToServer : IWebRequestCreate
		{
			private readonly Uri _server;

			public ToServer(Uri server) => _server = server;

			/// <summary>
			/// Keeps only the path and query of the request and moves them onto the server
			/// fixture's address, so calls to the registered prefix reach the local server.
			/// </summary>
			public WebRequest Create(Uri uri) => WebRequest.CreateDefault(new Uri(_server, uri.PathAndQuery));
		}

		public BizTalkInstallerTests(StubDataFixture data, ServerFixture server)
		{
			_data = data;
			_server = server;
			// Windows sets it; Settings puts the program files under it.
			System.Environment.SetEnvironmentVariable("ProgramFiles(x86)", Path.Combine(data.Folder, "Program Files (x86)"));
		}

		private static InstallationData WizardData()
		{
			var data = new InstallationData { Environment = new Environment { GroupId = Guid.NewGuid(), Name = "Production" } };
			data.WindowsUser.UserName = @"CONTOSO\svc-agent";
			data.WindowsUser.Password.SetValue("pw");
			return data;
		}

		[Fact]
		public void InstallerOnAServerWithoutBizTalkReportsTheMissingGroup()
		{
			// With the file present, the single requirement passes.
			Assert.True(new BizTalkAgent(WizardData()).GetUserRequirements(null).Single().Status);

			var wmi = Path.Combine(_data.Folder, "MicrosoftBizTalkServer.db");
			// With the file moved away, the agent is expected to report the requirement as failed
			// and the group as Not found. The finally block moves the file back so later tests in
			// the collection still find it.
			File.Move(wmi, wmi + ".away");
			try
			{
				var agent = new BizTalkAgent(WizardData());
				Assert.False(agent.GetUserRequirements(null).Single().Status);
				Assert.Equal("Not found", agent.GetSummary().Single().Value);
			}
			finally
			{
				File.Move(wmi + ".away", wmi);
			}
		}

		[Fact]
		public void InstallOverAnInstalledAgentUninstallsItFirstAndGrantsRightsOnceTheDataFolderExists()
		{
			// Windows always has the key; a fresh registry under Mono does not.
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall").Dispose();
			// Creates the install folder, then expects the install actions to begin with exactly
			// the uninstall actions, in the same order.
			Directory.CreateDirectory(Settings.BizTalkAgent.InstallPath);
			try
			{
				var agent = new BizTalkAgent(WizardData());
				var actions = agent.GetInstallerActions().Select(a => a.GetType()).ToList();
				var uninstall = agent.GetUninstallerActions().Select(a => a.GetType()).ToArray();

				Assert.Equal(uninstall, actions.Take(uninstall.Length));
				// ConfigUpdater must come before AddFileSystemPermissions, so the folder the
				// rights apply to already exists.
				Assert.True(actions.IndexOf(typeof(ConfigUpdater)) < actions.IndexOf(typeof(AddFileSystemPermissions)));
			}
			finally
			{
				// Removes without recursion, because the test created only an empty folder.
				Directory.Delete(Settings.BizTalkAgent.InstallPath);
			}
		}

		[Fact]
		public void NewEnvironmentGetsItsIdFromTheService()
		{
			// The registration lasts for the rest of the process and sends every request under
			// that prefix to the local server.
			WebRequest.RegisterPrefix("https://api.monitoring.example/", new ToServer(_server.Uri));
			var data = WizardData();
			data.LorlenoUser.UserName = "user@example.com";
			var step = new EnvironmentStep(data);
			// Counting the environments first lets the test find the new one by skipping those
			// already there.
			var before = step.GetEnvironments().Length;

			step.Environment = new Environment { Name = "Staging", DomainName = "staging", TimeZoneId = "UTC" };
			step.CreateEnvironment();
			var id = step.Environment.GroupId;
			// A second CreateEnvironment must not add another entry. Exactly one new environment
			// appears, with the GroupId from the first call.
			step.CreateEnvironment();

			var created = Assert.Single(step.GetEnvironments().Skip(before));
			Assert.NotEqual(Guid.Empty, id);
			Assert.Equal(id, created.GroupId);
			Assert.Equal(("Staging", "staging", "UTC"), (created.Name, created.DomainName, created.TimeZoneId));
		}

		[Fact]
		public void ConfigUpdaterWritesTheWizardsDataAndRollbackRemovesTheFolder()
		{
			using (new ConfigurationTests.ConfigFolder())
			{
				// The token and SystemId 42 go straight into the written file. The group name and
				// BizTalkId come from the BizTalk data, and the password comes from the wizard's
				// Windows user.
				var btsData = new BizTalkInstallationData { Token = "agent-token", SystemId = 42 };
				var data = WizardData();
				var updater = new ConfigUpdater(btsData, data, Settings.BizTalkAgent);

				updater.Action();
				Assert.Null(updater.FailureReason);
				var written = AgentConfiguration.ReadFromXml(Path.Combine(AgentConfiguration.ConfigDirPath, "default.conf"), null);
				Assert.Equal(data.ServerAddress, written.HostName);
				Assert.Equal("BizTalkGroup", written.BizTalkGroupName);
				Assert.Equal(GroupUuid, written.BizTalkId);
				Assert.Equal(data.Environment.GroupId, written.EnvironmentId);
				Assert.Equal(42, written.SystemId);
				Assert.Equal("agent-token", written.Token.GetValue());
				Assert.Equal("pw", written.Password.GetValue());

				updater.Rollback();
				// No folder existed before Action, so Rollback removes the folder entirely.
				Assert.False(Directory.Exists(AgentConfiguration.ConfigDirPath));
			}
		}

		[Fact]
		public void ConfigUpdaterRollbackRestoresThePreviousFile()
		{
			using (new ConfigurationTests.ConfigFolder())
			{
				var path = Path.Combine(AgentConfiguration.ConfigDirPath, "default.conf");
				// An existing default.conf with a different host: Rollback must put its content
				// back, not just delete the new file.
				new AgentConfiguration(path) { HostName = "http://old.example/", BizTalkGroupName = "BizTalkGroup" }.Save();
				var updater = new ConfigUpdater(new BizTalkInstallationData { Token = "t" }, WizardData(), Settings.BizTalkAgent);

				updater.Action();
				Assert.NotEqual("http://old.example/", AgentConfiguration.ReadFromXml(path, null).HostName);

				updater.Rollback();
				Assert.Equal("http://old.example/", AgentConfiguration.ReadFromXml(path, null).HostName);
			}
		}
	}
}
