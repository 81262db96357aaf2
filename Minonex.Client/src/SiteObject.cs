using System;
using System.Collections;

using Minonex.Client;
using Minonex.WVH;
using Minonex.Lib.WVH;

namespace Minonex.Client
{
	/// <summary>
	/// Holds one site's provisioning record and records edits in memory. Nothing reaches the
	/// provisioning engine until Save runs. After a successful Save the object is reloaded from the
	/// engine, so later edits are compared with the stored state.
	/// </summary>
	public class SiteObject
	{
		private String ouid = "";
		
		private SiteInfo siteinfo;
		public UserData userdata;
		public SiteData sitedata;
		private bool flagSiteCreated;
		/// <summary>
		/// Holds the loaded service IDs in the same order as the snapshot's ServiceList, so an
		/// index j in one refers to the same service in the other.
		/// </summary>
		private ArrayList _vsid;	//Added new on 25/01/2006 to store info before modifying service components
		/// <summary>
		/// Snapshot of the services as loaded. Save uses it to find the keys of removed services.
		/// </summary>
		private ServiceBundle _sb;
		private bool removefalg;
		
		/// <summary>
		/// Entries are a service name followed by one status letter: "O" for a service present at
		/// load, "A" for added and "R" for removed. Save reads the letter to decide which services
		/// to remove, add or update.
		/// </summary>
		private ArrayList siteservicesstatus;
		/// <summary>
		/// Maps a VirtualServiceID to the status last requested for it (true resumes, false
		/// suspends). Save applies it after the update call.
		/// </summary>
		private Hashtable verservicesstatus;
		/// <summary>
		/// Initializes a new instance of the <see cref="SiteObject"/> class.
		/// The default constructor is used to initialize the instance variables
		/// of <see cref="SiteObject"/> class.
		/// </summary>
		public SiteObject()
		{
			// Setting the Null value
			NullifyThisObject();
		} // end public SiteObject()

		/// <summary>
		/// Initializes a new instance of the <see cref="SiteObject"/> class.
		/// Overloaded constructor - to load a site
		/// </summary>
		/// <param name="SiteName">Name of the Site</param>
		public SiteObject(string SiteName)
		{
			// Loads the stored site. Its name becomes the key that Save and the reload use later.
			SiteInfo Sinfo = Backend.ProvEngine.GetSiteInfo(new OUKey(SiteName));
			siteinfo = Sinfo;
			sitedata = siteinfo.Site;
			flagSiteCreated = true;
			ouid = SiteName;
			_sb = siteinfo.Clone();
			_vsid = new ArrayList();
			for(int x=0;x<siteinfo.ServiceList.Length;x++)
			{
				_vsid.Add(siteinfo.Services[x].VirtualService.VirtualServiceID.ID);
			}
			siteservicesstatus = new ArrayList();
			for(int i=0;i<siteinfo.Services.Length;i++)
			{
				siteservicesstatus.Add(siteinfo.Services[i].VirtualService.ServiceName + "O");
			}
			verservicesstatus = new Hashtable();
		} // end public SiteObject(string SiteName)

		/// <summary>
		/// Initializes a new instance of the <see cref="SiteObject"/> class.
		/// Overloaded constructor - To add a site
		/// </summary>
		/// <param name="sitedata">Data about the Site to be added. UserName, Password, Site Name and the IP/Domain are mendatory.</param>
		/// <param name="userdata">Data about the site user.</param>
		public SiteObject(SiteData sitedata, UserData userdata)
		{
			siteinfo = new SiteInfo();
			siteinfo.Site = sitedata;
			// A new site starts with an empty service array, so the add methods can copy and
			// extend it.
			siteinfo.Services = new VirtualServiceInfo[0];
			this.userdata = userdata;
			this.sitedata = sitedata;
			// The key is the short name in appliance mode and the full name otherwise. It must
			// match the key the engine stores the site under.
			if (Constants.APPLIANCE_MODE) 
			{
				ouid = sitedata.ShortName;
			}
			else 
			{
				ouid = sitedata.Name;
			}
			flagSiteCreated = false;
			siteservicesstatus = new ArrayList();
			verservicesstatus = new Hashtable();
		} // end public SiteObject(SiteData sitedata, UserData userdata)

