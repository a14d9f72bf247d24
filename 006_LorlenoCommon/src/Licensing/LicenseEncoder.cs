using System;
using System.Security.Cryptography;
using System.Text;
using Lorleno.Common.Helpers;
using Lorleno.Common.Management;

namespace Lorleno.Common.Licensing
{
	/// <summary>
	/// Reads license keys signed by the vendor's private key. A key is the Base64 of its JSON
	/// payload and the Base64 of the payload's RSA SHA-256 signature, joined by a dot.
	/// </summary>
	public class LicenseEncoder : IDisposable
	{
		private readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider();

		/// <summary>
		/// The public key in the XML form of RSA.ToXmlString.
		/// </summary>
		public LicenseEncoder(string publicKey)
		{
			_rsa.FromXmlString(publicKey);
		}

		/// <summary>
		/// Returns null when the key is malformed or its signature does not verify.
		/// </summary>
		public LicenseKey Decode(string key)
		{
			try
			{
				var parts = key.Split('.');
				if (parts.Length != 2)
				{
					return null;
				}

				var payload = Convert.FromBase64String(parts[0]);
				var signature = Convert.FromBase64String(parts[1]);
				if (!_rsa.VerifyData(payload, CryptoConfig.MapNameToOID("SHA256"), signature))
				{
					return null;
				}

				return JsonHelper.Deserialize<LicenseKey>(Encoding.UTF8.GetString(payload));
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void Dispose()
		{
			_rsa.Dispose();
		}
	}
}
