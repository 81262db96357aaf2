/*
 * Keeps a per-OU database record of which power tools are enabled and which instances are
 * installed, and hands the actual install, edit, uninstall, password, export and import work to a
 * PowerToolsRemotingInterface object. Provision, UpdateItems and Destroy reconcile the
 * PowerToolData rows with config.PowerToolList through UpdatePowerToolDatabase. Before a tool is
 * added, UpdatePowerToolDatabase checks its dependency list against this virtual service's
 * components and imported w3svc settings. Instance operations read the tool's XML data to get its
 * key and dependency list, call the remote object, then write the instance row. MySQL quota and
 * config hooks run when a tool depends on mysql. List and instance queries are filtered by
 * virtualService.Data.OUID.
 */
namespace Minonex.Services.PowerTools.Backend
{
    using System;
    using System.Collections;
    using System.Xml;
	using Minonex.Lib.Backend;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.WVH;
	using Minonex.WVH;
	using Minonex.WVH.ServiceBackendPlugin;
	using Minonex.WVH.ServicePlugin;

	public class PowerToolsVirtualServiceComponent : VirtualServiceComponent
    {

		/// <summary>
		/// Signature of the MySQL config hook. This component passes the instance's dbname with
		/// "Add" on install, "Del" on uninstall and "PTupdate" on import.
		/// </summary>
		public delegate void UpdateMySQLConfigDelegate (String ConfigValue, string Operation);
		
		/// <summary>
		/// These optional imports stay null when the providing service doesn't supply them. Each
		/// use below checks for null and skips the related check or update in that case.
		/// </summary>
		[Import("EnableDotNet", PluginType.VirtualService, "w3svc", optional=true)]
		private BoolProperty IsDotNetEnabled = null;
		[Import("ASPNetVersion", PluginType.VirtualService, "w3svc", optional=true)]
		private StringProperty ASPDotNetVersion = null;
		[Import("TotalDatabaseCount", PluginType.VirtualService, "mysql", optional=true)]
		private IntProperty TotalMySQLDatabaseCount = null;
		[Import("CurrentDatabaseCount", PluginType.VirtualService, "mysql", optional=true)]
		private IntProperty CurrentMySQLDatabaseCount = null;
		[Import("UpdateMySQLConfig", PluginType.VirtualService , "mysql", optional=true)]
		private UpdateMySQLConfigDelegate UpdateMySQLConfig = null;
		

        /// <summary>
        /// siteData and vsi are captured in the constructor. Several methods build a SiteInfo
        /// listing only this virtual service from them before calling the remote object.
        /// </summary>
        SiteData siteData;
        VirtualServiceInfo vsi;
			
			/// <summary>
			/// PowerToolList holds the tool type IDs that should be enabled. Provision and
			/// UpdateItems reconcile the database against it.
			/// </summary>
			public Minonex.Services.PowerTools.PowerToolsVSCConfig config = null;
        
			/// <summary>
			/// Not optional, unlike the imports above. Every database method obtains its DBManager
			/// through this delegate.
			/// </summary>
			[Import("GetDBConnection", PluginType.Component, "ConfigManager")]
			private ConfigGetDBConnection GetDBConnection = null;

			/// <summary>
			/// Name of the serialized instance table. Export writes it inside the data folder and
			/// Import reads it from there.
			/// </summary>
			private const string c_pt_instance = "ptinstance.xml";
			
		public PowerToolsVirtualServiceComponent(VirtualServiceComponentData vscData, 
			IVirtualService vs, SiteData site) : base( vscData, vs, site )
		{
			siteData = site;
			vsi = vs.Info;
			// Both remote objects are created here, so every method can rely on them being
			// non-null.
			_RemoteObject = new PowerToolsBackendServer();
			m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
		}
		
		public MinonexBackendLib.MinonexServiceBackend m_eblib_RemoteObject;
		
		protected PowerToolsRemotingInterface _RemoteObject;

        public override void Provision()
        {
			ActionLog.Info( "PowerTools: Provision" );
			// Adds rows for newly listed tool types after their dependency checks and deletes rows
			// for types no longer listed.
			UpdatePowerToolDatabase(config.PowerToolList);
        }