		/// <summary>
		/// Initializes a new instance of the <see cref="SiteObject"/> class.
		/// Overloaded constructor - To add a site
		/// </summary>
		/// <param name="TemplateName">Name of the Site Template.</param>
		/// <param name="sitedata">Data about the Site to be added. UserName, Password, Site Name and the IP/Domain are mendatory.</param>
		/// <param name="userdata">Data about the site user.</param>
		public SiteObject(string TemplateName, SiteData sitedata, UserData userdata)
		{
			SitePlanInfo SPInfo;
			int poolid = 0;
			// Only the empty string is rejected here. Any other name goes to the template lookup.
			if (TemplateName != "") // no template is explicitly mentioned
			{
				SPInfo = Backend.ProvEngine.GetSiteTemplateInfo(new PlanDefKey(TemplateName,"Site"));
			}
			else
			{
				throw (new Exception("Invalid Template Name"));
			}
			siteinfo = new SiteInfo();
			siteinfo.Site = sitedata;
			this.userdata = userdata;
			this.sitedata = sitedata;
			if (Constants.APPLIANCE_MODE) 
			{
				ouid = sitedata.ShortName;
			}
			else 
			{
				ouid = sitedata.Name;
			}
			flagSiteCreated = false;
			// Each service plan config in the template becomes one service, with its components
			// taken in template order.
			siteinfo.Services = new VirtualServiceInfo[SPInfo.ServicePlanConfigs.Length];
			for (int i=0;i<SPInfo.ServicePlanConfigs.Length;i++)
			{
				// An empty or null default pool name falls back to the pool named "Base Pool".
				if ((SPInfo.ServicePlanConfigs[i].ServicePlanConfig.DefaultPoolName == "") || (SPInfo.ServicePlanConfigs[i].ServicePlanConfig.DefaultPoolName == null)) 
				{
					poolid = Backend.GetPoolId("Base Pool");
				}
				else 
				{
					poolid = Backend.GetPoolId(SPInfo.ServicePlanConfigs[i].ServicePlanConfig.DefaultPoolName);
				}
				VirtualServiceComponentData[] vscd = new VirtualServiceComponentData[SPInfo.ServicePlanConfigs[i].ComponentList.Length];
				for(int j=0;j<SPInfo.ServicePlanConfigs[i].ComponentList.Length;j++)
				{
					vscd[j] = Minonex.Client.Util.CreateVirtualServiceComponent(SPInfo.ServicePlanConfigs[i].ServicePlanConfig.Name, SPInfo.ServicePlanConfigs[i].ServicePlanConfig.Version, SPInfo.ServicePlanConfigs[i].ComponentList[j].ComponentName, SPInfo.ServicePlanConfigs[i].ComponentList[j].ComponentVersion, SPInfo.ServicePlanConfigs[i].ComponentList[j].config);
				}
				siteinfo.Services[i] = Minonex.Client.Util.CreateVirtualServiceInfo(SPInfo.ServicePlanConfigs[i].ServicePlanConfig.Name, SPInfo.ServicePlanConfigs[i].ServicePlanConfig.Version, poolid, SPInfo.ServicePlanConfigs[i].ServicePlanConfig.config, vscd);
			}
			// Services from a template are marked "O", the same as services from a loaded site.
			siteservicesstatus = new ArrayList();
			for(int i=0;i<siteinfo.Services.Length;i++)
			{
				siteservicesstatus.Add(siteinfo.Services[i].VirtualService.ServiceName + "O");
			}
			verservicesstatus = new Hashtable();
		} // end public SiteObject(string TemplateName, SiteData sitedata, UserData userdata)

