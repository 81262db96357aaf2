using System;
using System.Collections;
using System.Diagnostics;
using System.Security.Principal ;
using System.Runtime.Remoting.Services;
using System.Threading;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib.WVH ;


namespace Minonex.ProvEngine
{
	/// <summary>
	/// Usage metering is done by collecting the information for all the service bundle of each site.
	/// After that, the resource manager object needs to be locked down to prevent unintented
	/// modification by any other users or objects. Then the service bundle information is complied
	/// to get top quota propagation to the admin or settings accounts. Finally, a check must be done
	/// to see if any alert threshold is exceeded, and sends out admin email accordingly.
	/// </summary>
	public class UsageMeter
	{
		/// <summary>
		/// Also used as the ActionLog Description, both to find the last run and to record each new
		/// one, so the two must stay equal.
		/// </summary>
		public const string CollectUsageAction = "Collecting usage information";
		

		protected ResellerConfigManager			cm;
		protected Minonex.ResourceManager.ResourceManager		rm;

		/// <summary>
		/// Returns its argument unchanged; message IDs pass through it as they stand.
		/// </summary>
		private string _(string str)
		{
			return str;
		}
		
		protected Hashtable						serviceList = new Hashtable();
		protected Hashtable						serviceComponentList = new Hashtable();
		protected Hashtable						instanceQuotaTypeIds = new Hashtable();

		public UsageMeter(ResellerConfigManager db, Minonex.ResourceManager.ResourceManager r)
		{
			this.cm = db;
			this.rm = r;
		}

		/// <summary>
		/// Keep the serviceList in this class so there will be no need to make
		/// another trip to the database for a SiteService.
		/// </summary>
		protected void PopulateLists()
		{
			// Caches every service and service component by ID; Hashtable.Add throws on a
			// duplicate ID, so this must run only once per instance.
			ServiceInfo[] s = cm.ListServices();
			for(int i = 0; i < s.Length; i++)
			{
				ServiceInfo csvinfo = (ServiceInfo)s[i];
				serviceList.Add(csvinfo.ServiceID.ID, csvinfo);
				foreach(ServiceComponentData sc in s[i].ServiceComponents)
				{
					serviceComponentList.Add(sc.ServiceComponentID.ID, sc);
				}
			}
		}
		
		/// <summary>
		/// Get the information from the service bundle and creates places holders for all the 
		/// quota types in the list of quota groups.
		/// </summary>
		/// <param name="vsinfo">Bundle of service information.</param>
		/// <returns>A utility data structor to be passed to the engine.</returns>
		public QuotaData[] CreateQuotaDataDetailsForVirtualService(Minonex.WVH.VirtualServiceInfo vsinfo)
		{
			// Looks up the cached service, so PopulateLists must have run first; an unknown ID
			// gives null and fails on QuotaGroups.
			ServiceInfo basesinfo = (ServiceInfo)serviceList[((Minonex.WVH.ComponentBundle)vsinfo).ServiceID.ID];
			int quotaGroupsCount = basesinfo.QuotaGroups.Length;
			ArrayList quotaDataList = new ArrayList();
			for (int i = 0; i < quotaGroupsCount; i++)
			{
				QuotaGroupDetails qgd = (QuotaGroupDetails)basesinfo.QuotaGroups[i];
				QuotaGroupData qgData = qgd.quotaGroup;
				QuotaTypeData[] quotaTypes = qgd.quotaTypes;
				for (int j = 0; j < quotaTypes.Length; j++)
				{
					// Adds one empty slot for each quota type in each quota group; the plugin
					// fills usage into these slots later.
					QuotaData qd = new QuotaData();
					qd.quotaGroupId = qgData.id;
					qd.quotaTypeId = quotaTypes[j].id;
					quotaDataList.Add(qd);
				}
			}
			return (QuotaData[])quotaDataList.ToArray(typeof(QuotaData));
		}
		
