using System;
using System.Security.Cryptography;
using System.Text;

namespace Lorleno.Common.Helpers
{
	/// <summary>
	/// The user's password never travels: the server gets a hash of the password's GUID salted
	/// with a fresh salt.
	/// </summary>
	public static class AuthHelper
	{
		private const string SaltChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		public static string CreateSalt(int length)
		{
			var bytes = new byte[length];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}

			var salt = new StringBuilder(length);
			foreach (var b in bytes)
			{
				salt.Append(SaltChars[b % SaltChars.Length]);
			}

			return salt.ToString();
		}

		/// <summary>
		/// The MD5 of the UTF-8 password read as a GUID, so the same password always gives the same
		/// GUID.
		/// </summary>
		public static Guid GetPasswordGuid(string password)
		{
			using (var md5 = MD5.Create())
			{
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
			}
		}

		/// <summary>
		/// Base64 of the SHA-256 of the GUID's text followed by the salt.
		/// </summary>
		public static string GetPasswordHash(Guid passwordGuid, string salt)
		{
			using (var sha = SHA256.Create())
			{
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(passwordGuid.ToString("N") + salt)));
			}
		}
	}
}