		/// <summary>
		/// Utility to add a service to a site with its default settings
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		/// <param name="SerConfig">Service configuration. Refer to the manual for available configuration</param>
		/// <param name="PoolName">Service Pool name to which the service will be provisioned</param> 
		public void AddService(string ServiceName, string ServiceVer, Hashtable SerConfig, string PoolName)
		{
			// Check if service already exist
			for (int i=0;i<siteinfo.Services.Length;i++)
			{
				// A service is identified by name and version together. The same name with another
				// version counts as a different service.
				if ((siteinfo.Services[i].VirtualService.ServiceName == ServiceName) && 
					(siteinfo.Services[i].VirtualService.ServiceVersion == ServiceVer))
				{
					throw (new Exception("Service all ready exist"));
				}
			}
			// Increase the size of the array
			VirtualServiceInfo[] vsif = new VirtualServiceInfo[siteinfo.Services.Length + 1];
			// Copy the original array into the new array
			siteinfo.Services.CopyTo(vsif, 0);
			// Add the new VSI to the end of the array
			vsif[siteinfo.Services.Length] = Client.Util.CreateVirtualServiceInfo(ServiceName, ServiceVer, Backend.GetPoolId(PoolName), new EDictionary(SerConfig), new VirtualServiceComponentData[0]);
			// new array gets assigned to the siteinfo 
			siteinfo.Services = vsif;
			// To see if an added service is already present then make sure only a modified signal is passed to provisioning 
			if (flagSiteCreated)
			{
				int counter=0;
				bool isFound = false;
				foreach(string strServiceName in (string[])siteservicesstatus.ToArray(typeof(string)))
				{
					// The trailing status letter is dropped before comparing, so it is never part
					// of the match. The rest of the entry must equal ServiceName exactly. Only the
					// first hit is used.
					if (strServiceName.Substring(0,strServiceName.Length-1) == ServiceName)
					{
						isFound = true;
						break;
					}
					counter++;
				}
				if (!(isFound))
				{
					// "A" marks a service that the stored site lacks. Save sends only these
					// entries to SiteAddServices.
					siteservicesstatus.Add(ServiceName + "A");
				}
				else
				{
					if (siteservicesstatus.Count > 0) 
					{
						// A service that was marked for removal and is added again goes back to
						// "O". Save then sends it as an update instead of a remove followed by an
						// add.
						siteservicesstatus[counter] = ServiceName + "O";
					}
					else 
					{
						siteservicesstatus.Add(ServiceName + "O");
					}
				}
			}
		} // end public void AddService(string ServiceName, string ServiceVer, Hashtable SerConfig, string PoolName)

		/// <summary>
		/// Remove specified service from the site
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		public void RemoveService(string ServiceName, string ServiceVer)
		{
			ArrayList vsl = new ArrayList(siteinfo.Services);
			bool flag = false;
			int i;
			for (i=0;i<siteinfo.Services.Length;i++)
			{
				if ((siteinfo.Services[i].VirtualService.ServiceName == ServiceName) && 
					siteinfo.Services[i].VirtualService.ServiceVersion == ServiceVer)
				{
					flag = true;
					// Only the first service that matches is removed.
					vsl.RemoveAt(i);
					break;
				}
			}
			if (!(flag))
			{
				throw (new Exception("Either Service Name or Service Version is wrong"));
			}
			siteinfo.Services = new VirtualServiceInfo[vsl.Count];
			for (i=0;i<vsl.Count;i++)
			{
				siteinfo.Services[i] = (VirtualServiceInfo)vsl[i];
			}
			//Let us also check if this is already present in the siteservicesstatus array. If so we need to check if there are other
			//changes as well.
			i=0;
			foreach(string strServiceName in siteservicesstatus.ToArray())
			{
				if (strServiceName.Substring(0,strServiceName.Length-1) == ServiceName)
				{
					// The removed service keeps its slot and gets an "R" marker. Save looks that
					// slot up in the snapshot taken at load to find the key to remove. If the
					// service has no entry, nothing is marked.
					siteservicesstatus[i] = ServiceName + "R";
					break;
				}
				i++;
			}
		} // end public void RemoveService(string ServiceName, string ServiceVer)

