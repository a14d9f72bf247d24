using System;
using Lorleno.Common.Management;

namespace Lorleno.Common.Helpers
{
	public static class LicenseKeyExtensions
	{
		/// <summary>
		/// A license is valid until its expiration date has passed.
		/// </summary>
		public static bool IsValid(this LicenseKey license)
		{
			return license.ExpirationDate > DateTime.UtcNow;
		}
	}
}
