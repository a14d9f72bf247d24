namespace Lorleno.Common
{
	/// <summary>
	/// Event handler typed by its sender and its arguments.
	/// </summary>
	public delegate void CustomEventHandler<in TSender, in TArgs>(TSender sender, TArgs args);

	public static class CustomEventHandlerExtensions
	{
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		public static void Raise<TSender, TArgs>(this CustomEventHandler<TSender, TArgs> handler, TSender sender, TArgs args)
		{
			handler?.Invoke(sender, args);
		}
	}
}