		/// <summary>
		/// Add a new service components to the already specified service
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		/// <param name="CompName">Name of the Component to be added</param>
		/// <param name="CompVer">Version of the Component to be added.</param>
		/// <param name="CompConfig">Component specific configuration.</param>
		public void AddServiceComponent(string ServiceName, string ServiceVer, string CompName, string CompVer, Hashtable CompConfig)
		{
			bool flag = false;
			int svcindex = -1;
			for (int i=0;i<siteinfo.Services.Length;i++)
			{
				if ((siteinfo.Services[i].VirtualService.ServiceName == ServiceName) && 
					siteinfo.Services[i].VirtualService.ServiceVersion == ServiceVer)
				{
					flag = true;
					svcindex = i;
					if ((CompName == "powertools") && (CompConfig["PowerToolList"]!=null) && CheckIfDisabledPowertoolSelected((int[])(CompConfig["PowerToolList"])))
					{
						throw (new Exception("Disabled Powertool cannot be provisioned"));
					}
					for (int j=0; j<siteinfo.Services[i].VirtualServiceComponents.Length; j++)
					{
						if ((siteinfo.Services[i].VirtualServiceComponents[j].ComponentName == CompName) && 
							(siteinfo.Services[i].VirtualServiceComponents[j].ComponentVersion == CompVer))
						{
							throw (new Exception("Service component all ready exist"));
						}
					}
				}
			}
			if (!(flag))
			{
				throw (new Exception("Service not found"));
			}
			// add to the component list
			VirtualServiceComponentData[] comp = new VirtualServiceComponentData[siteinfo.Services[svcindex].VirtualServiceComponents.Length+1];
			// Copy the original array into the new array
			siteinfo.Services[svcindex].VirtualServiceComponents.CopyTo(comp,0);
			// Add the new VSI to the end of the array
			comp[siteinfo.Services[svcindex].VirtualServiceComponents.Length] = Client.Util.CreateVirtualServiceComponent(ServiceName, ServiceVer, CompName, CompVer, new EDictionary(CompConfig));
			// new array gets assigned to the siteinfo 
			siteinfo.Services[svcindex].VirtualServiceComponents = comp;
		} // end public void AddServiceComponent(string ServiceName, string ServiceVer, string CompName, string CompVer, Hashtable CompConfig)

		/// <summary>
		/// Utility to remove a specified component from the site.
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		/// <param name="CompName">Name of the Component to be added</param>
		/// <param name="CompVer">Version of the Component to be added.</param>
		public void RemoveServiceComponent(string ServiceName, string ServiceVer, string CompName, string CompVer)
		{
			foreach(VirtualServiceInfo vsinfo in siteinfo.Services)
			{
				if ((vsinfo.VirtualService.ServiceName == ServiceName) && 
					vsinfo.VirtualService.ServiceVersion == ServiceVer)
				{
					ArrayList vscl = new ArrayList(vsinfo.VirtualServiceComponents);
					bool flag = false;
					int i;
					for (i=0;i<vsinfo.VirtualServiceComponents.Length;i++)
					{
						if ((vsinfo.VirtualServiceComponents[i].ComponentName == CompName) && 
							vsinfo.VirtualServiceComponents[i].ComponentVersion == CompVer)
						{
							flag = true;
							vscl.RemoveAt(i);
							break;
						}
					}
					if (!(flag))
					{
						throw (new Exception("Either Service Name or Service Version is wrong"));
					}
					vsinfo.VirtualServiceComponents = new VirtualServiceComponentData[vscl.Count];
					for (i=0;i<vscl.Count;i++)
					{
						vsinfo.VirtualServiceComponents[i] = (VirtualServiceComponentData)vscl[i];
					}
				}
			}
		} // end public void RemoveServiceComponent(string ServiceName, string ServiceVer, string CompName, string CompVer)

		/// <summary>
		/// Get the component specific configuraion
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		/// <param name="CompName">Name of the Component to be added</param>
		/// <param name="CompVer">Version of the Component to be added.</param>
		/// <returns>Hashtable containing service component specific configuration.</returns>
		public Hashtable GetServiceComponentConfig(string ServiceName, string ServiceVer, string CompName, string CompVer)
		{
			Hashtable comphsh = null;
			foreach(VirtualServiceInfo vsinfo in siteinfo.Services)
			{
				if ((vsinfo.VirtualService.ServiceName == ServiceName) && 
					vsinfo.VirtualService.ServiceVersion == ServiceVer)
				{
					for (int i=0;i<vsinfo.VirtualServiceComponents.Length;i++)
					{
						if ((vsinfo.VirtualServiceComponents[i].ComponentName == CompName) && 
							vsinfo.VirtualServiceComponents[i].ComponentVersion == CompVer)
						{
							// Returns the stored config object itself, so changes made to it
							// affect this site's record.
							comphsh = (Hashtable)vsinfo.VirtualServiceComponents[i].config;
							return comphsh;
						}
					}
				}
			}
			// Returns null when the service or the component is not found.
			return null;
		} // end public Hashtable GetServiceComponentConfig(string ServiceName, string ServiceVer, string CompName, string CompVer)