        public override void Destroy()
        {
			ActionLog.Info( "PowerTools: Destroy" );
			try
			{
				// The tool list is emptied before the instances are uninstalled. The catch only
				// logs, so Destroy never throws, and the first failing step ends the loop with
				// later instances left in place.
				UpdatePowerToolDatabase(new int[0]);
				PowerToolInstanceData[] instData = GetPowerToolInstanceDataList(null);
            
				ArrayList l = new ArrayList();
				l.Add(vsi);
				// Wraps this single VirtualServiceInfo in an array so the remote calls see only
				// this service.
				SiteInfo svcinfo = new SiteInfo(siteData, (VirtualServiceInfo[]) l.ToArray(typeof(VirtualServiceInfo)));
            
				foreach(PowerToolInstanceData ds in instData)
				{
					this.Uninstall(ds.InstanceID, svcinfo);
				}
			}
			catch(Exception e) 
			{
				ActionLog.Warn( "Powertools destroy failed : " + e.Message );
			}
        }
        public override void Start()
        {
        }

        public override void Stop() 
        {
        }
        
        public override void Refresh()
        {
        }

		public override void ChangeMainAdminPassword(string username, string newPassword)
		{
			ActionLog.Info("Updating password for powertool instances");
			try
			{	
				// Each instance's stored config is deserialized and passed with its tool key.
				// Unlike Destroy and Export, this SiteInfo carries site data only. Any failure is
				// logged, not rethrown, and stops the loop.
				PowerToolInstanceData[] instData = GetPowerToolInstanceDataList(null);
				SiteInfo siteInfo = new SiteInfo(siteData);
	    		
				foreach ( PowerToolInstanceData ptid in instData )
				{
					PowerToolXMLData xmldata = new PowerToolXMLData(ptid);
					IDictionary conf = MinonexFormatter.Deserialize( ptid.InstanceData ) as IDictionary;
					_RemoteObject.ChangePassword(xmldata.Key, siteInfo, username, newPassword, conf);
				}
			}
			catch(Exception e)
			{
				ActionLog.Warn( "Password update for Powertools failed : " + e.Message );
			}
		}

        protected override void UpdateItems(string[] items)
        {
            // Only the "PowerToolList" item triggers work. Other changed item names are ignored.
            foreach(String s in items)
            {
                if(s == "PowerToolList")
                {
                    ActionLog.Info( "PowerTools: Updating power tool list" );
                    UpdatePowerToolDatabase(config.PowerToolList);
                }
            }
        }

		[ExecutionTimeout(ExecutionTimeoutType.HighMedium /*5 minutes*/)]
		public override void Export(string datafolderpath)
		{
			ActionLog.Info("PowertoolsVirtualServiceComponent :: Export called");
            
			ArrayList l = new ArrayList();
			l.Add(vsi);
			SiteInfo svcinfo = new SiteInfo(siteData, (VirtualServiceInfo[]) l.ToArray(typeof(VirtualServiceInfo)));
            
			try
			{
				PowerToolInstanceData[] instData = GetPowerToolInstanceDataList(null);
				// For each instance, the remote object exports it first, then the instance's files
				// are copied into the data folder.
				foreach(PowerToolInstanceData ds in instData)
				{
					PowerToolXMLData xmldata = new PowerToolXMLData(ds);
					_RemoteObject.Export(datafolderpath, ds, xmldata.Key,svcinfo);
					
					// copying powertool directory
					IDictionary conf = MinonexFormatter.Deserialize( ds.InstanceData ) as IDictionary;
					// The stored config must contain install_loc and url_path. A missing key gives
					// null, and ToString then throws, which sends the whole export to the catch.
					string destnpath = conf["install_loc"].ToString();
					// For example, a datafolderpath of "D:\exp" and a url_path of "blog" give
					// "D:\exp\blog".
					string sourcepath = datafolderpath + "\\" + conf["url_path"].ToString();
					m_eblib_RemoteObject.RecursiveDirectoryCopy (destnpath, sourcepath, null);
				}
				
				// Export Instance table data Also
				string instancefile = string.Format("{0}\\{1}", datafolderpath, c_pt_instance);
				// The instance table is serialized only after every instance copy has succeeded.
				// Any earlier exception skips it.
				ExportInstance(instancefile,datafolderpath);
			}
			catch(Exception e)
			{
				ActionLog.Warn("Unable to export powertool instances. Error: ", e.Message);
			}
		}
		
