/*
 * Provides null-conditional invoke helpers for EventHandler, its generic form and
 * PropertyChangedEventHandler; the one-argument overload forwards EventArgs.Empty to the
 * two-argument one.
 */
using System;
using System.ComponentModel;

namespace Lorleno.Common.Helpers
{
	/// <summary>
	/// Raising an event with no handler attached does nothing.
	/// </summary>
	public static class EventHelper
	{
		public static void Raise(this EventHandler handler, object sender)
		{
			// Calling an extension on a null delegate is allowed, because the null check happens
			// in the overload this reaches.
			handler.Raise(sender, EventArgs.Empty);
		}

		public static void Raise(this EventHandler handler, object sender, EventArgs args)
		{
			handler?.Invoke(sender, args);
		}

		public static void Raise<T>(this EventHandler<T> handler, object sender, T args)
		{
			handler?.Invoke(sender, args);
		}

		public static void Raise(this PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs args)
		{
			handler?.Invoke(sender, args);
		}
	}
}