		/// <summary>
		/// Set the component specific configuraion
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		/// <param name="CompName">Name of the Component to be added</param>
		/// <param name="CompVer">Version of the Component to be added.</param>
		/// <param name="CompConfig">Hashtable containing service component specific configuration.</param>
		public void SetServiceComponentConfig(string ServiceName, string ServiceVer, string CompName, string CompVer, Hashtable CompConfig)
		{
			foreach(VirtualServiceInfo vsinfo in siteinfo.Services)
			{
				if ((vsinfo.VirtualService.ServiceName == ServiceName) && 
					vsinfo.VirtualService.ServiceVersion == ServiceVer)
				{
					for (int i=0;i<vsinfo.VirtualServiceComponents.Length;i++)
					{
						if ((vsinfo.VirtualServiceComponents[i].ComponentName == CompName) && 
							vsinfo.VirtualServiceComponents[i].ComponentVersion == CompVer)
						{
							if ((CompName == "powertools") && (vsinfo.VirtualServiceComponents[i].config!=null))
							{
								// Only tools that are not already in the stored list are checked.
								// A site keeps tools it already had even if they have since been
								// disabled.
								int[] NewPowerToolTypeIds = RetrieveNewPowertoolTypeIds((int[])vsinfo.VirtualServiceComponents[i].config["PowerToolList"],(int[])(CompConfig["PowerToolList"]));
								if ((NewPowerToolTypeIds!=null) && CheckIfDisabledPowertoolSelected(NewPowerToolTypeIds))
								{
									throw (new Exception("Disabled Powertool cannot be provisioned"));
								}
							}
							// The whole component config is replaced, not merged with the old one.
							vsinfo.VirtualServiceComponents[i].config = new EDictionary(CompConfig);
						}
					}
				}
			}
		} // end public void SetServiceComponentConfig(string ServiceName,string ServiceVer,string CompName,string CompVer,Hashtable CompConfig)

		/// <summary>
		/// Get the configuration of the specified service
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param> 
		/// <returns>Hashtable containing Service specific configuration.</returns>
		public Hashtable GetServiceConfig(string ServiceName, string ServiceVer)
		{
			Hashtable serhsh = null;
			foreach(VirtualServiceInfo vsinfo in siteinfo.Services)
			{
				if ((vsinfo.VirtualService.ServiceName == ServiceName) && 
					vsinfo.VirtualService.ServiceVersion == ServiceVer)
				{
					serhsh = (Hashtable)vsinfo.VirtualService.config;
					return serhsh;
				}
			}
			return serhsh;
		} // end public Hashtable GetServiceConfig(string ServiceName, string ServiceVer)

		/// <summary>
		/// Set the service specific configuration
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		/// <param name="SerConfig">Hashtable containing Service specific configuration.</param>
		public void SetServiceConfig(string ServiceName, string ServiceVer, Hashtable SerConfig)
		{
			foreach(VirtualServiceInfo vsinfo in siteinfo.Services)
			{
				if ((vsinfo.VirtualService.ServiceName == ServiceName) && 
					vsinfo.VirtualService.ServiceVersion == ServiceVer)
				{
					// Every service that matches name and version gets the new config.
					vsinfo.VirtualService.config = new EDictionary(SerConfig);
				}
			}
		} // end public void SetServiceConfig(string ServiceName, string ServiceVer, Hashtable SerConfig)

		/// <summary>
		/// Marks the removal of this instance. But the actual removal is done when Save method is invoked.
		/// </summary>
		public void RemoveSite()
		{
			// Only sets a flag. The delete happens in Save.
			removefalg = true;
		} // end public void RemoveSite()
		
		/// <summary>
		/// Gets or sets administration login enable or disable. 
		/// Get returns true if administration login is enabled else returns false.
		/// Set Accepts a boolean value. If true administration login is enabled for the whole site else not enabled.
		/// </summary>
		public bool AdministrativeAccess
		{
			get{
				return siteinfo.Site.AdministrativeAccess;
			}
			set{
				siteinfo.Site.AdministrativeAccess = value;
			}
		} // end public bool AdministrativeAccess