		[ExecutionTimeout(ExecutionTimeoutType.HighMedium /*5 minutes*/)]
		public override void Import(string datafolderpath)
		{
			ActionLog.Info("PowertoolsVirtualServiceComponent :: Import called");
            
			ArrayList l = new ArrayList();
			l.Add(vsi);
			SiteInfo svcinfo = new SiteInfo(siteData, (VirtualServiceInfo[]) l.ToArray(typeof(VirtualServiceInfo)));

			try
			{
				// Import Instances first
				string instancefile = string.Format("{0}\\{1}", datafolderpath, c_pt_instance);
				// Instances are inserted first so that the list query below returns the imported
				// rows. A failure here is only logged, and the second pass still runs over
				// whatever rows exist.
				ImportInstances(instancefile);
			}
			catch(Exception e)
			{
				ActionLog.Warn("Unable to import powertools instances. Error: ", e.Message);
			}	
			
			try
			{
				PowerToolInstanceData[] instData = GetPowerToolInstanceDataList(null);
				foreach(PowerToolInstanceData ds in instData)
				{
					PowerToolXMLData xmldata = new PowerToolXMLData(ds);
					_RemoteObject.Import(datafolderpath, ds, xmldata.Key,svcinfo);
					
					IDictionary conf = MinonexFormatter.Deserialize( ds.InstanceData ) as IDictionary;
					// The MySQL config is refreshed only when the stored config has a dbname, a
					// directory with that name exists under the data folder, and the tool's
					// dependency list has a "mysql" key.
					if (conf.Contains("dbname")) { //Checking String is present
						string sourcepath = datafolderpath + "\\" + conf["dbname"].ToString();
						//Checking Database Directory is present
						if (System.IO.Directory.Exists(sourcepath)) {
								IDictionary hasht_b = xmldata.DependingList.scht;
								foreach (string str in hasht_b.Keys) {
									//if depending vsc is MySQL
									if (str == "mysql") {
										//If UpdateConfig supported update database.
										if(UpdateMySQLConfig!=null)
											UpdateMySQLConfig((string)conf["dbname"],"PTupdate");
		      						}
								}
			      			}
					 }
				}
			}
			catch(Exception e)
			{
				ActionLog.Warn("Unable to import powertool instances. Error: ", e.Message);
			}
		}
		
		/// <summary>
		/// The parameter shadows the constant and holds the full file path. Instances with null
		/// InstanceData are left out, and each remaining row is written as its own hashtable.
		/// </summary>
		private void ExportInstance (string c_pt_instance, string datafolderpath)
		{
			ArrayList ptarr = new ArrayList();
			PowerToolInstanceData[] instData = GetPowerToolInstanceDataList(null);
			foreach (PowerToolInstanceData ds in instData) {
				if ( ds.InstanceData != null) 
					ptarr.Add( ds.ToHashtable() );
			}
			m_eblib_RemoteObject.SerializeToFile(c_pt_instance, ptarr);
		}
		
		private void ImportInstances (string c_pt_instance)
		{
			// Each hashtable becomes a new row, and its OUID is overwritten with this site's OUID
			// so exported rows attach to this site. Inserts run one by one with no transaction, so
			// a failure leaves the earlier rows in place.
			DBManager dbm = GetDBConnection();
			ArrayList ptarr = (ArrayList) m_eblib_RemoteObject.DeserializeFromFile (c_pt_instance);
			foreach ( Hashtable ht in ptarr )
			{
				PowerToolInstanceData ds = new PowerToolInstanceData (ht);
				ds.OUID = siteData.OUID;
				ds.insert(dbm);
			}
		}
		
