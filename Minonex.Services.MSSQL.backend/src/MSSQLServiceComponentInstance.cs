using System;
using Minonex.Lib.Backend;
using Minonex.WVH;
using ServiceBackendPlugin = Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.MSSQL.backend {
	/// <summary>
	/// MSSqlBackend overrides ServiceComponentInstance class.
	/// </summary>
	public class MSSQLServiceComponentInstance : ServiceBackendPlugin.ServiceComponentInstance {
		/// <summary>
		/// MS SQL Server 2005 Backend constuctor.
		/// </summary>
		/// <param name="data">
		/// Instance of <see cref="ServiceComponentInstanceData"/> class
		/// </param>
		public MSSQLServiceComponentInstance(ServiceComponentInstanceData data) : base(data) {}

		#region Start Service

		/// <summary>
		/// This function starts the MS SQL Server 2005 by interacting with the Server controlling utility.
		/// </summary>
		public override void Start() {
			// Starting is allowed only when Constants.UNIFY_MODE is set; in any other mode the
			// call fails with an SDPException rather than doing nothing.
			if (Constants.UNIFY_MODE) {
				// "MSSQLSERVER" is the service name of the default instance. The service is
				// started on the server named in Data, and 10 is passed through to
				// StartSCMService.
				ServiceManager.StartSCMService(Data.ServerName, "MSSQLSERVER", 10);
			}
			else {
				throw new SDPException("", "Microsoft SQL Server 2005 cannot be enabled or disabled");
			}
		}
				
		#endregion		
		
		
		#region Stop Service
        
		/// <summary>
		/// This function stops the MS SQL Server 2005 by interacting with the Server Controlling utility.
		/// </summary>
		public override void Stop() {
			// This follows the same mode rule as Start, so outside unified mode the service can be
			// neither started nor stopped.
			if (Constants.UNIFY_MODE) {
				ServiceManager.StopSCMService(Data.ServerName, "MSSQLSERVER", 10);
			}
			else {
				throw new SDPException("", "Microsoft SQL Server 2005 cannot be disabled or enabled");
			}
		}
		#endregion

		#region Verify Server accessible function
        /// <summary>
		/// This function checks if the MS SQL Server 2005 is running or not.
		/// </summary>
		public override void VerifyAccessible()
		{
			System.ServiceProcess.ServiceController s = new System.ServiceProcess.ServiceController("MSSQLSERVER",Data.ServerName);
			// Any status other than Running is treated as inaccessible, including StartPending and
			// Paused.
			if(s.Status != System.ServiceProcess.ServiceControllerStatus.Running)
			{
				throw new Exception("Microsoft SQL Server 2005 service is not running");
			}
		}
#endregion
   }
}