		/// <summary>
		/// Get the information from the service bundle and creates places holders for all the 
		/// quota types in the list of quota groups.
		/// </summary>
		/// <param name="vsc">Bundle of service component information.</param>
		/// <returns>A utility data structor to be passed to the engine.</returns>
		public QuotaData[] CreateQuotaDataDetailsForVirtualServiceComponent(VirtualServiceComponentData vsc)
		{
			ServiceComponentData sc = (ServiceComponentData)serviceComponentList[vsc.ServiceComponentID.ID];
			ArrayList quotaDataList = new ArrayList();
			for (int j = 0; j < sc.QuotaTypes.Length; j++)
			{
				// The instance quota type is compared case-insensitively and left out of the
				// slots; its lower-cased ID is kept for the threshold check instead.
				if (string.Compare(sc.QuotaTypes[j].id, sc.InstanceQuotaTypeID, true) != 0)
				{
					QuotaData qd = new QuotaData();
					qd.quotaGroupId = sc.QuotaGroupID;
					qd.quotaTypeId = sc.QuotaTypes[j].id;
					quotaDataList.Add(qd);
				}
				else
				{
					string key = sc.InstanceQuotaTypeID.ToLower();
					if (!instanceQuotaTypeIds.ContainsKey(key))
					{
						instanceQuotaTypeIds.Add(key, key);
					}
				}
			}
			return (QuotaData[])quotaDataList.ToArray(typeof(QuotaData));
		}
		
		/// <summary>
		/// Buckets quota data by quota group ID so each group can be written in its own
		/// transaction.
		/// </summary>
		protected void RearrangeQuotaTypes(Hashtable quotaGroupsTable, QuotaData[] q)
		{
			for(int i = 0; i < q.Length; i++)
			{
				string xi = q[i].quotaGroupId;
				if (quotaGroupsTable.ContainsKey(xi))
				{
					ArrayList al = (ArrayList)quotaGroupsTable[xi];
					al.Add(q[i]);
				}
				else
				{
					ArrayList al = new ArrayList();
					al.Add(q[i]);
					quotaGroupsTable.Add(xi, al);
				}
			}
		}

		public void UpdateResourceUsage(SiteData site, QuotaData[] vsQuotas, QuotaData[][] vscQuotas)
		{
			// Need to rearrange the quota types data by quota group.
			Hashtable quotaGroupsTable = new Hashtable();
			RearrangeQuotaTypes(quotaGroupsTable, vsQuotas);			
			// Sweep through the quota types in each site service objects
			for (int i = 0; i < vscQuotas.Length; i++)			
			{				
				RearrangeQuotaTypes(quotaGroupsTable, vscQuotas[i]);			
			}
			// Now split transaction by quota group.
			foreach(string quotaGroupId in quotaGroupsTable.Keys)
			{
				ArrayList allQuotaTypes = (ArrayList)quotaGroupsTable[quotaGroupId];
				try
				{
					// One transaction per quota group; a failure rolls back only that group, and
					// groups already committed stay in place.
					rm.BeginTransaction();
					rm.LockTopRole();
					// R_OVERRIDE replaces the stored usage for the site's role with the freshly
					// collected figures.
					rm.UpdateCapacityUsageNAllocation(new Role(site.RoleID), new QuotaGroup(quotaGroupId), UpdateAction.R_OVERRIDE, (QuotaData[])allQuotaTypes.ToArray(typeof(QuotaData)));
					rm.CommitTransaction(true);
				}
				catch (System.Exception e)
				{
					rm.RollbackTransaction(true);					
					// Rethrowing with throw e resets the stack trace to this line.
					throw e;
				}
			}
		}

		public void CollectUsageForSite(SiteData site)
		{
			using (SiteManager sm = cm.LoadSite (site.OUID))
			{
				foreach (IVirtualService svc in sm.virtualServices.Values) 
				{
					Minonex.WVH.VirtualServiceInfo vsinfo = svc.Info;
					Minonex.ResourceManager.QuotaData[] vsQuota = CreateQuotaDataDetailsForVirtualService(vsinfo);
					
					// Plugin calls run under PluginImpersonation, which is disposed before the
					// results are used.
					using (PluginImpersonation ctx = new PluginImpersonation()) 
					{
						svc.InvokeGetUsageAndAllocations(vsQuota);
					}

					// for vsc
					ArrayList vscList = new ArrayList();

					foreach (IComponent comp in ((IComponentContainer) svc).ComponentList(true))
					{
						IVirtualServiceComponent scom = (IVirtualServiceComponent) comp;
						
						Minonex.ResourceManager.QuotaData[] vscQuota = CreateQuotaDataDetailsForVirtualServiceComponent(scom.Data);

						using (PluginImpersonation ctx1 = new PluginImpersonation()) 
						{
							scom.InvokeGetUsageAndAllocations(vscQuota);
						}
								
						vscList.Add(vscQuota);						
					}

					// now need to update resource manager with this information
					UpdateResourceUsage(site, vsQuota, (Minonex.ResourceManager.QuotaData[][]) vscList.ToArray (typeof (Minonex.ResourceManager.QuotaData[])));
				}

				// Saves the site only after every virtual service's usage has reached the resource
				// manager; an exception skips the save.
				sm.Save();
			}
		}

