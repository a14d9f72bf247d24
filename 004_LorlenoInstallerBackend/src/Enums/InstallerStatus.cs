/*
 * Four progress states, running from not started to completed or failed.
 */
namespace Lorleno.Installer.Backend.Enums
{
	public enum InstallerStatus
	{
		NotStarted,
		InProgress,
		Completed,
		Failed
	}
}
