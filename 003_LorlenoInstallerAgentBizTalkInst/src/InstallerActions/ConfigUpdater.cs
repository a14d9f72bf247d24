/*
 * Writes the agent's settings file, default.conf in AgentConfiguration.ConfigDirPath, as one
 * reversible installer step. ActionI ensures the program data directory exists; if it already
 * existed, it first keeps a snapshot of the current file. It then loads the current values through
 * ReadOrCreateConf, replaces them with the server, Windows user, system, token, environment and
 * BizTalk group chosen during installation, and writes them through SaveConfig. RollbackI either
 * saves the snapshot back or removes the directories.
 */
using Lorleno.BizTalk.Agent;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Models;
using System;
using System.IO;
using System.Linq;
using Lorleno.Installer.Controls.Core;
using Environment = System.Environment;

namespace Lorleno.Installer.Agent.BizTalk.InstallerActions
{
	public class ConfigUpdater : InstallerAction
	{
		/// <summary>
		/// Snapshot taken before overwriting; it stays null when the directory was new or the read
		/// failed. RollbackI uses this null to choose deleting over restoring.
		/// </summary>
		private AgentConfiguration _oldConfig;

		private readonly Settings _settings;

		private readonly BizTalkInstallationData _btsData;

		private readonly InstallationData _installationData;

		public ConfigUpdater(BizTalkInstallationData btsData, InstallationData installationData, Settings settings)
		{
			this._btsData = btsData;
			this._installationData = installationData;
			this._settings = settings;
		}

		protected override void ActionI()
		{
			if (!Directory.Exists(this._settings.ProgramDataPath))
			{
				Directory.CreateDirectory(this._settings.ProgramDataPath);
			}
			else
			{
				// A failed read is swallowed, so installation goes on with no snapshot.
				try
				{
					_oldConfig = AgentConfiguration.ReadFromXml(Path.Combine(AgentConfiguration.ConfigDirPath, "default.conf"), null);
				}
				catch
				{
				}
			}

			// Every field that ReadOrCreateConf fills is replaced below. Unlike the snapshot read,
			// this read is not guarded, so its exceptions reach the caller.
			var config = ReadOrCreateConf();
			config.Host = this._installationData.ServerAddress;
			config.UserName = this._installationData.WindowsUser.UserName;
			config.Password = this._installationData.WindowsUser.Password.GetValue();
			config.SystemId = this._btsData.SystemId;
			config.Token = this._btsData.Token;
			config.EnvironmentId = this._installationData.Environment.GroupId;
			config.BizTalkId = BizTalkHelper.GetGroupId(this._btsData.Group);
			config.BizTalkGroupName = this._btsData.Group.Name;
			SaveConfig(config);
		}

		/// <summary>
		/// Without a snapshot, the whole program data directory is deleted, and its parent is
		/// deleted too, but only if nothing is left in it.
		/// </summary>
		protected override void RollbackI()
		{
			try
			{
				if (this._oldConfig != null)
				{
					this._oldConfig.Save();
				}
				else
				{
					Directory.Delete(this._settings.ProgramDataPath, true);
					var parent = Path.GetDirectoryName(this._settings.ProgramDataPath) ?? string.Empty;
					var dirIsEmpty = !Directory.EnumerateFileSystemEntries(parent).Any();
					if (dirIsEmpty)
					{
						Directory.Delete(parent, true);
					}
				}
			}
			catch (Exception e)
			{
				// Failures are rethrown with the original exception kept as the inner exception.
				throw new Exception("Cannot save configuration:" + Environment.NewLine + e.Message, e);
			}
		}

		private static ConfigModel ReadOrCreateConf()
		{
			var configData = AgentConfiguration.ReadFromXml(Path.Combine(AgentConfiguration.ConfigDirPath, "default.conf"), null);
			// When the read returns null, only Host is set, to "localhost".
			return configData == null ? new ConfigModel { Host = "localhost" } : new ConfigModel
			{
				Host = configData.HostName,
				UserName = configData.UserName,
				Password = configData.Password.GetValue(),
				SystemId = configData.SystemId,
				EnvironmentId = configData.EnvironmentId,
				Token = configData.Token.GetValue(),
				BizTalkId = configData.BizTalkId,
				BizTalkGroupName = configData.BizTalkGroupName
			};
		}

		private static void SaveConfig(ConfigModel config)
		{
			try
			{
				var configData = new AgentConfiguration(Path.Combine(AgentConfiguration.ConfigDirPath, "default.conf"))
				{
					HostName = config.Host,
					UserName = config.UserName,
					BizTalkId = config.BizTalkId,
					BizTalkGroupName = config.BizTalkGroupName,
					EnvironmentId = config.EnvironmentId,
					SystemId = config.SystemId
				};
				// Password and Token are set through SetValue rather than assigned directly in the
				// initializer.
				configData.Password.SetValue(config.Password);
				configData.Token.SetValue(config.Token);
				configData.Save();
			}
			catch (Exception e)
			{
				throw new Exception("Cannot save configuration:" + Environment.NewLine + e.Message, e);
			}
		}

		public override string Name => "Configuring the agent";
	}
}