		/// <summary>
		/// Builds old_dict keyed by type ID from the current rows. Types missing from the new list
		/// are deleted, and listed types without a row are inserted. For example, rows for types 1
		/// and 2 with a list of {2,3} delete type 1 and insert type 3.
		/// </summary>
		private void UpdatePowerToolDatabase(int[] new_powertool_list)
		{
			// Get the old list
			PowerToolData[] list = GetPowerToolsList(null);
			IDictionary old_dict = new Hashtable();
			foreach(PowerToolData data in list)
			{
				old_dict[data.TypeID.ID] = data;
			}
            
			// Create Hashtables for quick searching in dictionary
			IDictionary new_dict = new Hashtable();
			if(config.PowerToolList != null)
			{
				foreach(int id in new_powertool_list)
				{
					new_dict[id] = id;
				}
			}
            
			ArrayList remove_list = new ArrayList();
			// Find the Powertools to be deleted
			foreach(PowerToolData data in list)
			{
				int typeid = data.TypeID.ID;
				if(!new_dict.Contains(typeid))
				{
					remove_list.Add(typeid);
				}
			}
            
			// Find the powertools to be added
			ArrayList add_list = new ArrayList();
			if(config.PowerToolList != null)
			{
				foreach(int id in config.PowerToolList)
				{
					if(! old_dict.Contains(id))
					{
						// Runs before the transaction opens, so a failed dependency check throws
						// with nothing written.
						CheckDependingList(id); //checking Depending VSC
						add_list.Add(id);
					}
				}
			}
			OUKey ouid = virtualService.Data.OUID;
            
			// Make changes to the database
			DBManager dbm = GetDBConnection();
			// All deletions and then all insertions run in one transaction. Any exception rolls
			// everything back and is rethrown to the caller.
			dbm.beginTransaction();
			try
			{
				foreach(int id in remove_list)
				{
					PowerToolData data = (PowerToolData) old_dict[id];
					// Rows are deleted by their PTID key, which is looked up from old_dict by type
					// ID.
					DeleteQ_PowerToolData(dbm, ouid, data.PTID);
				}
				foreach(int id in add_list)
				{
					InsertQ_PowerToolData(dbm, ouid, id);
				}
				dbm.commitTransaction();
			}
			catch
			{
				dbm.rollbackTransaction();
				throw;
			}
		}
        
        //no transaction should be started
		private void InsertQ_PowerToolData(DBManager dbm, OUKey ouid, int typeid)
		{
			PowerToolData data = new PowerToolData();
			data.OUID = ouid;
			data.TypeID = new PowerToolTypeKey(typeid);
			data.insertQ(dbm);
		}

		//no transaction should be started
		private void DeleteQ_PowerToolData(DBManager dbm, OUKey ouid, PowerToolKey2 ptkey)
		{
			// The delete is limited to both this OU and the tool key. It is queued on dbm rather
			// than executed here.
			DBManager.SearchString search = new DBManager.SearchString(ouid.WhereClause);
			search.AddWhere(ptkey.WhereClause);
			dbm.QueueRequests(new DBManager.Delete(PowerToolData.TABLE_NAME, search)); 
		}
		
		private void CheckDependingList (int typeid)
		{
			string str;
			Hashtable hasht = new Hashtable();
			// Parses the type's DependingList XML from its /dependinglist root. Each top-level key
			// names a component that must be present on this virtual service, and its inner pairs
			// are config settings to verify.
			PowerToolTypeData powertoolData = GetPowerToolTypeData(new PowerToolTypeKey(typeid));
			System.IO.StringReader reader = new System.IO.StringReader(powertoolData.DependingList);
			XmlDocument xdoc = new XmlDocument();
			xdoc.Load(reader);
			XmlNode root = xdoc.SelectSingleNode("/dependinglist");
			PowerToolDependingList dependingList = new PowerToolDependingList(root);
			foreach (string component in dependingList.scht.Keys)
			{
				if (! CheckVirtualServiceComponent(component))
				{
					// Throws on the first unselected component, which aborts
					// UpdatePowerToolDatabase before any database change.
					throw new Exception("Powertool depends on " + component + " which is not selected");
				}
				
				hasht = (Hashtable) dependingList.scht[component];
				foreach (string str_key in hasht.Keys)
				{
					str = (string) hasht[str_key];
					// Each inner key is a config name and each value is its expected value. Only
					// the name decides what gets checked.
					CheckVirtualServiceComponentConfig(str_key,str);
				}
			}
		}
		