		/// <summary>
		/// Iterate through all the selected sites, collect the info and update the resource manager.
		/// </summary>
		public void CollectUsage() 
		{
			// Must come before any site is processed, because the quota slot builders read these
			// caches.
			PopulateLists();
			
			// iterate through all the sites
			SiteData[] sites = (SiteData[])cm.listData(OUData.VIEW_NAME, new DBManager.SearchString("Type", "Site"), typeof(SiteData));
			SDPMultipleException multExn = new SDPMultipleException();

			int usageLogCount;
			int usageSleepInterval;

			try
			{
				// Despite its name, usageLogCount is read from UsageCollectionSleepInterval and
				// sets how many sites pass between pauses; it falls back to 100 when missing or
				// unreadable.
				usageLogCount = 
					System.Convert.ToInt32(RegistryManager.GetValue(Registry.LocalMachine,
					Constants.SDPKEY,
					"UsageCollectionSleepInterval"));

			}
			catch
			{
				usageLogCount = 100;
			}

			try
			{
				// Pause length in seconds, read from UsageCollectionSleepTime; it falls back to 3.
				usageSleepInterval = 
					System.Convert.ToInt32(RegistryManager.GetValue(Registry.LocalMachine,
					Constants.SDPKEY,
					"UsageCollectionSleepTime"));

			}
			catch
			{
				usageSleepInterval= 3;
			}

			ActionLog.BeginAction (LogLevel.INFO, _("MSGID_343A111F"));
			
			try
			{
				for (int i = 0; i < sites.Length; i++)
				{
					try
					{
						CollectUsageForSite(sites[i]);	
						ActionLog.Info (_("MSGID_2D97CCD7"), sites [i].Name);
						// Because i starts at 0, the first site is always followed by a pause;
						// with the default 100 the pauses come after sites 0, 100, 200 and so on.
						// A count of 0 throws, and that lands in the per-site catch.
						if ((i % usageLogCount) == 0) 
						{
							System.Diagnostics.Trace.WriteLine ("Site number " + i + ", sleep for " + usageSleepInterval + " seconds");
							Thread.Sleep (usageSleepInterval * 1000);
						}
					}
					catch (Exception e)
					{
						// A failing site is recorded and the loop moves on, so one bad site does
						// not stop collection for the rest.
						multExn.AddSuberror (new UsageCollectionForSiteFailedException(sites[i].Name, e));
						ActionLog.Err (_("MSGID_203A1EFB"), sites[i].Name);
					}
				}
			}
			finally
			{
				ActionLog.EndAction ();
			}

			try
			{
				cm.BeginTransaction ();
				// Runs even when some sites failed; its own error joins the collected ones and
				// does not hide them.
				ReportManager.INSTANCE.ClearReportsFromDatabase (cm);
				cm.CommitTransaction ();
			}
			catch (Exception e)
			{
				cm.RollbackTransaction ();
				multExn.AddSuberror(e);
				System.Diagnostics.Trace.WriteLine ("Unable to clear CSV Reports. Reason: " + e.Message );
			}
			
			// All per-site and report-clearing errors are thrown together only after every site
			// has been tried.
			if (multExn.HasSubExns())
				throw multExn;
		}
		
		
		public void SendAlertEmail(ISPConfigManager cm, string domain)
		{
			// Uses the instance quota type IDs gathered during collection, so this must run after
			// CollectUsage on the same instance.
			Hashtable roleIds = rm.CheckForThresholds (null, instanceQuotaTypeIds);				
			foreach(string roleId in roleIds.Keys)
			{
				int myRoleID = Int32.Parse(roleId);
				OUKey ouk = new OUKey ();
				ouk.InitWithRoleID(myRoleID);
				try
				{
					EDictionary d;
                    EDictionary	d1;
					try
					{
						d = cm.GetConfigData(ouk, "Settings", "None");
						OUData ouData = cm.GetOU(ouk);
						try
						{
							// A missing parent settings record leaves an empty dictionary, so the
							// CC lookup below reads a missing "alerts" key.
							d1 = cm.GetConfigData(ouData.ParentOUID, "Settings", "None");
						}
						catch (Exception) 
						{
							d1 = new Minonex.Lib.WVH.EDictionary();
						}
					}
					catch (DBNoMatchException)
					{
						// An account with no settings record is skipped without an email.
						continue;
					}
				
					if (d.ContainsKey("alerts") && d["alerts"]!=null && ((string)d["alerts"])!="")
					{
						string mailencoding=GetEncodingTypeForSendmail();
						SendMail sm = new SendMail ("alert@" + domain , (string)d["alerts"], "Usage Alerts", (string) roleIds [roleId],mailencoding );
						
						sm.SetCC((string)d1["alerts"]);
						sm.Send();
					}
				}
				catch (Exception e)
				{
					Minonex.Lib.LocalLog.Error(e.ToString());
					// Logs and rethrows, so a single failure stops the alerts for any roles still
					// left.
					throw;
				}
			}
		}

