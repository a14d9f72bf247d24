/*
 * Step before installation. It edits the LORLENO account in the shared InstallationData, checks
 * that account against the server's api/auth endpoint and hands out the requirement list. The
 * constructor fetches that list once from the given selector.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.Models;

namespace Lorleno.Installer.Backend.Steps
{
	public class PreinstallStep : Step
	{
		private readonly InstallationData _installationData;
		private readonly IEnumerable<IRequirement> _requirements;

		public PreinstallStep(InstallationData installationData, Func<IEnumerable<IRequirement>> requirementSelector)
		{
			_installationData = installationData;
			_requirements = requirementSelector();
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

		public override bool CanBack
		{
			get { return false; }
		}

		public override string Name
		{
			get { return "PRE INSTALL"; }
		}

		public string RequiredSpace
		{
			// A fixed figure formatted with at most two decimals: 5.732 shows as "5.73", with the
			// current culture's decimal separator.
			get { return 5.732.ToString("0.##"); }
		}

		public bool CheckUser()
		{
			object result;
			try
			{
				var authUrl = new Uri(new Uri(_installationData.ServerAddress), "api/auth");
				var client = new HttpHelper(LorlenoAccountName, LorlenoAccountPassword, -1);
				result = client.Get<object>(authUrl);
			}
			catch (WebException e)
			{
				// A 401 response means bad credentials. Any other web failure, or one with no HTTP
				// response, reads as an unavailable server.
				var response = e.Response as HttpWebResponse;
				throw new Exception(response != null && response.StatusCode == HttpStatusCode.Unauthorized
					                    ? "User name or password is wrong."
					                    : "Server is unavailable now. Try to repeat installation later.");
			}
			catch
			{
				throw new Exception("Server is unavailable now. Try to repeat installation later.");
			}

			// Returns false when the request succeeded but produced no object.
			return ( result != null );
		}

		public IEnumerable<IRequirement> GetRequirements()
		{
			return _requirements;
		}
	}
}
