using System;

namespace Lorleno.Installer.Backend
{
	/// <summary>
	/// Runs code as another user between Enter and Leave.
	/// </summary>
	public interface IImpersonationContext : IDisposable
	{
		void Enter();

		void Leave();
	}
}
