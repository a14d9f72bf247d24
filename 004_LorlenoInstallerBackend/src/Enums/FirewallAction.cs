namespace Lorleno.Installer.Backend.Enums
{
	/// <summary>
	/// Written lower-case into netsh's action= argument.
	/// </summary>
	public enum FirewallAction
	{
		Allow,
		Block
	}
}