		// this method retrieves encodingtype from server config table and returns the value 
		// if exception is there, it returns default value that is utf-8
		static string GetEncodingTypeForSendmail ()
		{
			string encodingType="";
			//get connect to database
			try
			{
				using (PluginImpersonation ctx = new PluginImpersonation())
				{
					DBManager db =new DBManager(Environment.MachineName.ToString(), Constants.WVHDB);
					db.connect();
					Hashtable searchObject=new Hashtable();
					searchObject.Add("Name","settings");
					searchObject.Add("Category","None");
					searchObject.Add("OUID","1");
					EDictionary settings= new Minonex.Lib.WVH.EDictionary();
					object ServerdataSettings=db.singleSelect(OtherTableNames.OUCONFIG,"Data",(DBManager.SearchString)searchObject);
					settings=new Minonex.Lib.WVH.EDictionary((string)ServerdataSettings);

					encodingType=(string)settings["encodingType"];
					// Any failure while reading, including a missing connection or record, falls
					// back to "utf-8".
					return encodingType;
				}
			}
			catch(Exception)
			{
				ActionLog.Log(LogLevel.WARNING,"Encoding type for email cound not be retrieved so using UTF-8.");
				encodingType="utf-8";
			}
			return encodingType;
		}


		/// <summary>
		/// Task interval are stored in hours in SDPKEY/UsageCollectionInterval
		/// </summary>
		public static System.TimeSpan taskInterval
		{
			get
			{
				int hours = 0;

				try
				{
					hours = 
						System.Convert.ToInt32(RegistryManager.GetValue(Registry.LocalMachine,
						Constants.SDPKEY,
						"UsageCollectionInterval"));

				}
				catch
				{
					hours = 24;
				}

				// Splits the hour count into whole days plus the remainder, so 30 hours gives 1
				// day 6 hours; anything over 24 is not capped.
				int days = hours / 24;
				hours -= days * 24;
				return new System.TimeSpan (days, hours, 0, 0, 0);
					
			}

		}

