/*
 * Starts LorlenoServer.exe under mono on a loopback port, then collects its standard output lines
 * on a background thread until the stream ends. The port comes from briefly binding a listener to
 * port 0 and releasing it. The first output line is read and dropped, which also blocks the
 * constructor until the server prints something. Lines returns a snapshot and Dispose kills the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lorleno.Tests
{
	/// <summary>
	/// Runs the LORLENO service stand-in on a free loopback port and keeps the lines it prints.
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		private readonly Process _server;
		private readonly List<string> _lines = new List<string>();

		public ServerFixture()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LorlenoServer.exe");
			_server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {port}") { UseShellExecute = false, RedirectStandardOutput = true });
			_server.StandardOutput.ReadLine();
			new Thread(() =>
			{
				string line;
				while ((line = _server.StandardOutput.ReadLine()) != null)
				{
					// The same lock guards Lines, so the reader thread and the tests never touch
					// the list at the same time.
					lock (_lines) _lines.Add(line);
				}
			}) { IsBackground = true }.Start();
			Uri = new Uri($"http://127.0.0.1:{port}/");
		}

		public Uri Uri { get; }

		public string[] Lines
		{
			get { lock (_lines) return _lines.ToArray(); }
		}

		public void Dispose()
		{
			_server.Kill();
		}
	}
}
