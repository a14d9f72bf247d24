/*
 * Switches the calling thread to another Windows account and back. RunAs builds a context and
 * calls Enter. Enter logs the user on through LogonUser as a batch logon, wraps the token in a
 * WindowsIdentity and impersonates it. Leave undoes the impersonation and closes the token.
 * Dispose, which the finalizer also calls, runs Leave once, so a using block ends the
 * impersonation. None hands out one shared context whose members do nothing, for callers that need
 * no switch.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using Lorleno.Common.Configuration;

namespace Lorleno.Installer.Backend
{
	public class ImpersonationContext : IImpersonationContext
	{
		private const int Logon32LogonBatch = 4;
		private const int Logon32ProviderDefault = 0;

		private static readonly IImpersonationContext NoneContext = new NoImpersonationContext();
		private readonly string _domain;
		private readonly string _password;
		private readonly string _userName;
		private WindowsImpersonationContext _context;
		private bool _isDisposed;
		private IntPtr _token;

		public ImpersonationContext(string domain, string userName, string password)
		{
			_domain = domain;
			_userName = userName;
			_password = password;
		}

		~ImpersonationContext()
		{
			Dispose();
		}

		public static IImpersonationContext None
		{
			get { return NoneContext; }
		}

		protected bool IsInContext
		{
			get { return _context != null; }
		}

		public static ImpersonationContext RunAs(AccountSettings accountSettings)
		{
			return RunAs(accountSettings.Domain, accountSettings.User, accountSettings.Password.GetValue());
		}

		public static ImpersonationContext RunAs(string domain, string userName, string password)
		{
			var context = new ImpersonationContext(domain, userName, password);
			context.Enter();
			return context;
		}

		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}

			Leave();
			_isDisposed = true;
			GC.SuppressFinalize(this);
		}

		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		public void Enter()
		{
			// A second Enter while already impersonating does nothing, so the first token and
			// context are not overwritten.
			if (IsInContext)
			{
				return;
			}

			_token = IntPtr.Zero;
			// SetLastError is true on the import, so on failure Marshal.GetLastWin32Error returns
			// LogonUser's error code, which becomes the Win32Exception.
			if (!LogonUser(_userName, _domain, _password, Logon32LogonBatch, Logon32ProviderDefault, ref _token))
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}

			var newId = new WindowsIdentity(_token);
			_context = newId.Impersonate();
		}

		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		public void Leave()
		{
			if (!IsInContext)
			{
				return;
			}

			// Undo runs before the token handle is closed. Clearing _context afterwards makes
			// IsInContext read false, so a later Enter logs on again instead of returning early.
			_context.Undo();
			if (_token != IntPtr.Zero)
			{
				CloseHandle(_token);
			}

			_context = null;
		}

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool LogonUser(String lpszUsername, String lpszDomain, String lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern bool CloseHandle(IntPtr handle);

		private class NoImpersonationContext : IImpersonationContext
		{
			public void Dispose()
			{}

			public void Enter()
			{}

			public void Leave()
			{}
		}
	}
}
