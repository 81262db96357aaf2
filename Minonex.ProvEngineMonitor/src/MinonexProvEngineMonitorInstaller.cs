using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;

namespace Minonex.ProvEngineMonitor
{
	/// <summary>
	/// Installer for the ProvEngineMonitorService
	/// </summary>
	[RunInstaller(true)]
	public class MinonexProvEngineMonitorInstaller : Installer
	{
		/// <summary>
		/// Constructor, which will create the service and
		/// the ProvEngineMonitorInstaller
		/// </summary>
		public MinonexProvEngineMonitorInstaller()
		{
			// Create the process and service installers
			//
			var processInstaller = new ServiceProcessInstaller();
			var serviceInstaller = new ServiceInstaller();

			// Service will run under the SYSTEM account ( actually allays runs under System account )
			processInstaller.Account = ServiceAccount.LocalSystem;

			// The service is installed disabled
			serviceInstaller.StartType = ServiceStartMode.Disabled;

			// Name the service
			serviceInstaller.ServiceName = "MinonexProvEngineMonitor";

			// Add the installers
			Installers.Add(serviceInstaller);
			// The name set above must equal ServiceName in
			// MinonexProvEngineMonitor.InitializeComponent, or the installed service and the
			// running one will not match. As installed, the service runs as LocalSystem, with
			// start type Disabled, so it must be enabled before it can start.
			Installers.Add(processInstaller);
		}

		private void processInstaller_AfterInstall(object sender, InstallEventArgs e)
		{
			var controller = new ServiceController("MinonexProvEngineMonitor");
			controller.Start();
			controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
			controller.Close();
		}

	}
}