		//
		// note that this is obsoleted
		//
		[Obsolete]
		public static void UsageThread()
		{
			System.TimeSpan taskInterval = UsageMeter.taskInterval;

			while (true)
			{
				Trace.WriteLine ("UsageMeter: sleep for " 
					+ taskInterval.Days + ":"
					+ taskInterval.Hours + ":"
					+ taskInterval.Minutes + ":"
					+ taskInterval.Seconds);
				// Runs below one hour, such as 0, end the thread for good rather than looping.
				if (taskInterval.Days == 0 && taskInterval.Hours == 0)
				{
					Trace.WriteLine ("UsageMeter: Usage metering will not run as the interval setting was less than the minimum interval of 1 hour");
					return;
				}
				Thread.Sleep (taskInterval);
				Trace.WriteLine ("UsageMeter: Task starting");
				DBManager dbObj = null;
				DBManager rmdbObj = null;
				DBManager lockdbObj = null;
				Minonex.ResourceManager.ResourceManager rm = null;
				ISPConfigManager cm = null;
				IPManager ipm = null;

				try
				{
					dbObj = new DBManager(MinonexProvengine.sqlserver, Constants.WVHDB);
					dbObj.connect();

					rmdbObj = new DBManager(MinonexProvengine.sqlserver, Constants.RMDB);
					rmdbObj.connect();

					lockdbObj = new DBManager(MinonexProvengine.sqlserver, Constants.RMDB);
					lockdbObj.connect();


					rm = new Minonex.ResourceManager.ResourceManager(rmdbObj, new Role(MinonexProvengine.ISPDomain));
					rm.BeginTransaction();

					cm = new ISPConfigManager(dbObj, MinonexProvengine.ISPDomain, LoginRole.LEVEL_ADMINISTRATOR, MinonexProvengine.ISPDomain);
					ipm = new IPManager (lockdbObj);

					int adminid = cm.getID (new OUKey (MinonexProvengine.ISPDomain));

					// lock for the usage collection 
					
				
					SearchObject hSearch = new SearchObject();
					hSearch.AddComparison("Name", Constants.SYSTEM_TOP_QUOTA_GROUP_NAME);
					hSearch.OrderBy.Add(new SearchOrder("Name", false));
					hSearch.Limit = 1;
				
					DBManager.HashSelect hashSelect = new DBManager.HashSelect(
						new DBManager.TableSpec("QuotaGroup", Constants.LOCKHINT),
						null, hSearch);
				
					// Reads the top quota group row with the lock hint, on its own connection,
					// before checking the action log.
					lockdbObj.ExecuteBatch(hashSelect);


					// check whether usage collection has been done 
					SearchObject logSearch = new SearchObject();
					logSearch.OrderBy.Add (new SearchOrder ("ID", false));
					logSearch.Limit = 1;
					logSearch.AddComparison ("OUID", adminid);
					logSearch.AddComparison ("Description", CollectUsageAction);

					ActionLogList aL = cm.ListActionLog (logSearch);

					if (aL.totalCount != 0)
					{
						ActionLogEntryData eD = aL.entries [0];

						// check if end time is updated
						if (eD.EndTime.Ticks != 0)
						{
							System.Diagnostics.Trace.WriteLine ("UsageMeter: Last usage colleciton is done at " + eD.EndTime.ToLongTimeString());
							System.TimeSpan ts = System.DateTime.Now.Subtract (eD.EndTime); 

							if (ts.CompareTo (taskInterval) < 0)
							{
								// bail we are too close for last one 
								continue;
							}
						}
						else if (eD.StartTime.Ticks != 0)
						{
							System.Diagnostics.Trace.WriteLine ("UsageMeter: Last usage colleciton started at " + eD.StartTime.ToLongTimeString());

							// maybe is still running within a day, then do nothing
							System.TimeSpan ts = System.DateTime.Now.Subtract (eD.StartTime); 
							// A run that started but has no end time is assumed to be still going
							// for up to one day; after that a new run may begin.
							if (ts.CompareTo (new System.TimeSpan (1, 0,0,0,0)) == -1)
							{
								// bail we are too close for last one 
								continue;
							}
						}
					}
					System.Diagnostics.Trace.WriteLine ("UsageMeter: Collecting Usage ...");

					// 
					// record the start time
					//
					DateTime startTime = DateTime.Now.ToUniversalTime();

					UsageMeter um = new UsageMeter(cm, rm);
					um.CollectUsage();

					//
					// now update the action log table
					//

					Hashtable logInfo = new Hashtable();
					logInfo.Add ("UserName", "scheduler@" + MinonexProvengine.ISPDomain);
					logInfo.Add ("Description", CollectUsageAction);
					logInfo.Add ("StartTime", startTime);
					logInfo.Add ("EndTime", System.DateTime.Now.ToUniversalTime());
					logInfo.Add ("LogLevel", (int) LogLevel.INFO);
					logInfo.Add ("OUID", adminid);
					logInfo.Add ("TransactionID", Guid.NewGuid());

					DBManager.Insert dbInsert = new DBManager.Insert ("ActionLog", logInfo);

					// now set the root ID properly

					DBManager.Update updateQuery = new DBManager.Update ("ActionLog", new DBManager.SetString("RootID", DBManager.LastInsertID), new DBManager.SearchString("ID", DBManager.LastInsertID));
					dbObj.ExecuteBatch (dbInsert, updateQuery);
				

					// check if we need to send alert emails due to the collection
					// of usage
					um.SendAlertEmail(cm, MinonexProvengine.ISPDomain);

				}
				catch (SDPException exn)
				{
					if (exn.HasSubExns ()) 
					{
						string severalErrors = "";
						foreach (Minonex.WVH.ExceptionDetails subexn in exn.ExcDetails.suberrors) {
							severalErrors += subexn.Format + "\n";
						}

						Trace.WriteLine ("Monitor: Errors while monitoring: " + severalErrors);
					}
					else
					{
						Trace.WriteLine ("Monitor: Errors while monitoring: " + exn.Message);
					}
				}
				catch (Exception exn)
				{
					Trace.WriteLine ("Monitor: Errors while monitoring: " + exn.Message);
				}
				finally
				{
					if (rm != null) 
					{
						// before disposing off, just commit
						rm.CommitTransaction (true);
						rm.Dispose();
					}
					if (cm != null) 
					{
						cm.Dispose();
					}
					if (ipm != null) 
					{
						ipm.Dispose();
					}
				}
			}
		}
	}
}
