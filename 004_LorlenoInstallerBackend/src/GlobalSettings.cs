/*
 * Exposes one global flag, IsSaaS, which always reads true.
 */
namespace Lorleno.Installer.Backend
{
	public static class GlobalSettings
	{
		public static bool IsSaaS
		{
			get { return true; }
		}
	}
}
