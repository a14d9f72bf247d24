using System;
using System.IO;
using Lorleno.BizTalk.Agent;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Installer.Agent.BizTalk;
using Lorleno.Installer.Agent.BizTalk.InstallerActions;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.InstallerActions;
using Lorleno.Installer.Backend.Models;
using Lorleno.Tests.Agent;
using Xunit;
using Environment = Lorleno.Installer.Backend.Models.Environment;

namespace Lorleno.Tests.Installer
{
	[Collection("stub data")]
	public class BizTalkInstallerTests
	{
		private static readonly Guid GroupUuid = Guid.Parse("3f2504e0-4f89-41d3-9a0c-0305e82c3301");

		public BizTalkInstallerTests(StubDataFixture data)
		{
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
		public void GroupIdComesFromTheManagementDatabase()
		{
			Assert.Equal(GroupUuid, BizTalkHelper.GetGroupId(new BizTalkGroup { Name = "BizTalkGroup" }));
			Assert.Null(BizTalkHelper.GetGroupId(new BizTalkGroup { Name = "OtherGroup" }));
		}

		[Fact]
		public void ConfigUpdaterWritesTheWizardsDataAndRollbackRemovesTheFolder()
		{
			using (new ConfigurationTests.ConfigFolder())
			{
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
				Assert.False(Directory.Exists(AgentConfiguration.ConfigDirPath));
			}
		}

		[Fact]
		public void ConfigUpdaterRollbackRestoresThePreviousFile()
		{
			using (new ConfigurationTests.ConfigFolder())
			{
				var path = Path.Combine(AgentConfiguration.ConfigDirPath, "default.conf");
				new AgentConfiguration(path) { HostName = "http://old.example/", BizTalkGroupName = "BizTalkGroup" }.Save();
				var updater = new ConfigUpdater(new BizTalkInstallationData { Token = "t" }, WizardData(), Settings.BizTalkAgent);

				updater.Action();
				Assert.NotEqual("http://old.example/", AgentConfiguration.ReadFromXml(path, null).HostName);

				updater.Rollback();
				Assert.Equal("http://old.example/", AgentConfiguration.ReadFromXml(path, null).HostName);
			}
		}

		[Fact]
		public void TheInstallerCarriesTheAgentItInstalls()
		{
			var destination = Path.Combine(Path.GetTempPath(), "lorleno-agent-" + Guid.NewGuid().ToString("N"));
			var unzip = new UnzipAction(typeof(BizTalkAgent).Assembly, "agent.zip", destination);

			unzip.Action();
			try
			{
				Assert.Null(unzip.FailureReason);
				Assert.True(File.Exists(Path.Combine(destination, "lorleno-bts-agent.exe")));
				Assert.True(File.Exists(Path.Combine(destination, "Lorleno.BizTalk.Agent.Common.dll")));
			}
			finally
			{
				unzip.Rollback();
			}

			Assert.False(Directory.Exists(destination));
		}
	}
}
