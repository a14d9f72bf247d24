/*
 * Final wizard step that shows a result text and the actions that failed; Back and Next are both
 * disabled.
 */
using System.Collections.Generic;
using Lorleno.Installer.Backend;

namespace Lorleno.Installer.Backend.Steps
{
	public class CompleteStep : Step
	{
		public CompleteStep(string text, IEnumerable<IInstallerAction> errors)
		{
			Text = text;
			Errors = errors;
		}

		public string Text { get; private set; }

		public IEnumerable<IInstallerAction> Errors { get; private set; }

		public override bool CanBack
		{
			get { return false; }
		}

		public override bool CanNext
		{
			get { return false; }
		}

		public override string Name
		{
			get { return ""; }
		}

		public override bool IsFinalStep
		{
			get { return true; }
		}

		/// <summary>
		/// Pairs an error name with its description.
		/// </summary>
		private class ActionError
		{
			public ActionError(string name, string description)
			{
				Name = name;
				Description = description;
			}

			public string Name { get; private set; }
			public string Description { get; private set; }
		}
	}
}
