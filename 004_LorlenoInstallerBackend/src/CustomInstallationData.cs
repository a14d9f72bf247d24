/*
 * Carries a token and a system id; the id reads -1 until one is set.
 */
namespace Lorleno.Installer.Backend
{
	public class CustomInstallationData
	{
		private long _systemId = -1;

		public string Token { get; set; }

		public long SystemId
		{
			get { return _systemId; }
			set { _systemId = value; }
		}
	}
}
