namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// Asks the user a question; true when the user agrees.
	/// </summary>
	public interface IMessageHost
	{
		bool ShowMessage(string text, string caption);
	}
}
