/*
 * Passes only on Windows versions above XP; XP itself fails because the comparison is strict.
 */
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Backend.Requirements
{
	public class WindowsRequirement : IRequirement
	{
		public bool? Status
		{
			get
			{
				return (CommonHelper.GetWindowsVersion() > WindowsHelper.WindowsVersion.Xp);
			}
		}

		public string Text
		{
			get { return "Supported OS"; }
		}
	}
}