		/// <summary>
		/// Suspends all the services provisioned to the site.
		/// </summary>
		public void SuspendAllServices()
		{
			// Changes the site-wide flag only. The per-service status and the suspend and resume
			// requests are not touched.
			siteinfo.Site.EnableServices = false;
		}	// end public void SuspendAllServices()

		/// <summary>
		/// Resumes all the services provisioned to the site.
		/// </summary>
		public void ResumeAllServices()
		{
			siteinfo.Site.EnableServices = true;
		}

		/// <summary>
		/// Suspends the service provisioned to the site.
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		public void SuspendService(string ServiceName, string ServiceVer)
		{
			ChangeServiceStatus(false,ServiceName,ServiceVer);
		} // end public void SuspendService(string ServiceName, string ServiceVer)

		/// <summary>
		/// Resumes the service provisioned to the site.
		/// </summary>
		/// <param name="ServiceName">Name of the Service</param>
		/// <param name="ServiceVer">Version of the Service</param>
		public void ResumeService(string ServiceName, string ServiceVer)
		{
			ChangeServiceStatus(true,ServiceName,ServiceVer);
		} // end public void ResumeService(string ServiceName, string ServiceVer)

		private void ChangeServiceStatus(bool status, string ServiceName, string ServiceVer)
		{
			foreach(VirtualServiceInfo vsinfo in siteinfo.Services)
			{
				if ((vsinfo.VirtualService.ServiceName == ServiceName) && 
					vsinfo.VirtualService.ServiceVersion == ServiceVer)
				{
					// The status is stored on the service for the update call and also queued in
					// verservicesstatus. If the service is changed twice, the last request wins.
					vsinfo.VirtualService.Status = status;
					if (verservicesstatus.Contains(vsinfo.VirtualService.VirtualServiceID))
					{
						verservicesstatus[vsinfo.VirtualService.VirtualServiceID] = status;
					}
					else 
					{
						verservicesstatus.Add(vsinfo.VirtualService.VirtualServiceID,status);
					}
				}
			}
		}

		/// <summary>
		/// Reinitializes the instance variables.
		/// </summary>
		private void ReInitializeThisObject()
		{
			SiteInfo Sinfo = Backend.ProvEngine.GetSiteInfo(new OUKey(ouid));
			siteinfo = Sinfo;
			sitedata = siteinfo.Site;
			flagSiteCreated = true;
			_sb = siteinfo.Clone();
			_vsid = new ArrayList();
			for(int x=0;x<siteinfo.ServiceList.Length;x++)
			{
				_vsid.Add(siteinfo.Services[x].VirtualService.VirtualServiceID.ID);
			}
			siteservicesstatus.Clear();
			for(int i=0;i<siteinfo.Services.Length;i++)
			{
				siteservicesstatus.Add(siteinfo.Services[i].VirtualService.ServiceName + "O");
			}
			verservicesstatus.Clear();
		} // end Function private void ReInitializeThisObject()

		/// <summary>
		/// Sets the instance variables of <see cref="SiteObject"/> class to NULL
		/// </summary>
		private void NullifyThisObject()
		{
			siteinfo = new SiteInfo();
			userdata = new UserData();
			sitedata = new SiteData();
			flagSiteCreated = false;
			siteservicesstatus = new ArrayList();
			verservicesstatus = new Hashtable();
			_vsid = new ArrayList();
			_sb = null;
			ouid = "";
			removefalg = false;
		} // end Function private void NullifyThisObject() 

		/// <summary>
		/// Utility to give the list of Disabled PowerTools.
		/// </summary>
		private Hashtable[] GetDisabledPowerToolsList()
		{
			Minonex.Lib.DataBase.SearchObject search = new Minonex.Lib.DataBase.SearchObject();
			// The summary of this method describes rows with status 0 as the disabled tool types.
			// Only their typeid column is read.
			search.AddComparison("status", 0);
			Minonex.Lib.DataBase.DBManager dbconn = new Minonex.Lib.DataBase.DBManager(Environment.MachineName.ToString(),WVH.Constants.WVHDB);
			dbconn.connect();
			return dbconn.select("PowertoolType", new string[]{"typeid"}, search);
		} // end Function GetDisabledPowerToolsList()

