namespace Lorleno.Installer.Backend.InstallerActions
{
	/// <summary>
	/// An action that can also run backwards, under its inverted name.
	/// </summary>
	public interface IInvertableAction
	{
		string Name { get; }

		string InvertedName { get; }
	}
}
