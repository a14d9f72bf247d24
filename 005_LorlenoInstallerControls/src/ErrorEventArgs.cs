/*
 * Carries an error message as event data; ErrorText stays settable after construction.
 */
using System;

namespace Lorleno.Installer.Controls
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string text)
        {
            ErrorText = text;
        }

        public string ErrorText { get; set; }
    }
}
