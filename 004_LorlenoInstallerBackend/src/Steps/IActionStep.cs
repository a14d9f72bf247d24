namespace Lorleno.Installer.Backend.Steps
{
	/// <summary>
	/// A step that runs a scheduler of actions: InitScheduler, then Action; Rollback undoes them.
	/// </summary>
	public interface IActionStep : IStep
	{
		string ActionName { get; }

		InstallerScheduler Scheduler { get; }

		int TotalCount { get; }

		void InitScheduler();

		void Action();

		void Rollback();

		IStep GetCompleteStep();
	}
}
