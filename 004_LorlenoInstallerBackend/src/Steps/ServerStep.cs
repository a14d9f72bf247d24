/*
 * Step that edits the server address and LORLENO account held in the shared InstallationData and
 * checks the pair against the server's api/auth endpoint. The address and credentials must be set
 * before CheckUser is called.
 */
using System;
using System.Net;
using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend.Steps
{
	public class ServerStep : Step
	{
		private readonly InstallationData _installationData;

		public ServerStep(InstallationData installationData)
		{
			_installationData = installationData;
		}

		public override string Name
		{
			get { return "SERVER"; }
		}

		public string LorlenoAccountName
		{
			get { return _installationData.LorlenoUser.UserName; }
			set { _installationData.LorlenoUser.UserName = value; }
		}

		public string LorlenoAccountPassword
		{
			get { return _installationData.LorlenoUser.Password.GetValue(); }
			set { _installationData.LorlenoUser.Password.SetValue(value); }
		}

		/// <summary>
		/// Returns null when api/auth answers with a body. Failures come back as an Error on
		/// LorlenoAccountName instead of an exception.
		/// </summary>
		public Error CheckUser()
		{
			object result;
			try
			{
				// A ServerName that is not an absolute URI makes the Uri constructor throw, and
				// the general catch turns that into the unavailable-server error.
				var authUrl = new Uri(new Uri(_installationData.ServerAddress), "api/auth");
				var client = new HttpHelper(LorlenoAccountName, LorlenoAccountPassword, -1);
				result = client.Get<object>(authUrl);
			}
			catch (WebException e)
			{
				// Only a 401 response is reported as wrong credentials. A timeout or refused
				// connection carries no HTTP response, so it falls to the other message.
				var response = e.Response as HttpWebResponse;
				return new Error("LorlenoAccountName", response != null && response.StatusCode == HttpStatusCode.Unauthorized
					                                    ? "User name or password is wrong."
					                                    : "Server is unavailable now. Try to repeat installation later.");
			}
			catch
			{
				return new Error("LorlenoAccountName", "Server is unavailable now. Try to repeat installation later.");
			}

			if (result != null)
			{
				return null;
			}

			// A successful request with a null body is treated as an unknown user.
			return new Error("LorlenoAccountName", "User not found.");
		}

		public string ServerName
		{
			get { return _installationData.ServerAddress; }
			set { _installationData.ServerAddress = value; }
		}
	}
}
