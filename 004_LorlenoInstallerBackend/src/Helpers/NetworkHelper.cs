/*
 * Checks local ports against the machine's active TCP listeners.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace Lorleno.Installer.Backend.Helpers
{
    public static class NetworkHelper
    {
        public static bool CheckPortAvailability(int port)
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().All(listener => listener.Port != port);
        }

        /// <summary>
        /// Returns the first listening port inside firstPort..lastPort inclusive, or null when no
        /// port in that range is in use.
        /// </summary>
        public static int? CheckPortAvailability(int firstPort, int lastPort)
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(l => (int?)l.Port)
                .FirstOrDefault(port => port >= firstPort && port <= lastPort);
        }
    }
}
