using System;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Sdk
{
    /// <summary>
    /// The LORLENO service at its API's base address; every request carries the agent's token.
    /// </summary>
    public class Api
    {
        public Api(Uri uri, string token)
        {
            Uri = uri;
            // A system id of 0 keeps the X-System header off: the token names the system.
            HttpHelper = new HttpHelper(token, 0);
        }

        public Uri Uri { get; private set; }

        public HttpHelper HttpHelper { get; private set; }
    }
}
