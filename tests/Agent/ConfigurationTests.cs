/*
 * Checks how agent configuration files are loaded, repaired and saved. The first two tests run
 * inside ConfigFolder, which moves the real configuration folder aside and puts it back on
 * dispose, so each starts with no folder at all. The third test writes to its own temp folder
 * instead. The collection attribute groups these tests with the other tests that use the same
 * fixture, and xUnit does not run tests of one collection in parallel.
 */
using System;
using System.IO;
using System.Linq;
using Lorleno.BizTalk.Agent.Common;
using Xunit;

namespace Lorleno.Tests.Agent
{
	[Collection("stub data")]
	public class ConfigurationTests
	{
		[Fact]
		public void LoadWritesADefaultThenReadsEveryConfAndNormalisesIt()
		{
			using (new ConfigFolder())
			{
				// With no folder present, Load is expected to create one default file named
				// localhost.conf and return it as the only configuration.
				var defaults = AgentConfiguration.Load(null);
				Assert.Equal(Path.Combine(AgentConfiguration.ConfigDirPath, "localhost.conf"), Assert.Single(defaults).ConfigPath);
				Assert.True(File.Exists(defaults[0].ConfigPath));

				var partial = Path.Combine(AgentConfiguration.ConfigDirPath, "partial.conf");
				const string partialXml = "<AgentConfiguration><HostName>http://127.0.0.1:5000/</HostName><BizTalkGroupName>BizTalkGroup</BizTalkGroupName></AgentConfiguration>";
				File.WriteAllText(partial, partialXml);
				// broken.conf is not XML and notes.txt lacks the .conf extension, so the second
				// Load is expected to skip both and return only localhost.conf and partial.conf.
				File.WriteAllText(Path.Combine(AgentConfiguration.ConfigDirPath, "broken.conf"), "not xml");
				File.WriteAllText(Path.Combine(AgentConfiguration.ConfigDirPath, "notes.txt"), "ignored");

				// Ordering by path puts localhost before partial, so loaded[1] is the partial
				// file.
				var loaded = AgentConfiguration.Load(null).OrderBy(c => c.ConfigPath).ToArray();

				Assert.Equal(new[] { "localhost.conf", "partial.conf" }, loaded.Select(c => Path.GetFileName(c.ConfigPath)));
				Assert.Equal("BizTalkGroup", loaded[1].BizTalkGroupName);
				// partial.conf has no Port element, so 4773 is a filled-in default. Load then
				// rewrites the file with the completed fields and keeps the original text in a
				// .backup file.
				Assert.Equal(4773, loaded[1].Port);
				Assert.Equal(partialXml, File.ReadAllText(partial + ".backup"));
				Assert.Contains("<Port>4773</Port>", File.ReadAllText(partial));
			}
		}

		[Fact]
		public void LoadRunsOnDefaultsAndKeepsALocalhostConfThatDoesNotParse()
		{
			using (new ConfigFolder())
			{
				Directory.CreateDirectory(AgentConfiguration.ConfigDirPath);
				var path = Path.Combine(AgentConfiguration.ConfigDirPath, "localhost.conf");
				// The XML has no closing tag and cannot parse. Load is expected to fall back to
				// in-memory defaults (HostName "localhost") and leave the file's text as it was.
				const string broken = "<AgentConfiguration><HostName>http://127.0.0.1:5000/</HostName>";
				File.WriteAllText(path, broken);

				Assert.Equal("localhost", Assert.Single(AgentConfiguration.Load(null)).HostName);
				Assert.Equal(broken, File.ReadAllText(path));
			}
		}

		[Fact]
		public void SaveAndReadKeepTheSecrets()
		{
			// A fresh GUID folder keeps this test away from the shared configuration folder, so it
			// needs no ConfigFolder.
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "agent.conf");
			var configuration = new AgentConfiguration(path) { EnvironmentId = Guid.NewGuid() };
			configuration.Token.SetValue("token-123");
			configuration.Password.SetValue("pw");

			Assert.True(configuration.Save());
			var read = AgentConfiguration.ReadFromXml(path, null);

			Assert.Equal("token-123", read.Token.GetValue());
			Assert.Equal("pw", read.Password.GetValue());
			Assert.Equal(configuration.EnvironmentId, read.EnvironmentId);
			// The token must round-trip through Save and ReadFromXml without appearing as plain
			// text in the file, and a first save must create no .backup.
			Assert.DoesNotContain("token-123", File.ReadAllText(path));
			Assert.False(File.Exists(path + ".backup"));
			Directory.Delete(Path.GetDirectoryName(path), true);
		}

		/// <summary>
		/// Empties the agent's configuration folder for a test and puts back what was there.
		/// </summary>
		public sealed class ConfigFolder : IDisposable
		{
			/// <summary>
			/// The GUID suffix keeps the moved-aside folder from colliding with one left by an
			/// earlier run.
			/// </summary>
			private readonly string _saved = AgentConfiguration.ConfigDirPath + ".saved-" + Guid.NewGuid().ToString("N");

			public ConfigFolder()
			{
				if (Directory.Exists(AgentConfiguration.ConfigDirPath))
				{
					Directory.Move(AgentConfiguration.ConfigDirPath, _saved);
				}
			}

			public void Dispose()
			{
				// Deletes whatever the test created before moving the original back. If no folder
				// existed at construction, _saved was never created and the folder is simply left
				// absent.
				if (Directory.Exists(AgentConfiguration.ConfigDirPath))
				{
					Directory.Delete(AgentConfiguration.ConfigDirPath, true);
				}

				if (Directory.Exists(_saved))
				{
					Directory.Move(_saved, AgentConfiguration.ConfigDirPath);
				}
			}
		}
	}
}
