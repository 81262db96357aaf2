/*
 * Runs as a Windows service whose only work is a background thread that reads a check interval and
 * a hang timeout from the registry, falling back to 60 and 20 seconds. It also builds the path to
 * ProvEngineStatus.exe from the registry. It then loops forever: sleep, run the checker, and if
 * the checker has not exited within the timeout, shut down and start the MinonexProvisionEngine
 * COM+ application through the COMAdmin catalog. Results and failures go to the event log under
 * the ProvEngineMonitor source.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using COMAdmin;
using Microsoft.Win32;

namespace Minonex.ProvEngineMonitor
{
	/// <summary>
	/// Runs ProvEngineStatus.exe every FrequencySec seconds and restarts the
	/// MinonexProvisionEngine COM+ application when the checker outlives the timeout.
	/// </summary>
	public class MinonexProvEngineMonitor : ServiceBase
	{
		/// <summary>
		/// These fallbacks apply when the Monitor key or value is missing or is not stored as an
		/// integer.
		/// </summary>
		private const int DefaultFrequencySec = 60;
		private const int DefaultTimeoutUntilConsiderHungSec = 20;

		#region Ctor and Main thread methods

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by OnStart and cleared by OnStop; the thread body is static and shares no instance
		/// state.
		/// </summary>
		private Thread _serviceThread = null;

		public MinonexProvEngineMonitor()
		{
		   InitializeComponent();
		}

		static void Main()
		{
			var ServicesToRun = new ServiceBase[] { new MinonexProvEngineMonitor() };
			ServiceBase.Run(ServicesToRun);

		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ServiceName = "MinonexProvEngineMonitor";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		protected override void OnStart(string[] args)
		{
			//start the service thread
			var serviceThreadStart = new ThreadStart(ServiceThread);
			_serviceThread = new Thread(serviceThreadStart);
			_serviceThread.Start();

		}

		protected override void OnStop()
		{
			if (_serviceThread != null)
			{
				// Abort is the only way the endless loop in ServiceThread ends.
				_serviceThread.Abort();
				_serviceThread = null;
			}
		}

		#endregion

		#region Service logic and methods

		public static void ServiceThread()
		{
			// Both settings are read once per thread start, so registry changes apply only after
			// the service restarts.
			int sleepTimeSec = FrequencySec();

			int processTime = TimeoutUntilConsiderHungSec();

			// Calculate the path to File for Checking the Status
			string statuscheckerpath;

			try
			{
				// If the Webppliance key or InstallPath is missing, the exception lands here. The
				// thread then ends, and the service keeps running without monitoring.
				statuscheckerpath = GetProvEnginStatusCheckerPath();
			}
			catch (Exception e)
			{
				string error_message = "Unable to start monitoring. Error while retrieving path of ProvEngineStatus.exe. Error : {0}";
				LogError(error_message, e.Message);
				return;
			}

			while (true)
			{
				// Sleeping comes before each check, so with the default the first check runs 60
				// seconds after start.
				Thread.Sleep(TimeSpan.FromSeconds(sleepTimeSec));
				CheckApplication(TimeSpan.FromSeconds(processTime), statuscheckerpath);
			}
		}

		public static void CheckApplication(TimeSpan span, string statucheckerpath)
		{
			try
			{
				// Make this procedures async by running the test application
				// in several seconds, which is enough to handle the request
				// then recover, if the test application process hangs
				var process = new Process();
				process.StartInfo.FileName = statucheckerpath;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				process.Start();
				try
				{
					// A 20 second span becomes 20000 ms. A false result means the checker is still
					// running and is taken as a hung engine.
					if (!process.WaitForExit((int)span.TotalMilliseconds))
					{
						RestartApplication("MinonexProvisionEngine");
					}
				}
				finally
				{
					// Kill runs on every path, exited or not. On an already exited process it
					// throws, and the empty catch hides that.
					try { process.Kill(); }
					catch
					{
					}
				}
			}

			catch (Exception e)
			{
				// A failure to launch the checker, such as a missing file, is only a warning. The
				// loop goes on to the next check.
				string warning_message = "ProvEngineMonitor failed to check status: {0}";
				LogWarning(warning_message, e.Message);
			}
		}

		protected static void RestartApplication(string applicationName)
		{
			string error_message = "Application '{0}' needs to be restarted";
			LogError(error_message, applicationName);

			var catalog = new COMAdminCatalogClass();

			try
			{
				// A failed shutdown is logged, but the start below is still attempted.
				catalog.ShutdownApplication(applicationName);
			}
			catch (Exception e)
			{
				error_message = "Failed to stop application '{0}': {1}";
				LogError(error_message, applicationName, e.Message);
				// continue with start
			}

			try
			{
				catalog.StartApplication(applicationName);
			}
			catch (Exception e)
			{
				error_message = "Failed to start application '{0}': {1}";
				LogError(error_message, applicationName, e.Message);
				// Returning here keeps the success message from being logged after a failed start.
				return;
			}

			string message = "Application '{0}' has been restarted successfully";
			LogInfo(message, applicationName);
		}

		#endregion Service logic

		#region Logging functions

		protected static void LogInfo(string msg, params object[] args)
		{
			// The placeholders in msg must match args, or string.Format throws to the caller.
			var informationMessage = string.Format(msg, args);
			EventLog.WriteEntry("ProvEngineMonitor", informationMessage, EventLogEntryType.Information);
		}

		protected static void LogError(string msg, params object[] args)
		{
			var errorMessage = string.Format(msg, args);
			EventLog.WriteEntry("ProvEngineMonitor", errorMessage, EventLogEntryType.Error);
		}

		protected static void LogWarning(string msg, params object[] args)
		{
			var warningMessage = string.Format(msg, args);
			EventLog.WriteEntry("ProvEngineMonitor", warningMessage, EventLogEntryType.Warning);
		}

		#endregion Logging functions

		#region Methods for retrieving  information from Registry

		// Retrieving the Frequency of testing the system
		public static int FrequencySec()
		{
			try
			{
				RegistryKey localmachine = Registry.LocalMachine;
				localmachine = localmachine.OpenSubKey("SOFTWARE\\MINONEX\\Webppliance\\Monitor");
				// The cast needs a DWORD value. A string value or a missing key throws, and the
				// catch returns the default.
				return (int)(localmachine.GetValue("FrequencySec"));

			}
			catch
			{
				return DefaultFrequencySec;
			}

		}

		// Retrieving the time, after which the system will be considered unresponsive
		public static int TimeoutUntilConsiderHungSec()
		{
			try
			{
				RegistryKey localmachine = Registry.LocalMachine;
				localmachine = localmachine.OpenSubKey("SOFTWARE\\MINONEX\\Webppliance\\Monitor");
				return (int)(localmachine.GetValue("TimeoutUntilConsiderHungSec"));

			}
			catch
			{
				return DefaultTimeoutUntilConsiderHungSec;
			}
		}

		// Calculating the path to the ProvEngineStatus.exe from the InstallPath value in the HKEY_LOCAL_MACHINE
		public static string GetProvEnginStatusCheckerPath()
		{
			RegistryKey localmachine = Registry.LocalMachine;
			localmachine = localmachine.OpenSubKey("SOFTWARE\\MINONEX\\Webppliance");
			// A null InstallPath makes Path.Combine throw. ServiceThread catches that and logs it.
			var minonexInstallPath = (string)(localmachine.GetValue("InstallPath"));

			// Path.Combine rather than a "\" format, so the path holds on Mono's Unix file system too.
			return System.IO.Path.Combine(minonexInstallPath, "pe", "ProvEngine", "provenginestatus", "ProvEngineStatus.exe");
		}
		#endregion Methods for retrieving registry information
	}
}