		private bool CheckVirtualServiceComponent (string servicecomponent)
		{
			// Linear, case-sensitive match against the component names configured on this virtual
			// service.
			VirtualServiceComponentData [] vscArr = vsi.VirtualServiceComponents;
			foreach (VirtualServiceComponentData vsc in vscArr)
			{
				if (vsc.ComponentName == servicecomponent)
				{
					return true;
				}
			}
			return false;
		}
		
		private void CheckVirtualServiceComponentConfig (string configName, string configValue)
		{
			// Only "EnableDotNet" is checked, and only when the w3svc property was imported. Any
			// other setting name passes without a check.
			switch (configName)
			{
				case "EnableDotNet":
					if (IsDotNetEnabled != null)
					{
						if (IsDotNetEnabled() != true)
						{
							throw new Exception("Tool selected in powertool requires .Net enabled");
						}
					}
					break;
			}
		}


		// ADM Function Calls
		[ActionLogVerbose("MSGID_WVH_28409E5E")]
		[SvcMethod(UpdateMode.Read)]
		public PowerToolData[] GetPowerToolsList(SearchObject search)
		{
			DBManager dbm = GetDBConnection();
			if(search == null)
			{
				search = new SearchObject();
			}
			// The caller's SearchObject is modified in place. A null search becomes a filter on
			// this virtual service's OUID alone.
			search.AddComparison("OUID", virtualService.Data.OUID.ID);
			DBManager.TableSpec tableSpec = new DBManager.TableSpec(PowerToolData.VIEW_NAME);
			DataSelect contactSelect = new DataSelect(tableSpec, search, typeof(PowerToolData));
			dbm.ExecuteBatch(contactSelect);
			return (PowerToolData[])contactSelect.result;
		}

		[SvcMethod(UpdateMode.Read)]
		[ActionLogVerbose("MSGID_WVH_37CE7D00")]
		public EDictionary[] GetPowerToolsListAsDictionary(SearchObject search)
		{
			PowerToolData[] list = GetPowerToolsList(search);
            
			// Convert data structure to dictionary
			ArrayList darr = new ArrayList();
			// Copies seven display fields per tool into a new dictionary, in the same order as the
			// list query.
			foreach(PowerToolData ds in list)
			{
				// Contains only non-critical data for now.
				EDictionary dict = new EDictionary();
				dict["Version"] = ds.Version;
				dict["DisplayName"] = ds.DisplayName;
				dict["Description"] = ds.Description;
				dict["IconMimeType"] = ds.IconMimeType;
				dict["URL"] = ds.URL;
				dict["Status"] = ds.Status;
				dict["InstanceCount"] = ds.InstanceCount;	

				darr.Add(dict);
			}
			
			return (EDictionary[]) darr.ToArray(typeof(EDictionary));
		}

		[SvcMethod(UpdateMode.Read)]
		[ActionLogVerbose("MSGID_WVH_29615420")]
		public PowerToolInstanceData[] GetPowerToolInstanceDataList(SearchObject search)
		{
			DBManager dbm = GetDBConnection();
			if(search == null)
			{
				search = new SearchObject();
			}
			// Same OUID scoping as GetPowerToolsList, applied to the instance view.
			search.AddComparison("OUID", virtualService.Data.OUID.ID);
			DBManager.TableSpec tableSpec = new DBManager.TableSpec(PowerToolInstanceData.VIEW_NAME);
			DataSelect ds = new DataSelect(tableSpec, search, typeof(PowerToolInstanceData));
			dbm.ExecuteBatch(ds);
			return (PowerToolInstanceData[])ds.result;
		}
        
   		[ActionLogVerbose("MSGID_WVH_24005E4")]
		[SvcMethod(UpdateMode.Read)]
		public PowerToolInstanceData GetPowerToolInstanceData(PowerToolInstanceKey key)
		{
			// Public reads take no update lock.
			return GetPowerToolInstanceData(key, false);
		}

