/*
 * Entry point: /install registers the service, /console runs the agent in this process, and
 * anything else hands it to the service controller.
 */
using System.Configuration.Install;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Collections;
using System.Threading;

namespace Lorleno.BizTalk.Agent
{
	static class Program
	{
		private static void InstallService()
		{
			using (var installer = new ProjectInstaller())
			{
				// The assemblypath argument tells the installers which executable the service
				// runs.
				installer.Context = new InstallContext(string.Empty,
					new []
					{
						string.Format(
							"/assemblypath={0}", 
							Assembly.GetExecutingAssembly().Location)
					});

				installer.Install(new Hashtable());
			}
		}

		static void Main(string[] args)
		{
			if (args.Length >= 1 && args[0] == "/install")
			{
				InstallService();
			}
			else
			{
				var service = new LorlenoAgent();
				if (args.FirstOrDefault() == "/console")
				{
					service.Start();
					// The agent's work runs off this thread, so the main thread just blocks to
					// keep the process alive.
					Thread.Sleep(Timeout.Infinite);
				}
				else
				{
					ServiceBase.Run(service);
				}
			}
		}
	}
}
