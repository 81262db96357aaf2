/*
 * Represents the MSDE server on one host. When Constants.UNIFY_MODE is set, Start and Stop drive
 * the MSSQLSERVER Windows service on Data.ServerName through ServiceManager; otherwise they throw
 * SDPException. VerifyAccessible asks that service for its status and throws unless it is running.
 */
using System;

using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib.Backend;  
using System.ServiceProcess;


namespace Minonex.Services.MSDE.backend
{
	public class MSDEServiceComponentInstance : ServiceComponentInstance
	{
		/// <param name="data"></param>
		public MSDEServiceComponentInstance(ServiceComponentInstanceData data) : base(data)
		{
		}
		
		/// <summary>
		///  Start the msde instance
		/// </summary>
		public override void Start()
		{
			if (Constants.UNIFY_MODE)
			{
				ServiceManager.StartSCMService(Data.ServerName,"MSSQLSERVER",10);
			}
			else
			{
				throw new SDPException("", "MSDE cannot be enabled or disabled");
			}
		}
		
		/// <summary>
		///  Stop the msde instance
		/// </summary>
		public override void Stop()
		{
			if (Constants.UNIFY_MODE)
			{
				ServiceManager.StopSCMService(Data.ServerName,"MSSQLSERVER",10);
			}
			else
			{
				throw new SDPException("", "MSDE cannot be disabled or enabled");
			}
		}
		
		
		/// <summary>
		///  Check if the msde instance is up
		/// </summary>
		public override void VerifyAccessible()
		{
			ServiceController sc = new ServiceController("MSSQLSERVER", Data.ServerName);
			// The status is read once, without waiting, so a service that is starting or paused
			// also counts as not accessible.
			if (sc.Status != ServiceControllerStatus.Running)
			{
				throw new Exception("MSDE service is not running");
			}
		}
	}
}
