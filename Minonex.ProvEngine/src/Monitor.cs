using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using Minonex.Lib.Backend;

using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.ProvEngine;
using Minonex.WVH.ServiceBackendPlugin;
using Microsoft.Win32;

////////////////////////////////////////////////////////////////////////////////
// Monitor.cs
//	Monitor class definition.
////////////////////////////////////////////////////////////////////////////////

namespace Minonex.ProvEngine
{

	////////////////////////////////////////////////////////////////////////////
	// class Monitor
	//
	//	This class monitors the service components periodically and records
	//	the level as per constants defined in ServicePluginBase.
	//
	////////////////////////////////////////////////////////////////////////////
	public class Monitor
	{
#region fields
		protected ISPConfigManager cm;
#endregion fields

		public Monitor ( ConfigManager db )
		{
			// Only an ISPConfigManager has the monitor calls this class needs, so any other
			// ConfigManager is rejected.
			if(!(db is ISPConfigManager))
			{
				throw new Exception("Invalid operation");
			}
			cm = (ISPConfigManager)db;
		}

		/*
		 *	A service component instance is created whenever a service instance
		 *	is created. Monitor instances have to be created manually, since
		 *	different backend servers support different service components.
		 *	Ensure to call "CreateMonitorInstances" when creating the service
		 *	component instance.
		 *
		 *	Create on monitor instance for each monitor type
		 */
		public void CreateMonitorInstances(ServiceComponentKey sckey, int sciid)
		{
			// One monitor instance is added per monitor type listed for the component's key;
			// calling this twice for the same instance adds them again.
			MonitorTypeData[] mtdata = cm.ListMonitorTypes(sckey);
			for(int i=0; i<mtdata.Length; i++)
			{
				cm.AddMonitorInstance(mtdata[i].MonitorTypeID.ID,sciid,1);
			}
		}

		/*
		 *	Loop thru all the services and call the MonitorServiceComponentInstance()
		 *	thus getting the levels
		 */
		public void MonitorServiceComponents()
		{
			// search all the service components
			ServiceComponentInstanceData[] scidata = cm.ListServiceComponentInstances(new SearchObject());
			SDPMultipleException me = new SDPMultipleException();

			// for each service component call monitoring
			for(int i=0;i<scidata.Length;i++)
			{
				// One failing instance does not stop the others; all failures are collected and
				// thrown together at the end.
				try
				{
					MonitorServiceComponentInstance(scidata[i]);
				}
				catch (System.Exception e)
				{
					me.AddSuberror(e);
				}
			}
			if ( me.HasSubExns() )
				throw me;
		}

		/*
		 *	This routine checks the EDictionary returned from the backend.
		 *	If any of the monitored items is non-zero, the status is set to true.
		 *	_Potential_ problem: if the Status is set to true and startstop
		 *	is called once more tiem up there, we need to check if that router
		 *	should start, as some monitoring plugins may wait before setting their status
		 */
		protected bool GetInstanceStatus(IServiceComponentInstance sci, EDictionary result)
		{
			bool status = false;
			foreach (string key in result.Keys)
			{
				// Each value is parsed from its string form, so a non-integer value throws and
				// stops the whole instance check. An empty dictionary gives false.
				if(int.Parse(result[key].ToString())!=0)
				{
					status = true;
				}
			}
			return status;
		}

		/*
		 *	go thru the monitoring instances, call monitor on them
		 *	for each result call addMonitoringLog and
		 *	if none were monitored, call startstop(false)
		 *	else call startstop(true)
		 */
		public void MonitorServiceComponentInstance(ServiceComponentInstanceData scdata)
		{
			string[] parameters;

			// list MonitorInstanceData for the service component instance
			MonitorInstanceData[] mdata = cm.ListMonitorInstances(scdata.ServiceComponentInstanceID);
			
			int i=0;
			int nLen = mdata.Length;
			
			// no monitoring instances for this service component
			if(nLen == 0)
			{
				// Without monitor instances the component is neither monitored nor started or
				// stopped.
				return;
			}

			// initialize and populate the string[] with monitor type names
			parameters = new string[nLen];
			for(i=0;i<nLen;i++)
			{
				parameters[i] = mdata[i].Name.ToString();
			}

			// call Monitor
			IServiceComponentInstance sci = SvcManager.GetServiceComponentInstance(scdata);

			EDictionary result = null;
			// The plugin's Monitor call runs under plugin impersonation, which ends when the using
			// block is left.
			using(new PluginImpersonation())
				result = sci.Monitor(parameters);
			// A null result leaves the instance running or stopped as it was and writes no logs.
			if(result==null)
			{
				return;
			}

			// call prov core to start stop the service
			bool status = GetInstanceStatus(sci, result);
			// The start or stop runs before any log is written, so a failure here means no
			// readings are logged for this instance.
			cm.StartStopServiceComponentInstance(scdata.ServiceComponentInstanceID, status);

			// check whether monitor instance name is the same as the key of the monitored dictiotary
			// could not use iterator for dictionaries, hence modified the code.
			ICollection keys = result.Keys;
			for(i=0;i<nLen;i++)
			{
				int value;
				string key = mdata[i].Name.ToString();
				// Only keys that match a monitor instance name are logged; extra keys from the
				// plugin are ignored.
				if (result.ContainsKey(key))
				{
					// The value is parsed from its string form, as in the status check, so any
					// value that parses as an int is accepted.
					value = int.Parse(result[key].ToString());
					cm.AddMonitorLog(mdata[i].MonitorInstanceID.ID, value);
				}
			}
		}

