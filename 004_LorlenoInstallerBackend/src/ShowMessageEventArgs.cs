/*
 * Carries a question for the host: the text and caption to show, and a callback that takes the
 * user's answer and returns whether to go on.
 */
using System;

namespace Lorleno.Installer.Backend
{
	public class ShowMessageEventArgs : EventArgs
	{
		public ShowMessageEventArgs(string text, string caption, Func<bool, bool> callback)
		{
			Text = text;
			Caption = caption;
			Callback = callback;
		}

		public Func<bool, bool> Callback { get; private set; }
		public string Caption { get; private set; }
		public string Text { get; private set; }
	}
}