		/// <summary>
		/// Utility to check if Disabled Powertool has been selected for provisioning
		/// </summary>
		private bool CheckIfDisabledPowertoolSelected(int[] PowertoolsList)
		{
			// If the lookup returns null, nothing counts as disabled and the check passes.
			Hashtable[] disabledpowertoollist = GetDisabledPowerToolsList();
			if (disabledpowertoollist!=null)
			{
				for(int i=0;i<PowertoolsList.Length;i++)
				{
					for(int j=0;j<disabledpowertoollist.Length;j++)
					{
						// The typeid value is unboxed with a direct int cast, so the column must
						// come back as an Int32.
						if ((int)disabledpowertoollist[j]["typeid"] == PowertoolsList[i])
						{
							return true;
						}
					}
				}
			}
			return false;
		} // end Function CheckIfDisabledPowertoolSelected(int[] PowertoolsList)

		/// <summary>
		/// Utility to extract only the new additions in Powertool selection
		/// </summary>
		private int[] RetrieveNewPowertoolTypeIds(int[] ExistingPowerToolsTypeIds, int[] NewPowertoolTypeIds)
		{
			// Returns the ids that are in the new list but not in the existing one. Example:
			// existing {1,2} and new {2,3,5} build ",3,5", which becomes [3,5]. A null new list
			// returns null, and a null existing list returns the whole new list.
			string strintlist = "";
			if (NewPowertoolTypeIds == null)
			{
				return null;
			}
			if ((NewPowertoolTypeIds != null) && (ExistingPowerToolsTypeIds == null))
			{
				return NewPowertoolTypeIds;
			}
			for (int i=0;i<NewPowertoolTypeIds.Length;i++)
			{
				bool blnmatchfound = false;
				for(int j=0;j<ExistingPowerToolsTypeIds.Length;j++)
				{
					if (NewPowertoolTypeIds[i]==ExistingPowerToolsTypeIds[j])
					{
						blnmatchfound=true;
					}
				}
				if (!(blnmatchfound))
				{
					strintlist = strintlist + "," + NewPowertoolTypeIds[i];
				}
			}
			// RemoveEmptyEntries drops the empty piece before the leading comma. If nothing is
			// new, the result is an empty array, not null.
			string[] arrstr = strintlist.Split(new Char[]{','}, StringSplitOptions.RemoveEmptyEntries);
			int[] intnewlist = new int[arrstr.Length];
			for(int i=0;i<arrstr.Length;i++)
			{
				intnewlist[i] = Convert.ToInt16(arrstr[i]);
			}
			return intnewlist;
		} // end private int[] RetrieveNewPowertoolTypeIds(int[] ExistingPowerToolsTypeIds, int[] NewPowertoolTypeIds)