		public static TimeSpan taskInterval
		{
			get
			{
				int hours = 0;
				try
				{
					hours = Convert.ToInt32(RegistryManager.GetValue(Registry.LocalMachine,
							Minonex.WVH.Constants.SDPKEY, "MonitoringInterval"));
				}
				catch
				{
					hours = 1;
				}
				
				// Splits the registry hours into days and hours, e.g. 50 gives 2 days and 2 hours;
				// a missing or unreadable value gives 1 hour.
				int days = hours/24;
				hours -= 24*days;

				return new TimeSpan(days, hours, 0, 0);
			}	// get
		}	// taskInterval

		/*
		 *	Description:
		 *	1. Sleep for the monitoring interval
		 *	2. Get the system time, compare that with the time of the last monitor log
		 *	3. If the monitoring interval has elapsed, monitor all service components
		 *	4. BE WARY OF DEADLOCKS !!! we are using a new provengine and its transactions
		 */
		[Obsolete]
		public static void MonitorThread()
		{
			while(true)
			{
				// The interval is re-read on every pass, so a registry change takes effect after
				// the current sleep.
				TimeSpan ts = taskInterval;
				Trace.WriteLine( "Monitor: sleep for "
								+ ts.Days +
								":" + ts.Hours +
								":" + ts.Minutes +
								":" + ts.Seconds
								);
				
				// check if monitoring is active	
				if ( 0 == ts.Days && 0 == ts.Hours )
				{
					Trace.WriteLine(
						"Monitor: Monitoring will not run as the interval setting was less than the minimum interval of 1 hour");
					return;
				}

				// go to sleep
				Thread.Sleep( ts );
				Trace.WriteLine( "Monitor: Task starting" );

				DBManager db = null;
				ISPConfigManager cm = null;
				try
				{
						// create a new DBManager
						db = new DBManager(MinonexProvengine.sqlserver, Constants.WVHDB);
						// connect to the database so that we can manipulate the database
						db.connect();
						db.beginTransaction();

						// intentionally used ispappadminid this is not earlier global object
						// using which we could call methods
						// get ispappadminid for the CM
						cm = new ISPConfigManager(db,
							MinonexProvengine.ISPDomain, LoginRole.ISPAPPADMIN,
							MinonexProvengine.ISPDomain);

						SearchObject so = new SearchObject();

						// retrieve only one record at a time
						so.Limit = 1;

						// create an appropriate select statement
						// why are we not directly getting the Update locks ??
						// re: to reserve the row or scan the table to validate the where clause for locking
						DataSelect dataSelect = new 
								DataSelect( new DBManager.TableSpec(MonitorTypeData.TABLE_NAME,
													   "(UPDLOCK)"),
							so, typeof(MonitorTypeData));
				
						// execute the statement	
						db.ExecuteBatch(new DBManager.SQLStatement[] {dataSelect});

						//nothing was found that we lock, commit and exit, will continue in the next loop
						if(dataSelect.result.Length == 0)
						{
							// The continue still runs the finally block, so the transaction is
							// committed and the lock released before the next sleep.
							continue;
						}

						// now that the row is locked
						SearchObject sotime = new SearchObject();
						sotime.OrderBy.Add(new SearchOrder("logtime", false));
						sotime.Limit = 1;
				    
						MonitorLogDataList logs = cm.ListMonitorLogs(sotime);

						if(logs.totalCount!=0)
							{
								MonitorLogData thislog = logs.monitorlogs[0];
								DateTime systime = DateTime.Now;

								TimeSpan difftime = systime.Subtract(thislog.LogTime);

						
								Trace.WriteLine("Monitor: Last log done at " + thislog.LogTime.ToLongTimeString());

								//hence we exit this loop, the database lock commits, and waits for the next timeout
								if(difftime.CompareTo(ts) == -1)
								{
									continue;
								}
							}
			
						Trace.WriteLine("Monitor: Getting status ...");

						//otherwise, get all the monitored data 
						Monitor mon = new Monitor(cm);
						mon.MonitorServiceComponents();
					}// try
					catch(SDPException exc)
					{
						if(exc.HasSubExns())
						{
							string exceptionMessage = "";
							foreach(ExceptionDetails details in exc.ExcDetails.suberrors)
							{
								exceptionMessage = exceptionMessage + details.Format + "\n";
							}
							Trace.WriteLine("Monitor: Errors while monitoring: " + exceptionMessage);
						}
						else
						{
							Trace.WriteLine("Monitor: Errors while monitoring: " + exc.Message);
						}
					}
					catch(Exception e)
					{
						Trace.WriteLine("Monitor: Errors while monitoring: " + e.Message);
					}
				finally
				{
					// if the allocation was successful, then commit the database changes
					if(db!=null)
					{
						// This runs on every pass, including continue and error paths, so the lock
						// is always released; cm is only created after db, so it is disposed only
						// when db exists.
						db.commitTransaction();
						if(cm!=null)
							cm.Dispose();	// free up the CM
					}
				}	// finally
			}	// while true
		}	// MonitorThread
	}	// class
}	// namespace
