/*
 * Starts or stops a named service on a given server through a ServiceController, returning at once
 * when it is already in the wanted state and otherwise waiting up to the timeout for the change.
 */
using System;
using System.ServiceProcess;

namespace Minonex.Lib.Backend
{
	/// <summary>Starts and stops Windows services (the service control manager) on a server.</summary>
	public static class ServiceManager
	{
		public static void StartSCMService(string server, string service, int timeoutSeconds)
		{
			using (ServiceController sc = new ServiceController(service, server))
			{
				if (sc.Status == ServiceControllerStatus.Running) return;
				sc.Start();
				// When the timeout passes before the service is running, WaitForStatus throws a
				// timeout exception.
				sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutSeconds));
			}
		}

		public static void StopSCMService(string server, string service, int timeoutSeconds)
		{
			using (ServiceController sc = new ServiceController(service, server))
			{
				if (sc.Status == ServiceControllerStatus.Stopped) return;
				sc.Stop();
				sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeoutSeconds));
			}
		}
	}
}