		protected PowerToolInstanceData GetPowerToolInstanceData(PowerToolInstanceKey key, bool forUpdate)
		{
			DBManager dbm = GetDBConnection();
			OUKey ouid = virtualService.Data.OUID;
			DBManager.SearchString search = new DBManager.SearchString(ouid.WhereClause);
			search.AddWhere(key.WhereClause);
			DBManager.TableSpec tableSpec = new DBManager.TableSpec(PowerToolInstanceData.VIEW_NAME,
				                              forUpdate ? "(UPDLOCK)" : null);
			PowerToolInstanceData data = new PowerToolInstanceData();
			dbm.ExecuteBatch(new SingleDataSelect(tableSpec, search, data));
			return data;
		}


		[SvcMethod(UpdateMode.Read)]
		[ActionLogVerbose("MSGID_WVH_37C52CD1")]
		public PowerToolImage GetPowerToolImage(PowerToolTypeKey key)
		{
			DBManager dbmanager = GetDBConnection();
			DBManager.SearchString search = new DBManager.SearchString(key.WhereClause);
			string tablename = PowerToolTypeData.TABLE_NAME;
			PowerToolImage image = new PowerToolImage();
			// The MIME type is fixed, whatever the stored icon holds. The method returns null when
			// the type row has no Icon data.
			image.MimeType = "image/gif";
			image.Data =  dbmanager.getLargeObject(tablename, search, "Icon");
			if(image.Data != null)
			{
				return image;
			}
			else
			{
				return null;
			}

		}

   		[ActionLogVerbose("MSGID_WVH_249E3A35")]
		[SvcMethod(UpdateMode.Read)]
		public PowerToolXMLData GetPowerToolXMLData(PowerToolTypeKey key)
		{
			DBManager dbmanager = GetDBConnection();
			DBManager.SearchString search = new DBManager.SearchString(key.WhereClause);
			string tablename = PowerToolTypeData.TABLE_NAME;
			// Reads the type's Data column as XML. The method returns null when no value is found.
			string st = dbmanager.singleSelect(tablename, "Data", search) as string;
			if(st == null){
				return null;
			}
			return new PowerToolXMLData(new System.IO.StringReader(st));
		}
	
   		[ActionLogVerbose("MSGID_WVH_1D1663BF")]
		[SvcMethod(UpdateMode.Read)]
		public PowerToolTypeData GetPowerToolTypeData(PowerToolTypeKey typeid) {
			DBManager dbmanager = GetDBConnection();
			DBManager.SearchString search = new DBManager.SearchString(typeid.WhereClause);
			DBManager.TableSpec PWSERS = new DBManager.TableSpec( PowerToolTypeData.TABLE_NAME );

			PowerToolTypeData data = new PowerToolTypeData();
			// Unlike the instance queries, type lookups are not filtered by OUID.
			dbmanager.ExecuteBatch((DBManager.SQLStatement)new SingleDataSelect(PWSERS, search, data));
            return data;
		}
        
