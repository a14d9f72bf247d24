using System.ComponentModel;

namespace Lorleno.Installer.Backend.Steps
{
	/// <summary>
	/// One page of the wizard; Parent is its view.
	/// </summary>
	public interface IStep : INotifyPropertyChanged
	{
		string Name { get; }

		string Title { get; }

		IStepControl Parent { get; set; }

		bool CanBack { get; }

		bool CanNext { get; }

		bool IsActionStep { get; }

		bool IsInstallStep { get; }

		bool IsFinalStep { get; }

		bool IsFirstStep { get; }

		string InstallText { get; }

		bool IsBusy { get; set; }

		/// <summary>
		/// False keeps the current step.
		/// </summary>
		bool OnActivate();

		bool OnDeactivate();
	}
}
