using System;
using Lorleno.Installer.Backend.Enums;

namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// One step that InstallerScheduler runs and rolls back.
	/// </summary>
	public interface IInstallerAction
	{
		event EventHandler<ShowMessageEventArgs> ShowMessage;

		string Name { get; }

		InstallerStatus Status { get; set; }

		Exception FailureReason { get; set; }

		void Action();

		void Rollback();
	}
}
