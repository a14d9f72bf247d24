using System;
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Helpers;
using Lorleno.Installer.Backend.Models;
using Environment = Lorleno.Installer.Backend.Models.Environment;

namespace Lorleno.Installer.Backend.Steps
{
	public class EnvironmentStep : Step
	{
		private readonly InstallationData _installationData;
		private HttpHelper _client;

		public EnvironmentStep(InstallationData installationData)
		{
			_installationData = installationData;
		}

		public Environment Environment
		{
			get { return _installationData.Environment; }
			set { _installationData.Environment = value; }
		}

		public override string Name
		{
			get { return "ENVIRONMENT"; }
		}

		/// <summary>
		/// Queries api/environments with the LORLENO user's credentials. ServerAddress must be an
		/// absolute URI, or the Uri constructor throws.
		/// </summary>
		public Environment[] GetEnvironments()
		{
			_client = new HttpHelper(_installationData.LorlenoUser.UserName, _installationData.LorlenoUser.Password.GetValue(), -1);
			// Relative resolution replaces the last path segment: a base ending in "/app" loses
			// "app" unless it ends with a slash.
			var url = new Uri(new Uri(_installationData.ServerAddress), "api/environments");
			// Name maps to DomainName, DisplayName to Name, and Id to GroupId.
			return _client.Get<EnvironmentModel[]>(url)
			              .SelectArray(em => new Environment
				                                {
					                                DomainName = em.Name,
					                                Name = em.DisplayName,
					                                GroupId = em.Id,
					                                TimeZoneId = em.TimeZoneId
				                                });
		}

		/// <summary>
		/// A new environment, one without an id, is created on the service under the same mapping,
		/// and keeps the Id that the service returns. Runs after GetEnvironments.
		/// </summary>
		public void CreateEnvironment()
		{
			if (Environment?.GroupId != Guid.Empty)
			{
				return;
			}

			var url = new Uri(new Uri(_installationData.ServerAddress), "api/environments");
			var model = new EnvironmentModel { Name = Environment.DomainName, DisplayName = Environment.Name, TimeZoneId = Environment.TimeZoneId };
			Environment.GroupId = _client.Post(url, model, JsonHelper.Deserialize<EnvironmentModel>).Id;
		}

		public class EnvironmentModel
		{
			public string DisplayName { get; set; }
			public Guid Id { get; set; }
			public string Name { get; set; }
			public string TimeZoneId { get; set; }
		}
	}
}
