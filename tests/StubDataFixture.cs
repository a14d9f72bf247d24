/*
 * Creates a uniquely named temp folder path and runs the make-databases script from the solution
 * root to fill it. A nonzero exit code fails the fixture. The folder is then published through the
 * LORLENO_STUB_DATA environment variable, and Dispose deletes it with everything inside.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Lorleno.Tests
{
	/// <summary>
	/// Makes a fresh copy of the stand-in databases for the tests of one collection and points the
	/// stand-ins at it.
	/// </summary>
	public class StubDataFixture : IDisposable
	{
		public StubDataFixture()
		{
			Folder = Path.Combine(Path.GetTempPath(), "lorleno-test-" + Guid.NewGuid().ToString("N"));
			var root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test output folder until it finds Lorleno.sln, because the script
			// path is relative to that root.
			while (!File.Exists(Path.Combine(root, "Lorleno.sln")))
			{
				root = Path.GetDirectoryName(root);
			}

			using (var make = Process.Start(new ProcessStartInfo("bash", $"stubs/data/make-databases.sh \"{Folder}\"") { WorkingDirectory = root, UseShellExecute = false }))
			{
				make.WaitForExit();
				Assert.Equal(0, make.ExitCode);
			}

			Environment.SetEnvironmentVariable("LORLENO_STUB_DATA", Folder);
		}

		public string Folder { get; }

		public string MgmtConnectionString => "Data Source=" + Environment.MachineName + ";Initial Catalog=BizTalkMgmtDb;Integrated Security=True";

		public void Dispose()
		{
			Directory.Delete(Folder, true);
		}
	}

	/// <summary>
	/// Every test class in the "stub data" collection shares one StubDataFixture and one
	/// ServerFixture.
	/// </summary>
	[CollectionDefinition("stub data")]
	public class StubDataCollection : ICollectionFixture<StubDataFixture>, ICollectionFixture<ServerFixture>
	{
	}
}
