namespace Lorleno.Common.Helpers
{
	public static class StringHelper
	{
		/// <summary>
		/// Doubles the braces, so the text passes through string.Format unchanged.
		/// </summary>
		public static string EscapeFormatting(this string text)
		{
			return text?.Replace("{", "{{").Replace("}", "}}");
		}
	}
}
