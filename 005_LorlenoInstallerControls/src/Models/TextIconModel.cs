namespace Lorleno.Installer.Controls.Models
{
    /// <summary>
    /// A requirement row: its text and whether it passed (true), failed (false) or is unknown (null).
    /// </summary>
    public class TextIconModel
    {
        public TextIconModel(string text, bool? status)
        {
            Text = text;
            Status = status;
        }

        public string Text { get; private set; }

        public bool? Status { get; private set; }

        /// <summary>
        /// The icon shown before the text.
        /// </summary>
        public string Icon
        {
            get { return Status == null ? "?" : Status.Value ? "\u2714" : "\u2716"; }
        }
    }
}
