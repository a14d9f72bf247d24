using System;

namespace Lorleno.Common.Management
{
	/// <summary>
	/// What a signed license key carries.
	/// </summary>
	public class LicenseKey
	{
		public string Customer { get; set; }

		public DateTime ExpirationDate { get; set; }
	}
}
