namespace Lorleno.Common.Configuration
{
	/// <summary>
	/// A Windows account split into domain and user. A name without a domain belongs to this
	/// machine, ".".
	/// </summary>
	public class AccountSettings
	{
		public AccountSettings()
		{
			Password = new SecurePassword();
		}

		public string Domain { get; set; }

		public string User { get; set; }

		public SecurePassword Password { get; set; }

		public static AccountSettings FromUserName(string userName)
		{
			var index = userName.IndexOf('\\');
			return new AccountSettings
			{
				Domain = index < 0 ? "." : userName.Substring(0, index),
				User = userName.Substring(index + 1)
			};
		}

		public static AccountSettings FromUserName(string userName, string password)
		{
			var settings = FromUserName(userName);
			settings.Password.SetValue(password);
			return settings;
		}

		/// <summary>
		/// DOMAIN\user.
		/// </summary>
		public override string ToString()
		{
			return Domain + "\\" + User;
		}
	}
}