  		[SvcMethod(UpdateMode.Read)]
		[ActionLogAttribute("MSGID_WVH_2137E80B")]
		public void Install(PowerToolTypeKey typeid, SiteInfo siteinfo, IDictionary instance_conf)
		{
			DBManager dbm = GetDBConnection();
			PowerToolXMLData powertoolData = GetPowerToolXMLData(typeid);
			bool mysql_inst = false;
			// The tool's dependency list decides whether the MySQL quota check and config hook
			// apply.
			IDictionary depend_list = powertoolData.DependingList.scht;
			/*
			 * If mysql to be installed,
			 * Checks Database Limit for Account and if gets exceeded throw exception.
			 */
			foreach (String str in depend_list.Keys) {
				if (str == "mysql") {
					if ((TotalMySQLDatabaseCount != null) && (CurrentMySQLDatabaseCount != null)) {
						// With a total of 10 and a current count of 10, this throws before any
						// remote install. mysql_inst is set only when both counters were imported,
						// so without them both the check and the config hook are skipped.
						if (TotalMySQLDatabaseCount() == CurrentMySQLDatabaseCount()) {
							throw new Exception("Creating MySQL database failed since database Quota exceeded");
						}
						mysql_inst = true;
					}
				}
			}
			// The remote install runs before the instance row is written. There is no transaction
			// here.
			_RemoteObject.Install(powertoolData.Key, siteinfo, instance_conf);
            
			// For MySQL Account config, update file on demand.
			if (mysql_inst && (UpdateMySQLConfig!=null)) {
				// The config hook expects instance_conf to carry "dbname".
				UpdateMySQLConfig((string)instance_conf["dbname"],"Add");
			}

			// The whole instance_conf is stored serialized in InstanceData. Edit, Uninstall,
			// Export and the password change deserialize it later.
			string instanceConfigStr = MinonexFormatter.Serialize(instance_conf);
			// Insert to database
			PowerToolInstanceData ptsptr = new PowerToolInstanceData();
			ptsptr.OUID = siteinfo.Site.OUID;
			ptsptr.OUName = siteinfo.Site.Name;
			ptsptr.TypeID = typeid;
			ptsptr.InstanceDescription = instance_conf["inst_description"] as string;
			ptsptr.InstanceData = instanceConfigStr;
			ptsptr.insert(dbm);

			//start of ASPdotnet version handling; reconfigure assistant updater.
			if (ASPDotNetVersion != null && ASPDotNetVersion() == "2.0.50727.0")
			{
				_RemoteObject.HandleASPNetVersionChange(powertoolData.Key,siteinfo,instance_conf, false);
			}
			//end of ASPNET version handling
		}
        
        //*************** Edit ********************
		[SvcMethod(UpdateMode.Read)]
		[ActionLogAttribute("MSGID_WVH_1F0297F7")]
		public void Edit(PowerToolInstanceKey ptikey, SiteInfo siteinfo, IDictionary instance_conf) {

			DBManager dbm = GetDBConnection();
			dbm.beginTransaction();
			try
			{
				// Reads with an update lock inside the transaction. A row without stored data
				// starts from an empty config.
				PowerToolInstanceData ptds = GetPowerToolInstanceData(ptikey, true);
				IDictionary conf;
				if (ptds.InstanceData == null) {
					conf = new Hashtable();
				} else {
					conf = MinonexFormatter.Deserialize( ptds.InstanceData ) as IDictionary;
				}
				// change the values.
				IDictionaryEnumerator em = instance_conf.GetEnumerator();
				while(em.MoveNext())
				{
					// Entries in instance_conf overwrite stored ones, and all others are kept. For
					// example, a stored {a:1,b:2} merged with {b:3} becomes {a:1,b:3}.
					conf[em.Key] = em.Value;
				}
                
				PowerToolXMLData xmldata = new PowerToolXMLData(ptds);
				// The remote edit gets the merged config before the row is saved. An exception
				// rolls back the transaction and is rethrown.
				_RemoteObject.Edit(xmldata.Key, siteinfo, conf);
                
				string instanceConfigStr = MinonexFormatter.Serialize(conf);
				ptds.InstanceData = instanceConfigStr;

				// Insert to database
				ptds.set(dbm);
				dbm.commitTransaction();
			}
			catch
			{
				dbm.rollbackTransaction();
				throw;
			}
		}
        
   		[ActionLogAttribute("MSGID_WVH_35446CD5")]
		[SvcMethod(UpdateMode.Read)]
		public void Uninstall(PowerToolInstanceKey ptikey, SiteInfo siteinfo)
		{
			DBManager dbm = GetDBConnection();
			// The instance is read and its config deserialized before the transaction opens.
			PowerToolInstanceData data = GetPowerToolInstanceData(ptikey, false);
			PowerToolXMLData xmldata = new PowerToolXMLData( data);
			IDictionary instanceConfig = MinonexFormatter.Deserialize(data.InstanceData) as IDictionary;
			dbm.beginTransaction();
			try
			{
				OUKey ouid = virtualService.Data.OUID;
				DBManager.SearchString search = new DBManager.SearchString(ouid.WhereClause);
				search.AddWhere(ptikey.WhereClause);
				// The row is deleted inside the transaction before the remote uninstall. If the
				// remote call or the MySQL hook throws, the rollback restores the row.
				dbm.delete(PowerToolInstanceData.TABLE_NAME, search);

				_RemoteObject.Uninstall(xmldata.Key, siteinfo, instanceConfig);
				//reconfigure MySQL config file.
				IDictionary depend_list = xmldata.DependingList.scht;
				foreach (String str in depend_list.Keys) {
					if (str == "mysql") {
						//If UpdateConfig supported update it.
						if(UpdateMySQLConfig!=null)
							UpdateMySQLConfig((string)instanceConfig["dbname"],"Del");
						// Stops at the first "mysql" key, so the hook runs at most once per
						// uninstall.
						break;
		      		}
		      	}
				dbm.commitTransaction();
			}
			catch
			{
				dbm.rollbackTransaction();
				throw;
			}
			
		}
        
