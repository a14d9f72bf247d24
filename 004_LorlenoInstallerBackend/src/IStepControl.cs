using System;
using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// The view of one wizard step.
	/// </summary>
	public interface IStepControl
	{
		IStep Step { get; set; }

		bool IsBusy { get; set; }

		/// <summary>
		/// True when the user's input passes validation.
		/// </summary>
		bool IsValid { get; }

		bool ShowStepsList { get; }

		/// <summary>
		/// Runs the action on the view's thread and waits for it.
		/// </summary>
		void Run(Action action);

		void OnActivate();

		/// <summary>
		/// False keeps the wizard on this step.
		/// </summary>
		bool OnDeactivate();
	}
}
