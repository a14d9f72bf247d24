namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// A condition shown before installing: passed (true), failed (false) or unknown (null).
	/// </summary>
	public interface IRequirement
	{
		string Text { get; }

		bool? Status { get; }
	}
}
