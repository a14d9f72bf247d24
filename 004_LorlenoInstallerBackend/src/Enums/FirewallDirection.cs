namespace Lorleno.Installer.Backend.Enums
{
	/// <summary>
	/// Written lower-case into netsh's dir= argument.
	/// </summary>
	public enum FirewallDirection
	{
		In,
		Out
	}
}