   		[ActionLogVerbose("MSGID_WVH_9A566DC")]
		[SvcMethod(UpdateMode.Read)]
		public IDictionary GetInstanceConfiguration(PowerToolTypeKey key, SiteInfo siteinfo) {

			PowerToolXMLData xmldata = GetPowerToolXMLData(key);
			// Looks up the tool's XML only to get the key the remote object needs.
			return _RemoteObject.GetInstanceConfiguration(xmldata.Key, siteinfo);
		}
    
		[Import("HandleASPNetVersionChangeAfterUpdate", PluginType.VirtualService,
			"w3svc")]
		public void HandleASPNetVersionChangeAfterUpdate(String ASPDotNetVersion)
		{
			// enable is false for the exact version string used in Install and true for any other
			// value. The rollback below applies the opposite value.
			bool enable = false;
			Hashtable ht = new Hashtable();
			if (ASPDotNetVersion == "2.0.50727.0")
			{
				enable = false;
			}
			else
			{
				enable = true;
			}
			PowerToolInstanceData[] tempinstData = GetPowerToolInstanceDataList(null);

			ArrayList l = new ArrayList();
			l.Add(vsi);

			SiteInfo siteInfo = new SiteInfo(siteData, (VirtualServiceInfo[]) l.ToArray(typeof(VirtualServiceInfo)));
			foreach (PowerToolInstanceData ptid in tempinstData)
			{
				// Each instance is re-read by its ID, and its current stored config is used rather
				// than the list row.
				PowerToolInstanceData curInstData = GetPowerToolInstanceData(ptid.InstanceID, false);
				PowerToolXMLData qdardata = new PowerToolXMLData(curInstData);
				IDictionary conf = MinonexFormatter.Deserialize( curInstData.InstanceData ) as IDictionary;
				IDictionary hsht = (IDictionary)qdardata.DependingList.scht[("w3svc")];
				// Only instances whose w3svc dependencies name "EnableDotNet" are switched. Others
				// are skipped.
				if (hsht != null && hsht.Contains("EnableDotNet"))
				{
					try
					{
						_RemoteObject.HandleASPNetVersionChange(qdardata.Key,siteInfo,conf,enable);
						// Recorded only after a successful switch so the rollback loop reverts
						// just the instances that changed. ht is keyed by its running count, so
						// every switched instance gets its own entry.
						ht[ht.Count] = ptid;
					}
					catch (Exception e)
					{
						// Reverts each recorded instance with the opposite flag, then rethrows. An
						// exception thrown during the revert replaces the original one.
						foreach (Object oh in ht.Values)
						{
							PowerToolInstanceData temptid = (PowerToolInstanceData) oh;
							curInstData = GetPowerToolInstanceData(temptid.InstanceID, false);
							qdardata = new PowerToolXMLData(curInstData);
							conf = MinonexFormatter.Deserialize(curInstData.InstanceData) as IDictionary;
							hsht = (IDictionary)qdardata.DependingList.scht[("w3svc")];
							if (hsht != null && hsht.Contains("EnableDotNet"))
							{
								_RemoteObject.HandleASPNetVersionChange(qdardata.Key, siteInfo , conf, !enable);
							}
						}
						throw;
					}
				}
			}
        }
       
	}
}
