/*
 * Provider-level data access built on the reseller configuration manager. It adds, reads and
 * removes services with their components, component instances, monitor types, instances and logs,
 * system servers and their plugins, global config and site listings. Most methods build a data
 * object or a search, given as a name/value array, a Hashtable or a SearchObject. They hand it to
 * the inherited insertData, getData, setData, deleteData, listData or setSingleField helpers.
 * Removals delete child rows before the parent: components before a service, plugins before a
 * server. Access mode is UPDATE for every OU and user.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;

namespace Minonex.ProvEngine
{
	public class ISPConfigManager: ResellerConfigManager
	{
		public ISPConfigManager(DBManager dbm, string contextName, LoginRole contextRole,
			string realOUName) : base(dbm, contextName, contextRole, realOUName) {}


		public int AddService(ServiceInfo serviceInfo)
		{
			ServiceData sdata = serviceInfo.Service;
			// The service row goes in first, because each component copies sdata.ServiceID after
			// this insert to link itself to the service.
			insertData(sdata);

			foreach(ServiceComponentData scdata in serviceInfo.ServiceComponents)
			{
				scdata.ServiceID = sdata.ServiceID;
				insertData(scdata);
			}
			return(sdata.ServiceID.ID);
		}
		public void RemoveService(ServiceKey sKey)
		{
			// Only the component IDs are selected, and each is deleted by primary key so no
			// component row is left pointing at a removed service.
			string[] colNames = new string[] { "ServiceComponentID" };
			// select all serviceCompoents of te service.
			Hashtable[] tables = dbm.select(ServiceComponentData.TABLE_NAME, colNames, sKey.WhereClause);
			
			// delete the service components  first before the service
			foreach(Hashtable columnValues in tables)
			{
				// The column value is unboxed as int, so the ID column must come back as an int.
				deleteData((int)columnValues["ServiceComponentID"], 
					ServiceComponentData.TABLE_NAME, ServiceComponentData.PRIMARY_KEY);
			}
			deleteData(sKey);
		}
		public override ServiceInfo GetService(ServiceKey serviceKey)
		{
			ServiceInfo serviceInfo = new ServiceInfo();

			// The key's ID is resolved before the fetch, so the component and quota-group lookups
			// use the same resolved ID.
			serviceKey.ID = this.getID(serviceKey);
			getData(serviceKey, serviceInfo.Service);
			serviceInfo.ServiceComponents = ListServiceComponents(serviceKey);
			serviceInfo.QuotaGroups = GetServiceQuotaGroups(serviceKey);

			return serviceInfo;
		}

		public void EnableDisableService(ServiceKey key, bool status)
		{
			// The status update runs in its own transaction. Any exception rolls it back and is
			// rethrown unchanged.
			BeginTransaction();
			try
			{
				setSingleField(key, "ServiceStatus", status);
				CommitTransaction();
			}
			catch
			{
				RollbackTransaction();
				throw;
			}
		}

		public int AddServiceComponent(ServiceComponentData data)
		{
			return insertData(data);
		}
		public void RemoveServiceComponent(ServiceComponentKey scKey)
		{
			deleteData(scKey);
		}

		public int AddServiceComponentInstance(int resourceID, 
			ServiceComponentKey sc, EDictionary config)
		{
			// The component is loaded so the new instance can copy both its component ID and its
			// service ID. The instance starts enabled.
			ServiceComponentData scdata = GetServiceComponent(sc);
			ServiceComponentInstanceData scidata = new ServiceComponentInstanceData();
			scidata.ResourceID = resourceID;
			scidata.ServiceComponentID = scdata.ServiceComponentID;
			scidata.ServiceID = scdata.ServiceID;
			scidata.config = config;
			scidata.Status = true;

			return insertData(scidata);

		}

		public override ServiceComponentInstanceData[] ListServiceComponentInstances(ServiceComponentKey scKey)
		{
			// The search array pairs a column name with a value, here the component primary key
			// with the key's multi-value SQL.
			object[] search = new object[] 
			{ ServiceComponentData.PRIMARY_KEY, scKey.GetMultiSql()};
			return (ServiceComponentInstanceData[])listData(ServiceComponentInstanceData.VIEW_NAME, search, 
				typeof(ServiceComponentInstanceData));
		}

		public override ServiceComponentInstanceData[] ListServiceComponentInstances(SearchObject search)
		{
			return (ServiceComponentInstanceData[])listData(ServiceComponentInstanceData.VIEW_NAME, search,
				typeof(ServiceComponentInstanceData));
		}

		public override ServiceComponentInstanceData[] ListServiceComponentInstances(params int[] resourceIDs)
		{
			// Matches rows whose ResourceID is any of the given IDs. Because of params, a call
			// with no arguments passes an empty array.
			object[] search = new object[] {"ResourceID", resourceIDs};
			return (ServiceComponentInstanceData[])listData(ServiceComponentInstanceData.VIEW_NAME,
				search, typeof(ServiceComponentInstanceData));
		}

		public MonitorTypeData[] ListMonitorTypes()
		{
			return (MonitorTypeData[])listData(MonitorTypeData.VIEW_NAME,typeof(MonitorTypeData));
		}
		public MonitorTypeData[] ListMonitorTypes(ServiceComponentKey sckey)
		{
			// Same name/value form, with the key's ID passed as a string.
			string[] search = { "ServiceComponentID", sckey.ID.ToString() };
			return (MonitorTypeData[])listData(MonitorTypeData.VIEW_NAME, search, typeof(MonitorTypeData));
		}
		public MonitorTypeData[] ListMonitorTypes(MonitorTypeKey mk)
		{
			// Reads the table rather than the view, filtered by the key's own where clause.
			return (MonitorTypeData[])listData(MonitorTypeData.TABLE_NAME, mk.WhereClause, typeof(MonitorTypeData));
		}
		public MonitorInstanceData[] ListMonitorInstances()
		{
			return (MonitorInstanceData[])listData(MonitorInstanceData.VIEW_NAME, typeof(MonitorInstanceData));
		}
		public MonitorInstanceData[] ListMonitorInstances(ServiceComponentInstanceKey scikey)
		{
			// Filters by the instance ID and also by the current reseller's OUID.
			Hashtable search = new Hashtable();
			search.Add("ServiceComponentInstanceID", 
				scikey.ID.ToString());
			search.Add("OUID", Reseller.OUID.ID);

			return (MonitorInstanceData[])listData(MonitorInstanceData.VIEW_NAME, 
				search, typeof(MonitorInstanceData));
		}
		public int AddMonitorInstance(int monitorTypeID, int serviceComponentInstanceID, 
			int instanceStatus)
		{
			MonitorInstanceData mi = new MonitorInstanceData();
			mi.MonitorTypeID = new MonitorTypeKey(monitorTypeID);
			mi.ServiceComponentInstanceID = new ServiceComponentInstanceKey(serviceComponentInstanceID);
			mi.InstanceStatus = instanceStatus;

			return insertData(mi);
		}
		public int AddMonitorLog(int monitorInstanceID, int logstatus)
		{
			MonitorLogData mld = new MonitorLogData();
			mld.MonitorInstanceID = new MonitorInstanceKey(monitorInstanceID);
			mld.LogStatus = logstatus;
			return insertData(mld);
		}

		public void SetGlobalConfigData(string name, string category, EDictionary data)
		{ 
			// Passes null as the OU key. GetConfigData never passes null, because it substitutes
			// the manager's own OU.
			_SetConfigData(null, name, category, data);
		}

		public EDictionary GetConfigData(OUKey ouKey, string name, string category)
		{
			// A null OU key falls back to this manager's own OU.
			if(ouKey==null) 
			{
				return _GetConfigData(this.OU.OUID, name, category);
			}

			return _GetConfigData(ouKey, name, category);
		}

		/// <summary>
		/// Acess Mode Methods
		/// </summary>
		public override UpdateMode AccessMode(OUKey oukey)
		{
			// Every OU gets UPDATE, whatever the key. The user overload below delegates here, so
			// the user key has no effect.
			return UpdateMode.UPDATE;
		}

		public override UpdateMode AccessMode(OUKey oukey, UserKey userKey)
		{
			return AccessMode(oukey);
		}

		public SystemServerData GetSystemServer(SystemServerKey server)
		{
			SystemServerData data = new SystemServerData();
			getData(server, data);
			
			return data;
		}

		public void SetSystemServerInfo(SystemServerData server)
		{
			setData(server);
		}

		public void EnableSystemServer(SystemServerKey server)
		{
			setSingleField(server, "IsEnabled", true);
		}
		public void DisableSystemServer(SystemServerKey server)
		{
			setSingleField(server, "IsEnabled", false);
		}

		public int AddSystemServer(SystemServerData data)
		{
			return insertData(data);
		}

		public void RemoveSystemServer(SystemServerKey server)
		{
			// Plugin rows that reference the server are deleted before the server row itself.
			dbm.delete(SystemServerPluginData.TABLE_NAME, 
				new object[] { SystemServerData.PRIMARY_KEY, getID(server)} );

			deleteData(server);
		}
		public SystemServerPluginData[] GetSystemServerPluginList(SystemServerKey server)
		{
			string[] search = new string[] { "SystemServerID", getID(server).ToString() };
			return (SystemServerPluginData[])listData(SystemServerPluginData.VIEW_NAME, search, 
				typeof(SystemServerPluginData));
		}

		public SystemServerPluginData[] GetSystemServerPluginList(SearchObject search)
		{
			return (SystemServerPluginData[])listData(SystemServerPluginData.VIEW_NAME, search,
				typeof(SystemServerPluginData));
		}
		public void SetSystemServerPluginInfo(SystemServerPluginData plugin)
		{
			setData(plugin);
		}

		public SiteDataList ListGlobalSiteData(SearchObject search)
		{
			// A null search becomes an empty one. The Type=Site comparison is added to the
			// caller's SearchObject, so a passed-in object is changed. The total row count is
			// written straight into list.totalCount.
			if (search == null)
				search = new SearchObject();
			SiteDataList list = new SiteDataList();
			search.AddComparison("Type", "Site");
			list.sites = (SiteData[])listData(OUData.VIEW_NAME, search, 
				typeof(SiteData), out list.totalCount, false);
			return list;
		}
	}
}
