using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Lorleno.Common.Configuration
{
	/// <summary>
	/// A secret kept encrypted for this machine (DPAPI, machine scope). It serialises as the Base64
	/// of the encrypted bytes, so a configuration file never holds it in plain text.
	/// </summary>
	public class SecurePassword
	{
		[XmlText]
		public string EncryptedValue { get; set; }

		/// <summary>
		/// Null until a value is set.
		/// </summary>
		public string GetValue()
		{
			if (EncryptedValue == null)
			{
				return null;
			}

			var bytes = ProtectedData.Unprotect(Convert.FromBase64String(EncryptedValue), null, DataProtectionScope.LocalMachine);
			return Encoding.UTF8.GetString(bytes);
		}

		public void SetValue(string value)
		{
			EncryptedValue = value == null
				? null
				: Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.LocalMachine));
		}
	}
}
