using System;
using System.Collections;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.ProvEngine
{
	/// <summary>
	/// The engine's view of the configuration database for one signed-in caller. The class is chosen
	/// by the caller's real role (New); the context is the organisation (or, for the user role, the
	/// user) the caller works on, which differs from the real one when a reseller acts for a child:
	/// ISP and reseller contexts are a ResellerData, a site context a SiteData, a user context the
	/// UserData with its site. RealOUID is the OU named by the real login's domain, the one AccessMode
	/// measures against. Queued writes (…Q, Save…) run at FlushQueue or CommitTransaction.
	/// </summary>
	public class ConfigManager : IDisposable
	{
		protected DBManager dbm;
		protected object context;

		/// <summary>The organisation worked on: the context's OU, for a user context the user's site.</summary>
		public OUData OU { get; private set; }
		public ResellerData Reseller { get; private set; }
		public SiteData Site { get; private set; }
		public UserData User { get; private set; }
		public int RealOUID { get; private set; }
		public OUKey OUID { get { return OU.OUID; } }

		/// <summary>A manager for the real role: the provider's, a reseller's, a site's or a user's.</summary>
		public static ConfigManager New(DBManager dbm, LoginRole realRole, string contextName,
			LoginRole contextRole, string realOUName)
		{
			switch (realRole)
			{
				case LoginRole.ISP: return new ISPConfigManager(dbm, contextName, contextRole, realOUName);
				case LoginRole.Reseller: return new ResellerConfigManager(dbm, contextName, contextRole, realOUName);
				case LoginRole.SiteAdmin: return new SiteConfigManager(dbm, contextName, contextRole, realOUName);
				case LoginRole.User: return new UserConfigManager(dbm, contextName, contextRole, realOUName);
			}
			throw new InternalErrorException("Unknown login role " + realRole);
		}

		/// <summary>contextName is an OU's ShortName, for the user role a user's UserName; realOUName an OU's ShortName.</summary>
		protected ConfigManager(DBManager dbm, string contextName, LoginRole contextRole, string realOUName)
		{
			this.dbm = dbm;
			switch (contextRole)
			{
				case LoginRole.ISP:
				case LoginRole.Reseller:
					Reseller = new ResellerData();
					getData(new OUKey(contextName), Reseller);
					context = OU = Reseller;
					break;
				case LoginRole.SiteAdmin:
					Site = new SiteData();
					getData(new OUKey(contextName), Site);
					context = OU = Site;
					// The signed-in site administrator is a user of the site, whose OU UserConfigManager measures access from.
					User = new UserData { OUID = Site.OUID };
					break;
				case LoginRole.User:
					User = new UserData();
					getData(new UserKey(contextName), User);
					Site = new SiteData();
					getData(User.OUID, Site);
					OU = Site;
					context = User;
					break;
				default:
					throw new InternalErrorException("Unknown login role " + contextRole);
			}
			RealOUID = getID(new OUKey(realOUName));
		}

		/// <summary>The connection stays its owner's; a disposed manager no longer reaches it.</summary>
		public void Dispose()
		{
			dbm = null;
		}

		#region Transactions
		public void BeginTransaction() { dbm.beginTransaction(); }
		public void CommitTransaction() { dbm.commitTransaction(); }
		public void RollbackTransaction() { dbm.rollbackTransaction(); }
		public void AssertTransaction() { dbm.assertTransaction(); }
		public void FlushQueue() { dbm.FlushQueue(); }

		/// <summary>Locks the worked-on OU's row until the transaction ends.</summary>
		public void LockOU()
		{
			dbm.ExecuteBatch(new DBManager.HashSelect(new DBManager.TableSpec(OUData.TABLE_NAME, Constants.LOCKHINT),
				new string[] { OUData.PRIMARY_KEY }, new object[] { OUData.PRIMARY_KEY, OU.OUID }));
		}
		#endregion

		#region Rows
		/// <summary>The ID of the row the key names (DBNoMatchException if none), kept in the key for its callers.</summary>
		public int getID(Key key)
		{
			if (!key.isIDSet())
			{
				key.ID = Convert.ToInt32(dbm.singleSelect(key.KeyTable, key.KeyColumn, key.WhereClause));
				key.IDSet = true;
			}
			return key.ID;
		}

		public void RequestID(Key key)
		{
			RequestID(key, true);
		}

		/// <summary>
		/// Resolves the key to its row's ID in place; with checkAccess the caller must also have access
		/// to the OU that owns the row (for keys of OUs, users, a site's services and their components).
		/// </summary>
		public void RequestID(Key key, bool checkAccess)
		{
			key.ID = getID(key);
			key.IDSet = true;
			if (!checkAccess)
				return;
			if (key is UserKey)
				AccessMode(new OUKey(getID(new OUKey((UserKey)key))), (UserKey)key);
			else if (key is OUKey)
				AccessMode((OUKey)key);
			else if (key is VirtualServiceKey)
				AccessMode(new OUKey(getID(new OUKey((VirtualServiceKey)key))));
			else if (key is VirtualServiceComponentKey)
				AccessMode(new OUKey(getID(new OUKey(new VirtualServiceKey((VirtualServiceComponentKey)key)))));
		}

		/// <summary>Fills data from the row the key names, read from the data's view (else its table).</summary>
		public void getData(Key key, Data data)
		{
			getData(key, data, false);
		}

		/// <summary>forUpdate locks the row until the transaction ends.</summary>
		public void getData(Key key, Data data, bool forUpdate)
		{
			dbm.ExecuteBatch(new SingleDataSelect(new DBManager.TableSpec(Data.ViewOf(data.GetType()),
				forUpdate ? Constants.LOCKHINT : null), new object[] { key.KeyColumn, key }, data));
		}

		/// <summary>Inserts the row now and gives data its new key; returns the new ID.</summary>
		public int insertData(Data data)
		{
			return data.insert(dbm);
		}

		public void setData(Data data)
		{
			data.set(dbm);
		}

		public void deleteData(Key key)
		{
			dbm.delete(BaseTable(key), new object[] { key.KeyColumn, key });
		}

		public void deleteData(int id, string table, string primaryKey)
		{
			dbm.delete(table, new object[] { primaryKey, id });
		}

		public void deleteDataQ(Key key)
		{
			dbm.QueueRequests(new DBManager.Delete(BaseTable(key), new object[] { key.KeyColumn, key }));
		}

		public object getSingleField(Key key, string field)
		{
			return dbm.singleSelect(key.KeyTable, field, new object[] { key.KeyColumn, key });
		}

		public void setSingleField(Key key, string field, object value)
		{
			dbm.update(BaseTable(key), new object[] { field, value }, new object[] { key.KeyColumn, key });
		}

		public void setSingleFieldQ(Key key, string field, object value)
		{
			dbm.QueueRequests(new DBManager.Update(BaseTable(key), new object[] { field, value },
				new object[] { key.KeyColumn, key }));
		}

		/// <summary>Keys of a view ("v_ServiceComponent") are written through the view's table.</summary>
		static string BaseTable(Key key)
		{
			return key.KeyTable.StartsWith("v_") ? key.KeyTable.Substring(2) : key.KeyTable;
		}

		public Array listData(string table, Type type)
		{
			return listData(table, null, type);
		}

		/// <summary>The rows of table (or view) where search matches, as an array of type.</summary>
		public Array listData(string table, object search, Type type)
		{
			DataSelect s = new DataSelect(new DBManager.TableSpec(table), search, type);
			dbm.ExecuteBatch(s);
			return s.result;
		}

		/// <summary>As listData; totalCount is the number of matching rows without the search's Limit.</summary>
		public Array listData(string table, object search, Type type, out int totalCount, bool forUpdate)
		{
			DataSelect s = new DataSelect(new DBManager.TableSpec(table, forUpdate ? Constants.LOCKHINT : null), search, type);
			DBManager.CountSelect count = new DBManager.CountSelect(table, search);
			dbm.ExecuteBatch(s, count);
			totalCount = count.count;
			return s.result;
		}
		#endregion

		#region Access
		/// <summary>What the caller may do on the OU; the managers allow their own, this refuses.</summary>
		public virtual UpdateMode AccessMode(OUKey oukey)
		{
			throw new OrgAccessForbiddenException();
		}

		/// <summary>A user of an OU the caller may enter, that is not the caller: only to be seen (Read).</summary>
		public virtual UpdateMode AccessMode(OUKey oukey, UserKey userKey)
		{
			AccessMode(oukey);
			return UpdateMode.Read;
		}
		#endregion

		#region Organisations and users
		public OUData GetOU(OUKey key)
		{
			OUData ou = new OUData();
			getData(key, ou);
			return ou;
		}

		public OUData getCurrentOU()
		{
			return OU;
		}

		public OUKey GetOUID()
		{
			return OU.OUID;
		}

		/// <summary>The parent's ID; an OU without a parent hangs under the root (1).</summary>
		public int GetParent(int ouid)
		{
			object parent = dbm.singleSelect(OUData.TABLE_NAME, "ParentOUID", new object[] { OUData.PRIMARY_KEY, ouid });
			return parent == null ? 1 : Convert.ToInt32(parent);
		}

		public void SuspendResumeReseller(OUKey reseller, bool suspend)
		{
			setSingleField(reseller, "IsSuspended", suspend);
		}

		public UserData GetUserData(UserKey key)
		{
			UserData user = new UserData();
			getData(key, user);
			return user;
		}

		/// <summary>The call's database connection, which plug-ins import (ConfigGetDBConnection).</summary>
		public DBManager GetDBConnection() { return dbm; }

		/// <summary>The OU's default administrator: its persistent admin user.</summary>
		public UserData GetMainAdminData(OUKey ou)
		{
			UserData[] admins = (UserData[])listData(UserData.TABLE_NAME,
				new object[] { "OUID", ou, "IsAdmin", true, "IsPersistent", true }, typeof(UserData));
			if (admins.Length == 0)
				throw new DBNoMatchException("No main administrator for " + ou);
			return admins[0];
		}

		public UserInfo GetUser(UserKey key)
		{
			UpdateMode mode;
			return LoadUserInfo(key, out mode);
		}

		/// <summary>The user with its services; mode is the caller's access to the user.</summary>
		public UserInfo LoadUserInfo(UserKey key, out UpdateMode mode)
		{
			UserData user = GetUserData(key);
			mode = AccessMode(user.OUID, user.UserID);
			return new UserInfo(user, LoadUserServices(new object[] { UserData.PRIMARY_KEY, user.UserID }));
		}

		/// <summary>A manager for the user inside its site's manager; a user only to be seen is refused.</summary>
		internal UserManager LoadUser(UserKey key, SiteManager site)
		{
			UpdateMode mode;
			UserInfo info = LoadUserInfo(key, out mode);
			if (mode == UpdateMode.Read)
				throw new UserAccessForbiddenException(info.User.UserName);
			return new UserManager(info, site, mode, this);
		}

		public UserInfoList ListUsers(SearchObject search, bool adminsOnly, bool fullDetails)
		{
			return ListUsers(search, adminsOnly, OU.OUID, fullDetails);
		}

		/// <summary>The OU's users matching search (admins only if asked), with their services when fullDetails.</summary>
		public UserInfoList ListUsers(SearchObject search, bool adminsOnly, OUKey ou, bool fullDetails)
		{
			if (search == null)
				search = new SearchObject();
			search.AddComparison("OUID", getID(ou));
			if (adminsOnly)
				search.AddComparison("IsAdmin", true);
			UserInfoList list = new UserInfoList();
			UserData[] users = (UserData[])listData(UserData.TABLE_NAME, search, typeof(UserData), out list.totalcount, false);
			list.users = new UserInfo[users.Length];
			for (int i = 0; i < users.Length; i++)
				list.users[i] = fullDetails
					? new UserInfo(users[i], LoadUserServices(new object[] { UserData.PRIMARY_KEY, users[i].UserID }))
					: new UserInfo(users[i]);
			return list;
		}

		/// <summary>A suspended user (Enabled false) can't sign in and is passed over when its site's services stop.</summary>
		public void SuspendUser(UserKey key)
		{
			setSingleField(key, "Enabled", false);
		}

		public void ResumeUser(UserKey key)
		{
			setSingleField(key, "Enabled", true);
		}

		/// <summary>Queues the user's row, its services' and components' configuration and the removal of the dead ones (IDs).</summary>
		public void SaveUser(UserInfo info, ArrayList deadServices, ArrayList deadComponents)
		{
			info.User.setQ(dbm);
			foreach (VirtualServiceUserInfo vsu in info.Services)
			{
				if (deadServices != null && deadServices.Contains(vsu.User.PKID))
					continue;
				SaveConfig(new ConfigData[] { vsu.User });
				foreach (VirtualServiceComponentUserData c in vsu.Components)
					if (deadComponents == null || !deadComponents.Contains(c.PKID))
						SaveConfig(new ConfigData[] { c });
			}
			if (deadComponents != null && deadComponents.Count > 0)
				dbm.QueueRequests(new DBManager.Delete(VirtualServiceComponentUserData.TABLE_NAME,
					new object[] { VirtualServiceComponentUserData.PRIMARY_KEY, deadComponents.ToArray() }));
			if (deadServices != null && deadServices.Count > 0)
				dbm.QueueRequests(
					new DBManager.Delete(VirtualServiceComponentUserData.TABLE_NAME,
						new object[] { VirtualServiceUserData.PRIMARY_KEY, deadServices.ToArray() }),
					new DBManager.Delete(VirtualServiceUserData.TABLE_NAME,
						new object[] { VirtualServiceUserData.PRIMARY_KEY, deadServices.ToArray() }));
		}

		/// <summary>Queues each row's plug-in configuration.</summary>
		public void SaveConfig(ConfigData[] rows)
		{
			foreach (ConfigData row in rows)
				dbm.QueueRequests(new DBManager.Update(Data.TableOf(row.GetType()), new object[] { "config", row.config },
					new object[] { Data.PrimaryKeyOf(row.GetType()), row.PK }));
		}

		/// <summary>Inserts the user's share of a site service with its components.</summary>
		public VirtualServiceUserKey AddVirtualServiceUser(VirtualServiceUserInfo info)
		{
			insertData(info.User);
			foreach (VirtualServiceComponentUserData c in info.Components)
			{
				c.VirtualServiceUserID = info.User.VirtualServiceUserID;
				c.VirtualServiceID = info.User.VirtualServiceID;
				insertData(c);
			}
			return info.User.VirtualServiceUserID;
		}

		public VirtualServiceUserInfo GetVirtualServiceUserInfo(VirtualServiceUserKey key)
		{
			VirtualServiceUserInfo[] infos = LoadUserServices(new object[] { VirtualServiceUserData.PRIMARY_KEY, key });
			if (infos.Length == 0)
				throw new DBNoMatchException("No user service " + key);
			return infos[0];
		}

		public VirtualServiceComponentUserKey AddVirtualServiceComponentUser(VirtualServiceComponentUserData data)
		{
			return new VirtualServiceComponentUserKey(insertData(data));
		}

		public VirtualServiceComponentUserData GetVirtualServiceComponentUser(VirtualServiceComponentUserKey key)
		{
			VirtualServiceComponentUserData data = new VirtualServiceComponentUserData();
			getData(key, data);
			return data;
		}

		VirtualServiceUserInfo[] LoadUserServices(object[] where)
		{
			VirtualServiceUserData[] services = (VirtualServiceUserData[])listData(VirtualServiceUserData.VIEW_NAME,
				where, typeof(VirtualServiceUserData));
			VirtualServiceUserInfo[] infos = new VirtualServiceUserInfo[services.Length];
			for (int i = 0; i < services.Length; i++)
				infos[i] = new VirtualServiceUserInfo(services[i], (VirtualServiceComponentUserData[])listData(
					VirtualServiceComponentUserData.VIEW_NAME,
					new object[] { VirtualServiceUserData.PRIMARY_KEY, services[i].VirtualServiceUserID },
					typeof(VirtualServiceComponentUserData)));
			return infos;
		}

		/// <summary>Organisations directly under the worked-on one that match search.</summary>
		public SearchDataList ListSearchResults(SearchObject search)
		{
			if (search == null)
				search = new SearchObject();
			search.AddComparison("ParentOUID", OU.OUID.ID);
			SearchDataList list = new SearchDataList();
			list.items = (OUData[])listData(OUData.VIEW_NAME, search, typeof(OUData), out list.totalCount, false);
			return list;
		}
		#endregion

		#region Sites
		internal SiteManager LoadSite(OUKey ou)
		{
			return LoadSite(ou, (Minonex.ResourceManager.ResourceManager)null);
		}

		/// <summary>
		/// The site's manager in a new transaction (and one of rm's when given) that the manager's
		/// Save/Commit ends and its Dispose rolls back; the site's row is locked meanwhile.
		/// </summary>
		internal SiteManager LoadSite(OUKey ou, Minonex.ResourceManager.ResourceManager rm)
		{
			BeginTransaction();
			if (rm != null)
				rm.BeginTransaction();
			try
			{
				UpdateMode mode;
				SiteInfo info = _LoadSiteInfo(ou, out mode, true);
				return new SiteManager(info, SiteManagerMode(mode), this, rm, true);
			}
			catch
			{
				RollbackTransaction();
				if (rm != null)
					rm.RollbackTransaction(true);
				throw;
			}
		}

		/// <summary>inTxn false: the manager's writes run when it saves, in no transaction of its own.</summary>
		internal SiteManager LoadSite(OUKey ou, bool inTxn)
		{
			if (inTxn)
				return LoadSite(ou);
			UpdateMode mode;
			SiteInfo info = _LoadSiteInfo(ou, out mode, false);
			return new SiteManager(info, SiteManagerMode(mode), this, null, false);
		}

		/// <summary>
		/// The site's parents (its reseller, the provider) may change its services (Edit), its own
		/// administrator their configuration (Modify: what the plug-ins mark OUModifiable); a user of
		/// it may only use them (Read).
		/// </summary>
		static UpdateMode SiteManagerMode(UpdateMode access)
		{
			return access == UpdateMode.write || access == UpdateMode.Read ? UpdateMode.Read : access == UpdateMode.admin ? UpdateMode.Modify : UpdateMode.Edit;
		}

		public SiteInfo LoadSiteInfo(OUKey ou, out UpdateMode mode)
		{
			return _LoadSiteInfo(ou, out mode, false);
		}

		/// <summary>The site (null: the login's own) with its services and their components; mode is the caller's access to it.</summary>
		protected SiteInfo _LoadSiteInfo(OUKey ou, out UpdateMode mode, bool forUpdate)
		{
			SiteData site = new SiteData();
			getData(ou ?? Site.OUID, site, forUpdate);
			mode = AccessMode(site.OUID);
			return new SiteInfo(site, LoadVirtualServices(new object[] { OUData.PRIMARY_KEY, site.OUID }, true));
		}

		/// <summary>Queues the site's row, its services' and components' configuration and the removal of the dead ones (IDs).</summary>
		public void SaveSite(SiteInfo info, ArrayList deadServices, ArrayList deadComponents)
		{
			info.Site.setQ(dbm);
			foreach (VirtualServiceInfo vsi in info.Services)
			{
				if (deadServices != null && deadServices.Contains(vsi.VirtualService.PKID))
					continue;
				SaveConfig(new ConfigData[] { vsi.VirtualService });
				foreach (VirtualServiceComponentData c in vsi.VirtualServiceComponents)
					if (deadComponents == null || !deadComponents.Contains(c.PKID))
						SaveConfig(new ConfigData[] { c });
			}
			if (deadComponents != null && deadComponents.Count > 0)
				dbm.QueueRequests(
					new DBManager.Delete(VirtualServiceComponentUserData.TABLE_NAME,
						new object[] { VirtualServiceComponentData.PRIMARY_KEY, deadComponents.ToArray() }),
					new DBManager.Delete(VirtualServiceComponentData.TABLE_NAME,
						new object[] { VirtualServiceComponentData.PRIMARY_KEY, deadComponents.ToArray() }));
			if (deadServices != null && deadServices.Count > 0)
				dbm.QueueRequests(RemoveVirtualServices(deadServices.ToArray()));
		}

		/// <summary>Removes the service from its site with its components and its users' shares of it.</summary>
		public void RemoveVirtualService(VirtualServiceKey key)
		{
			dbm.ExecuteBatch(RemoveVirtualServices(key));
		}

		/// <summary>vsid: a key, an ID or a list of IDs.</summary>
		static DBManager.SQLStatement[] RemoveVirtualServices(object vsid)
		{
			object[] byService = new object[] { VirtualServiceData.PRIMARY_KEY, vsid };
			return new DBManager.SQLStatement[] {
				new DBManager.Delete(VirtualServiceComponentUserData.TABLE_NAME, new object[] { VirtualServiceComponentData.PRIMARY_KEY,
					new DBManager.MultiSubSelect(VirtualServiceComponentData.TABLE_NAME, VirtualServiceComponentData.PRIMARY_KEY, byService) }),
				new DBManager.Delete(VirtualServiceUserData.TABLE_NAME, byService),
				new DBManager.Delete(VirtualServiceComponentData.TABLE_NAME, byService),
				new DBManager.Delete(VirtualServiceData.TABLE_NAME, byService)
			};
		}

		protected VirtualServiceInfo _GetVirtualServiceInfo(OUKey ou, ServiceKey service)
		{
			return _GetVirtualServiceInfo(new VirtualServiceKey(getID(ou), getID(service)));
		}

		protected VirtualServiceInfo _GetVirtualServiceInfo(VirtualServiceKey key)
		{
			VirtualServiceInfo[] infos = LoadVirtualServices(new object[] { VirtualServiceData.PRIMARY_KEY, key }, true);
			if (infos.Length == 0)
				throw new DBNoMatchException("No site service " + key);
			return infos[0];
		}

		VirtualServiceInfo[] LoadVirtualServices(object[] where, bool withComponents)
		{
			VirtualServiceData[] services = (VirtualServiceData[])listData(VirtualServiceData.VIEW_NAME, where, typeof(VirtualServiceData));
			VirtualServiceInfo[] infos = new VirtualServiceInfo[services.Length];
			for (int i = 0; i < services.Length; i++)
				infos[i] = new VirtualServiceInfo(services[i], !withComponents ? new VirtualServiceComponentData[0]
					: (VirtualServiceComponentData[])listData(VirtualServiceComponentData.VIEW_NAME,
						new object[] { VirtualServiceData.PRIMARY_KEY, services[i].VirtualServiceID }, typeof(VirtualServiceComponentData)));
			return infos;
		}

		/// <summary>The service (its ID) of a service component instance.</summary>
		protected int _getServiceID(ServiceComponentInstanceKey instance)
		{
			return Convert.ToInt32(dbm.singleSelect(ServiceComponentInstanceData.VIEW_NAME, ServiceData.PRIMARY_KEY,
				new object[] { ServiceComponentInstanceData.PRIMARY_KEY, instance }));
		}

		/// <summary>Starting or stopping a site's service (or component) records it running or stopped, now and from now on.</summary>
		protected void _StartVirtualService(OUKey ou, ServiceKey service)
		{
			SetVirtualServiceStatus(ou, service, true);
		}

		protected void _StopVirtualService(OUKey ou, ServiceKey service)
		{
			SetVirtualServiceStatus(ou, service, false);
		}

		protected void _StartVirtualServiceComponent(OUKey ou, ServiceComponentKey component)
		{
			SetVirtualServiceComponentStatus(ou, component, true);
		}

		protected void _StopVirtualServiceComponent(OUKey ou, ServiceComponentKey component)
		{
			SetVirtualServiceComponentStatus(ou, component, false);
		}

		void SetVirtualServiceStatus(OUKey ou, ServiceKey service, bool running)
		{
			dbm.update(VirtualServiceData.TABLE_NAME, new object[] { "Status", running, "CurrentStatus", running },
				new object[] { VirtualServiceData.PRIMARY_KEY, new VirtualServiceKey(getID(ou), getID(service)) });
		}

		void SetVirtualServiceComponentStatus(OUKey ou, ServiceComponentKey component, bool running)
		{
			dbm.update(VirtualServiceComponentData.TABLE_NAME, new object[] { "Status", running, "CurrentStatus", running },
				new object[] { ServiceComponentData.PRIMARY_KEY, component, VirtualServiceData.PRIMARY_KEY,
					new DBManager.MultiSubSelect(VirtualServiceData.TABLE_NAME, VirtualServiceData.PRIMARY_KEY, new object[] { "OUID", ou }) });
		}

		/// <summary>The sites matching search, each with its services (and their components when fullDetails).</summary>
		protected ServiceBundle[] ListServiceBundles(ListInfo kind, SearchObject search, out int totalCount,
			bool forUpdate, bool fullDetails)
		{
			SiteData[] sites = (SiteData[])listData(OUData.VIEW_NAME, search, typeof(SiteData), out totalCount, forUpdate);
			ServiceBundle[] bundles = (ServiceBundle[])Array.CreateInstance(kind.BundleType, sites.Length);
			for (int i = 0; i < sites.Length; i++)
			{
				bundles[i] = (ServiceBundle)Activator.CreateInstance(kind.BundleType);
				bundles[i].Data = sites[i];
				bundles[i].ServiceList = LoadVirtualServices(new object[] { OUData.PRIMARY_KEY, sites[i].OUID }, fullDetails);
			}
			return bundles;
		}
		#endregion

		#region Services
		/// <summary>Every installed service with its components.</summary>
		public ServiceInfo[] ListAllServices()
		{
			ServiceData[] services = (ServiceData[])listData(ServiceData.VIEW_NAME, typeof(ServiceData));
			ServiceInfo[] infos = new ServiceInfo[services.Length];
			for (int i = 0; i < services.Length; i++)
				infos[i] = new ServiceInfo(services[i], (ServiceComponentData[])listData(ServiceComponentData.VIEW_NAME,
					new object[] { ServiceData.PRIMARY_KEY, services[i].ServiceID }, typeof(ServiceComponentData)));
			return infos;
		}

		public string GetServiceName(ServiceKey service)
		{
			return (string)dbm.singleSelect(ServiceData.TABLE_NAME, "Name", new object[] { ServiceData.PRIMARY_KEY, service });
		}

		/// <summary>The resource manager's quota groups the service uses, each with its quota types (kept by the resource manager).</summary>
		public QuotaGroupDetails[] GetServiceQuotaGroups(ServiceKey service)
		{
			Hashtable[] rows = dbm.select(OtherTableNames.SERVICEQUOTA, new string[] { "QuotaGroupID" },
				new object[] { ServiceData.PRIMARY_KEY, service });
			QuotaGroupDetails[] groups = new QuotaGroupDetails[rows.Length];
			if (rows.Length == 0)
				return groups;
			using (DBManager rmdb = new DBManager(MinonexProvengine.sqlserver, Constants.RMDB))
				for (int i = 0; i < rows.Length; i++)
				{
					string id = rows[i]["QuotaGroupID"].ToString();
					groups[i] = new QuotaGroupDetails();
					groups[i].quotaGroup = new QuotaGroupData(id);
					Hashtable[] types = rmdb.select("QuotaType", new string[] { "ID", "Name" }, new object[] { "QuotaGroupID", id });
					groups[i].quotaTypes = new QuotaTypeData[types.Length];
					for (int j = 0; j < types.Length; j++)
					{
						groups[i].quotaTypes[j] = new QuotaTypeData(types[j]["ID"].ToString());
						groups[i].quotaTypes[j].name = (string)types[j]["Name"];
					}
				}
			return groups;
		}

		/// <summary>Fills the component's QuotaTypes (IDs only).</summary>
		public void GetServiceComponentQuotaTypes(ServiceComponentData component)
		{
			Hashtable[] rows = dbm.select(OtherTableNames.SERVICECOMPONENTTYPEQUOTATYPE, new string[] { "QuotaTypeID" },
				new object[] { ServiceComponentData.PRIMARY_KEY, component.ServiceComponentID });
			component.QuotaTypes = new QuotaTypeData[rows.Length];
			for (int i = 0; i < rows.Length; i++)
				component.QuotaTypes[i] = new QuotaTypeData(rows[i]["QuotaTypeID"].ToString());
		}

		public void SetServiceConfig(ServiceKey service, EDictionary config)
		{
			setSingleField(service, "config", config);
		}

		public void SetServiceComponentConfig(ServiceComponentKey component, EDictionary config)
		{
			setSingleField(component, "config", config);
		}

		/// <summary>The service's settings of the reseller worked on, or for a site or user context of the site's reseller.</summary>
		public EDictionary GetResellerServiceConfig(ServiceKey service)
		{
			OUKey reseller = context is ResellerData ? OU.OUID : OU.ParentOUID;
			return new EDictionary((string)getSingleField(new ResellerServiceKey(getID(reseller), getID(service)), "config"));
		}

		public void RemoveServiceComponentInstance(ServiceComponentInstanceKey instance)
		{
			deleteData(instance);
		}

		public SystemServerList GetSystemServerList(SearchObject search)
		{
			return _GetSystemServerList(search);
		}

		protected SystemServerList _GetSystemServerList(SearchObject search)
		{
			SystemServerList list = new SystemServerList();
			list.servers = (SystemServerData[])listData(SystemServerData.VIEW_NAME, search, typeof(SystemServerData),
				out list.totalCount, false);
			return list;
		}
		#endregion

		#region Plans
		/// <summary>Which rows a list of bundles holds: the plan Type ("User", "Site", "Reseller") and the bundle class.</summary>
		protected class ListInfo
		{
			internal readonly string Type;
			internal readonly Type BundleType;

			internal ListInfo(string type, Type bundleType)
			{
				Type = type;
				BundleType = bundleType;
			}
		}

		protected static readonly ListInfo SiteListInfo = new ListInfo("Site", typeof(SiteInfo));
		protected static readonly ListInfo UserPlanListInfo = new ListInfo("User", typeof(UserPlanInfo));
		protected static readonly ListInfo SitePlanListInfo = new ListInfo("Site", typeof(SitePlanInfo));
		protected static readonly ListInfo ResellerPlanListInfo = new ListInfo("Reseller", typeof(ResellerPlanInfo));

		/// <summary>Stores the plan (owned by the worked-on OU unless it names its owner) with its services' settings.</summary>
		protected PlanDefKey AddPlan(PlanDefData plan, ServicePlanConfigInfo[] configs)
		{
			if (plan.OUID == null)
				plan.OUID = OU.OUID;
			InsertPlanConfigs(insertData(plan), configs);
			return plan.PlanDefID;
		}

		/// <summary>Rewrites the plan's row and replaces its services' settings.</summary>
		protected void SetPlan(PlanDefData plan, ServicePlanConfigInfo[] configs)
		{
			setData(plan);
			int id = getID(plan.PlanDefID);
			dbm.delete(ServiceComponentPlanConfigData.TABLE_NAME, new object[] { PlanDefData.PRIMARY_KEY, id });
			dbm.delete(ServicePlanConfigData.TABLE_NAME, new object[] { PlanDefData.PRIMARY_KEY, id });
			InsertPlanConfigs(id, configs);
		}

		void InsertPlanConfigs(int plan, ServicePlanConfigInfo[] configs)
		{
			foreach (ServicePlanConfigInfo info in configs)
			{
				if (info == null)
					continue;
				Hashtable row = new Hashtable();
				row[PlanDefData.PRIMARY_KEY] = plan;
				row[ServiceData.PRIMARY_KEY] = info.ServicePlanConfig.ServiceID;
				row["DefaultPoolName"] = info.ServicePlanConfig.DefaultPoolName;
				row["config"] = info.ServicePlanConfig.config;
				dbm.ExecuteBatch(new DBManager.Insert(ServicePlanConfigData.TABLE_NAME, row));
				foreach (ServiceComponentPlanConfigData component in info.ServiceComponentPlanConfigs)
				{
					row = new Hashtable();
					row[PlanDefData.PRIMARY_KEY] = plan;
					row[ServiceComponentData.PRIMARY_KEY] = component.ServiceComponentID;
					row["config"] = component.config;
					dbm.ExecuteBatch(new DBManager.Insert(ServiceComponentPlanConfigData.TABLE_NAME, row));
				}
			}
		}

		/// <summary>The worked-on OU's plans of the kind that match search.</summary>
		protected PlanDefInfo[] ListPlans(SearchObject search, ListInfo kind, out int totalCount)
		{
			if (search == null)
				search = new SearchObject();
			search.AddComparison("OUID", OU.OUID.ID);
			search.AddComparison("Type", kind.Type);
			PlanDefData[] plans = (PlanDefData[])listData(PlanDefData.TABLE_NAME, search, typeof(PlanDefData), out totalCount, false);
			PlanDefInfo[] infos = (PlanDefInfo[])Array.CreateInstance(kind.BundleType, plans.Length);
			for (int i = 0; i < plans.Length; i++)
				infos[i] = PlanInfo(plans[i], kind);
			return infos;
		}

		/// <summary>A plan named by name is the worked-on OU's, as ListPlans lists them.</summary>
		protected PlanDefInfo GetPlan(PlanDefKey key, ListInfo kind)
		{
			PlanDefData plan = new PlanDefData();
			if (!key.isIDSet())
			{
				key.ID = Convert.ToInt32(dbm.singleSelect(key.KeyTable, key.KeyColumn, new object[] { key.KeyColumn, key, "OUID", OU.OUID }));
				key.IDSet = true;
			}
			getData(key, plan);
			return PlanInfo(plan, kind);
		}

		PlanDefInfo PlanInfo(PlanDefData plan, ListInfo kind)
		{
			PlanDefInfo info = (PlanDefInfo)Activator.CreateInstance(kind.BundleType);
			info.Plan = plan;
			ServicePlanConfigData[] services = (ServicePlanConfigData[])listData(ServicePlanConfigData.VIEW_NAME,
				new object[] { PlanDefData.PRIMARY_KEY, plan.PlanDefID }, typeof(ServicePlanConfigData));
			info.ServicePlanConfigs = new ServicePlanConfigInfo[services.Length];
			for (int i = 0; i < services.Length; i++)
			{
				info.ServicePlanConfigs[i] = new ServicePlanConfigInfo();
				info.ServicePlanConfigs[i].ServicePlanConfig = services[i];
				info.ServicePlanConfigs[i].ServiceComponentPlanConfigs = (ServiceComponentPlanConfigData[])listData(
					ServiceComponentPlanConfigData.VIEW_NAME,
					new object[] { PlanDefData.PRIMARY_KEY, plan.PlanDefID, ServiceData.PRIMARY_KEY, services[i].ServiceID },
					typeof(ServiceComponentPlanConfigData));
			}
			return info;
		}

		/// <summary>Removes one of the worked-on OU's plans.</summary>
		public void RemovePlan(PlanDefKey plan)
		{
			RemovePlan(plan, OU.OUID);
		}

		/// <summary>Removes the plan with its services' settings if ou owns it.</summary>
		public void RemovePlan(PlanDefKey plan, OUKey ou)
		{
			object[] owned = new object[] { PlanDefData.PRIMARY_KEY, plan, "OUID", ou };
			object[] byPlan = new object[] { PlanDefData.PRIMARY_KEY,
				new DBManager.MultiSubSelect(PlanDefData.TABLE_NAME, PlanDefData.PRIMARY_KEY, owned) };
			dbm.ExecuteBatch(new DBManager.Delete(ServiceComponentPlanConfigData.TABLE_NAME, byPlan),
				new DBManager.Delete(ServicePlanConfigData.TABLE_NAME, byPlan),
				new DBManager.Delete(PlanDefData.TABLE_NAME, owned));
		}

		/// <summary>Takes the site's services out of the site's plans, before they leave the site.</summary>
		public void DetachServiceFromPlans(OUKey site, VirtualServiceKey[] services)
		{
			object plans = new DBManager.MultiSubSelect(PlanDefData.TABLE_NAME, PlanDefData.PRIMARY_KEY, new object[] { "OUID", site });
			foreach (VirtualServiceKey vs in services)
			{
				object service = new DBManager.MultiSubSelect(VirtualServiceData.TABLE_NAME, ServiceData.PRIMARY_KEY,
					new object[] { VirtualServiceData.PRIMARY_KEY, vs });
				object components = new DBManager.MultiSubSelect(ServiceComponentData.TABLE_NAME, ServiceComponentData.PRIMARY_KEY,
					new object[] { ServiceData.PRIMARY_KEY, service });
				dbm.ExecuteBatch(
					new DBManager.Delete(ServiceComponentPlanConfigData.TABLE_NAME,
						new object[] { PlanDefData.PRIMARY_KEY, plans, ServiceComponentData.PRIMARY_KEY, components }),
					new DBManager.Delete(ServicePlanConfigData.TABLE_NAME,
						new object[] { PlanDefData.PRIMARY_KEY, plans, ServiceData.PRIMARY_KEY, service }));
			}
		}
		#endregion

		#region Settings (OUConfig; OU null: global)
		/// <summary>DBNoMatchException when none is stored.</summary>
		public EDictionary _GetConfigData(OUKey ou, string name, string category)
		{
			return new EDictionary((string)dbm.singleSelect(OtherTableNames.OUCONFIG, "Data", ConfigWhere(ou, name, category)));
		}

		/// <summary>Stores data (an EDictionary or any dictionary of its values) in place of what was stored.</summary>
		protected void _SetConfigData(OUKey ou, string name, string category, IDictionary data)
		{
			string text = data == null ? null : (data as EDictionary ?? new EDictionary(data)).ToString();
			object[] where = ConfigWhere(ou, name, category);
			if (dbm.select(OtherTableNames.OUCONFIG, new string[] { "Name" }, where).Length > 0)
			{
				dbm.update(OtherTableNames.OUCONFIG, new object[] { "Data", text }, where);
				return;
			}
			Hashtable row = new Hashtable();
			row["OUID"] = ou;
			row["Name"] = name;
			row["Category"] = category;
			row["Data"] = text;
			dbm.ExecuteBatch(new DBManager.Insert(OtherTableNames.OUCONFIG, row));
		}

		static object[] ConfigWhere(OUKey ou, string name, string category)
		{
			return new object[] { "OUID", ou, "Name", name, "Category", category };
		}

		public EDictionary GetConfigData(string name, string category)
		{
			return _GetConfigData(OU.OUID, name, category);
		}

		public EDictionary GetGlobalConfigData(string name, string category)
		{
			return _GetConfigData(null, name, category);
		}

		public void SetConfigData(string name, string category, EDictionary data)
		{
			_SetConfigData(OU.OUID, name, category, data);
		}

		public void SetConfigData(OUKey ou, string name, string category, IDictionary data)
		{
			_SetConfigData(ou, name, category, data);
		}

		protected void DeleteConfigData(OUKey ou)
		{
			dbm.delete(OtherTableNames.OUCONFIG, new object[] { "OUID", ou });
		}
		#endregion

		#region Reports (cached per OU; name and category name one)
		public string GetReportData(string name, string category)
		{
			return (string)dbm.singleSelect(OtherTableNames.REPORTDATA, "Data", ReportWhere(name, category));
		}

		public void SetReportData(string name, string category, string data)
		{
			object[] where = ReportWhere(name, category);
			if (dbm.select(OtherTableNames.REPORTDATA, new string[] { "Name" }, where).Length > 0)
			{
				dbm.update(OtherTableNames.REPORTDATA, new object[] { "Data", data }, where);
				return;
			}
			Hashtable row = new Hashtable();
			row["OUID"] = OU.OUID;
			row["Name"] = name;
			row["Category"] = category;
			row["Data"] = data;
			dbm.ExecuteBatch(new DBManager.Insert(OtherTableNames.REPORTDATA, row));
		}

		/// <summary>Drops every OU's cached copy of the report; DBNoMatchException when none is kept.</summary>
		public void DeleteReportData(string name, string category)
		{
			object[] where = new object[] { "Name", name, "Category", category };
			if (dbm.select(OtherTableNames.REPORTDATA, new string[] { "Name" }, where).Length == 0)
				throw new DBNoMatchException("No report " + name + " " + category);
			dbm.delete(OtherTableNames.REPORTDATA, where);
		}

		object[] ReportWhere(string name, string category)
		{
			return new object[] { "OUID", OU.OUID, "Name", name, "Category", category };
		}
		#endregion

		#region Branding
		// An OU's branding files are settings named "Branding", one category per file type
		// ("ResellerLogo", "OrganizationCss", "UserBanner" …): the uploaded file's name ("value"), whether
		// it is used ("enable") and its contents in base64 ("data"). An OU uploads them for the OUs and
		// users below it, so the branding that applies to the worked-on OU is the nearest enabled one
		// of its ancestors'; Download… gives the OU's own upload.
		const string BRANDING = "Branding";

		public byte[] ReadBrandingBlob(string filetype)
		{
			return BrandingBlob(ApplyingBranding(filetype));
		}

		public EDictionary ReadBrandingConfig(string filetype)
		{
			return BrandingConfig(ApplyingBranding(filetype));
		}

		public byte[] DownloadBrandingBlob(string filetype)
		{
			return BrandingBlob(_GetConfigData(OU.OUID, BRANDING, filetype));
		}

		public EDictionary DownloadBrandingConfig(string filetype)
		{
			return BrandingConfig(_GetConfigData(OU.OUID, BRANDING, filetype));
		}

		public void UpdateBrandingFile(string filename, int enable, string filetype, byte[] contents)
		{
			EDictionary file = new EDictionary();
			file["value"] = filename;
			file["enable"] = enable;
			file["data"] = Convert.ToBase64String(contents);
			_SetConfigData(OU.OUID, BRANDING, filetype, file);
		}

		public void DeleteBrandingFile(string filetype)
		{
			dbm.delete(OtherTableNames.OUCONFIG, ConfigWhere(OU.OUID, BRANDING, filetype));
		}

		protected void _DeleteBrandingFiles(OUKey ou)
		{
			dbm.delete(OtherTableNames.OUCONFIG, new object[] { "OUID", ou, "Name", BRANDING });
		}

		EDictionary ApplyingBranding(string filetype)
		{
			for (OUKey ou = OU.ParentOUID; ou != null; ou = GetOU(ou).ParentOUID)
			{
				Hashtable[] rows = dbm.select(OtherTableNames.OUCONFIG, new string[] { "Data" }, ConfigWhere(ou, BRANDING, filetype));
				if (rows.Length == 0)
					continue;
				EDictionary file = new EDictionary(rows[0]["Data"] as string);
				if (Convert.ToInt32(file["enable"]) != 0)
					return file;
			}
			throw new DBNoMatchException("No branding " + filetype + " applies to " + OU.Name);
		}

		static byte[] BrandingBlob(EDictionary file)
		{
			return Convert.FromBase64String((string)file["data"]);
		}

		static EDictionary BrandingConfig(EDictionary file)
		{
			EDictionary config = new EDictionary(file);
			config.Remove("data");
			return config;
		}
		#endregion
	}
}
