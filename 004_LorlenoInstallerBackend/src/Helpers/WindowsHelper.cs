namespace Lorleno.Installer.Backend.Helpers
{
    public static class WindowsHelper
    {
        /// <summary>
        /// Windows versions packed as CommonHelper.GetWindowsVersion packs them: the major version
        /// in the high 16 bits, the minor in the low ones.
        /// </summary>
        public enum WindowsVersion
        {
            /// <summary>Windows XP, 5.1.</summary>
            Xp = (5 << 16) | 1,

            /// <summary>Windows Vista and Server 2008, 6.0: the first with netsh advfirewall.</summary>
            Vista = 6 << 16
        }
    }
}
