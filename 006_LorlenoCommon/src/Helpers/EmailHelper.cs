using System.Text.RegularExpressions;

namespace Lorleno.Common.Helpers
{
	public static class EmailHelper
	{
		private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		/// <summary>
		/// One '@' between a local part and a dotted domain, without white space; null is not valid.
		/// </summary>
		public static bool IsValidEmail(string email)
		{
			return email != null && EmailRegex.IsMatch(email);
		}
	}
}