		/// <summary>
		/// Saves the Modified instance.
		/// </summary>
		public void Save()
		{
			// The engine calls run in a fixed order: removals first, then additions, then updates
			// of the services that are neither. Suspend and resume requests go last.
			try {
				// to decide if we are doing an add or modify operation
				// remove part
				if (removefalg)
				{
					// calling portal backend to remove the object
					Backend.ProvEngine.DeleteSite(new OUKey(ouid), true);
					// After a delete the object is reset to an empty state. The return skips the
					// reload, because the site no longer exists.
					NullifyThisObject();
					return;
				}
				else
				{
					if (removefalg)
					{
						throw (new Exception("Can't perform operation. This object is Removed"));
					}
					if (!flagSiteCreated)
					{
						// A new site is checked only for this exact service, component and version
						// pair. Disabled tools in any other component are not checked here.
						Hashtable comphsh = GetServiceComponentConfig("WebHosting", "2.0.0","powertools","1.0.0");
						if ((comphsh!=null) && (comphsh["PowerToolList"]!=null) && CheckIfDisabledPowertoolSelected((int[])comphsh["PowerToolList"]))
						{
							throw (new Exception("Disabled Powertool cannot be provisioned"));
						}
						// If site is getting Added
						Backend.ProvEngine.AddSite(siteinfo, userdata);
					}
					else
					{
						// If site is getting Modified
						ArrayList AddservicesList = new ArrayList();
						ArrayList RemoveservicesList = new ArrayList();
						// Loops over whichever is larger, the status list or the snapshot, so
						// entries appended after load are also visited.
						int loopcount = (siteservicesstatus.Count>_sb.ServiceList.Length)?siteservicesstatus.Count:_sb.ServiceList.Length;
						int i = 0, j = 0;
						if (siteservicesstatus.Count > 0) 
						{
							for(i=0;i<loopcount;i++)
							{
								if (Utility.needToRemove(siteservicesstatus[i].ToString(),siteservicesstatus))
								{
									for(j=0;j<_sb.ServiceList.Length;j++) 
									{
										if ((_sb.ServiceList[j].Name + "R") == ((string)siteservicesstatus[i]))
										{
											VirtualServiceKey vskey = new VirtualServiceKey();
											// _vsid was filled in ServiceList order at load, so
											// index j here gives the ID of the snapshot entry that
											// matched.
											vskey = new VirtualServiceKey((int)_vsid[j]);
											RemoveservicesList.Add(vskey);
											break;
										}
									}
								}
								if (Utility.needToAdd(siteservicesstatus[i].ToString(), siteservicesstatus))
								{
									for(int k=0; k<siteinfo.Services.Length; k++)
									{
										if ((siteinfo.Services[k].VirtualService.ServiceName + "A") == ((string)siteservicesstatus[i]))
										{
											AddservicesList.Add(siteinfo.Services[k]);
											break;
										}
									}
								}
							}
						}
						// Removals go before additions. The engine therefore drops the old service
						// before a new one is sent.
						if (RemoveservicesList.Count > 0) 
						{
							Backend.ProvEngine.SiteRemoveServices(siteinfo.Site.OUID, (VirtualServiceKey[])RemoveservicesList.ToArray(typeof(VirtualServiceKey)),true);
						}
						if (AddservicesList.Count > 0) 
						{
							Backend.ProvEngine.SiteAddServices(siteinfo.Site.OUID,(VirtualServiceInfo[])AddservicesList.ToArray(typeof(VirtualServiceInfo)));
						}
						ArrayList UpdateList = new ArrayList();
						bool Addflag = false;
						bool Removeflag = false;
						// Every service that is neither removed nor newly added is sent as an
						// update. This also carries changes made through the config setters.
						for(i=0;i<siteinfo.Services.Length; i++)
						{
							for(j=0;j<RemoveservicesList.Count;j++) 
							{
								if (((VirtualServiceKey)RemoveservicesList[j]).ID == siteinfo.Services[i].VirtualService.VirtualServiceID.ID)
								{
									Removeflag = true;
								}
							}
							for(j=0;j<AddservicesList.Count;j++) 
							{
								if (((VirtualServiceInfo)AddservicesList[j]).VirtualService.ServiceName == siteinfo.Services[i].VirtualService.ServiceName)
								{
									Addflag = true;
								}
							}
							if ((!Addflag) && (!Removeflag)) 
							{
								UpdateList.Add(siteinfo.Services[i]);
							}
							Addflag = false;
							Removeflag = false;
						}
						
						// Suspend and resume requests are applied only when at least one service
						// was sent for update.
						if (UpdateList.Count > 0) 
						{
							Backend.ProvEngine.SiteUpdateServices(siteinfo.Site.OUID, (VirtualServiceInfo[])UpdateList.ToArray(typeof(VirtualServiceInfo)));
							if (verservicesstatus.Count > 0)
							{
								foreach(VirtualServiceKey vid in verservicesstatus.Keys)
								{
									if ((bool)verservicesstatus[vid])
									{
										Backend.ProvEngine.ResumeVirtualService(vid);
									}
									else 
									{
										Backend.ProvEngine.SuspendVirtualService(vid);
									}
								}
							}
						}
					}
				}
				// Reloads from the engine so that the snapshot, the IDs and the status markers
				// match what is stored now. Without this step a second Save would compare against
				// outdated data.
				ReInitializeThisObject();
			}
			catch(Exception ex)
			{
				throw ex;
			}
		} // end public void Save()
	} // end class SiteObject
} // end namespace Minonex.Client
