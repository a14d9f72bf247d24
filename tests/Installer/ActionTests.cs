/*
 * Exercises installer actions in a temp folder that the constructor creates and Dispose removes;
 * xUnit makes a new instance, and so a new folder, for each test. The actions covered copy files,
 * delete folders, unzip a resource and register the application in the registry. Most tests run
 * Action, check the file system, then run Rollback and check it again. Inversion of an action is
 * checked on its own.
 */
using System;
using System.IO;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Enums;
using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.InstallerActions;
using Xunit;

namespace Lorleno.Tests.Installer
{
	public class ActionTests : IDisposable
	{
		private readonly string _root = Path.Combine(Path.GetTempPath(), "lorleno-" + Guid.NewGuid().ToString("N"));

		public ActionTests()
		{
			Directory.CreateDirectory(_root);
		}

		public void Dispose()
		{
			FileSystemHelper.DeleteDirectory(_root);
		}

		[Fact]
		public void InvertSwapsActionAndNamesAndUnwrapsTwice()
		{
			var copy = new CopyFileAction("a.txt", "b.txt");
			// The inverse's name describes removing the file while InvertedName keeps the copy's
			// name. Inverting again returns the same action object, not a new wrapper.
			var inverse = copy.Invert();

			Assert.Equal("Removing a.txt", inverse.Name);
			Assert.Equal("Copying a.txt", ((InverseAction<CopyFileAction>)inverse).InvertedName);
			Assert.Same(copy, ((InverseAction<CopyFileAction>)inverse).Invert());
		}

		[Fact]
		public void CopyFileCopiesAndRollbackRemoves()
		{
			var source = Path.Combine(_root, "setup.exe");
			var destination = Path.Combine(_root, "uninstaller.exe");
			File.WriteAllText(source, "x");
			var action = new CopyFileAction(source, destination);

			action.Action();
			Assert.Equal(InstallerStatus.Completed, action.Status);
			Assert.Equal("x", File.ReadAllText(destination));

			action.Rollback();
			Assert.False(File.Exists(destination));
		}

		[Fact]
		public void FailingActionKeepsReasonAndUndoesNothing()
		{
			// The source does not exist. Action is expected to store the exception in
			// FailureReason instead of throwing, and Status stays NotStarted.
			var action = new CopyFileAction(Path.Combine(_root, "missing"), Path.Combine(_root, "b"));

			action.Action();

			Assert.IsType<FileNotFoundException>(action.FailureReason);
			Assert.Equal(InstallerStatus.NotStarted, action.Status);
		}

		[Fact]
		public void DeleteFolderRollbackRestoresTheFolder()
		{
			var folder = Path.Combine(_root, "Agent");
			Directory.CreateDirectory(Path.Combine(folder, "bin"));
			File.WriteAllText(Path.Combine(folder, "bin", "agent.txt"), "agent");
			var action = new DeleteFolderAction(folder);

			// Rollback is expected to restore the nested file with its content, not just an empty
			// folder.
			action.Action();
			Assert.False(Directory.Exists(folder));

			action.Rollback();
			Assert.Equal("agent", File.ReadAllText(Path.Combine(folder, "bin", "agent.txt")));
		}

		[Fact]
		public void DeleteFolderIfEmptyKeepsAFolderWithContent()
		{
			var full = Path.Combine(_root, "full");
			var empty = Path.Combine(_root, "empty");
			Directory.CreateDirectory(full);
			File.WriteAllText(Path.Combine(full, "f"), "");
			Directory.CreateDirectory(empty);

			// The folder holding a file is left in place and only the empty one is removed. Its
			// rollback then recreates it.
			new DeleteFolderIfEmptyAction(full).Action();
			var deleteEmpty = new DeleteFolderIfEmptyAction(empty);
			deleteEmpty.Action();

			Assert.True(Directory.Exists(full));
			Assert.False(Directory.Exists(empty));
			deleteEmpty.Rollback();
			Assert.True(Directory.Exists(empty));
		}

		[Fact]
		public void UnzipExtractsTheEmbeddedZipAndRollbackRemovesIt()
		{
			var destination = Path.Combine(_root, "BizTalk Agent");
			// agent.zip is read from this test assembly's resources.
			var action = new UnzipAction(typeof(ActionTests).Assembly, "agent.zip", destination);

			action.Action();
			Assert.Null(action.FailureReason);
			// Both the nested lib folder and the top-level readme must be extracted under the
			// destination.
			Assert.Equal("agent\n", File.ReadAllText(Path.Combine(destination, "lib", "agent.txt")));
			Assert.True(File.Exists(Path.Combine(destination, "readme.txt")));

			action.Rollback();
			Assert.False(Directory.Exists(destination));
		}

		[Fact]
		public void RegistryRegistersOnceAndUnregisters()
		{
			// Windows always has the key; a fresh registry under Mono does not.
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall").Dispose();
			// Mono's registry lower-cases key names, so the name is lower case already.
			var name = "lorleno test " + Guid.NewGuid().ToString("N");
			try
			{
				// The four-part version is expected to be stored as major.minor.build only, so
				// reading it back gives 5.0.0.
				RegistryHelper.RegisterApplication(name, @"C:\Agent\uninstaller.exe", @"C:\Agent", new Version(5, 0, 0, 13));
				Assert.Equal(new Version(5, 0, 0), RegistryHelper.GetAppVersion(name));

				// A second registration under the same name must fail with a message saying the
				// application is already installed.
				var duplicate = Assert.Throws<Exception>(() => RegistryHelper.RegisterApplication(name, "u", "i", new Version(1, 0, 0)));
				Assert.Contains("already installed", duplicate.Message);
			}
			finally
			{
				// Unregistering in finally stops a failed assertion from leaving the key behind.
				// Afterwards, reading the version must throw.
				RegistryHelper.UnregisterApplication(name);
			}

			Assert.Throws<Exception>(() => RegistryHelper.GetAppVersion(name));
		}
	}
}
