/*
 * Manages configuration at the level of the logged-in reseller, on top of SiteConfigManager. It
 * covers sub-resellers and sites below that reseller, the services a reseller may use, plans,
 * virtual services, component instances and monitor logs. Most methods build search arrays of
 * alternating column and value entries and pass them to the inherited getData, listData and
 * setSingleField helpers, or straight to dbm select and delete. Calls ending in Q only queue a
 * write on dbm, and it reaches the database when FlushQueue runs. Access checks go through
 * AccessMode, which walks the parent chain of an OU towards ID 1 and compares each step with
 * RealOUID. Multi-table removals clear dependent rows before the OU row itself, and two read paths
 * open a transaction only as a read scope and roll it back in finally.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.ProvEngine
{
    public class ResellerConfigManager : SiteConfigManager
    {
	
	/// <summary>
	/// Forwards all four arguments to SiteConfigManager and adds no state of its own.
	/// </summary>
	public ResellerConfigManager(DBManager dbm, String contextName,
					 LoginRole contextRole, String realOUName)
	    : base (dbm, contextName, contextRole, realOUName)
	{
	}



	// returns the current reseller that is logged in
	public ResellerData getCurrentReseller()
	{
		// Returns the inherited Reseller property as is, with no reload from the database.
		return Reseller;
	}


	/// <summary>
	/// Creates a child reseller under the current one and returns its key. It refuses when the
	/// current reseller may not have sub-resellers, inserts the row, grants each listed service,
	/// then seeds site templates of kind "Reseller" for the new ID.
	/// </summary>
	public OUKey AddReseller(CreateResellerInfo resellerInfo)
	{
		if (!Reseller.EnableSubResellers)
		{
			throw new SubResellersForbiddenException();
		}
		// The parent is overwritten with the current reseller's OUID, so the new reseller hangs
		// below the caller whatever ParentOUID was passed in.
		resellerInfo.Reseller.ParentOUID = Reseller.OUID;
		int id = insertData(resellerInfo.Reseller);
		OUKey ouid = new OUKey(id);

		// AllowService does a plain insert for each entry, with no duplicate check here, so a
		// service listed twice is inserted twice.
		foreach (CreateResellerServiceInfo rsinfo in resellerInfo.Services)
		{
			AllowService(ouid, rsinfo.Service);
		}

		CreateInitialSiteTemplates("Reseller", resellerInfo.Reseller.Name, id );
		return ouid;
	}


	/// <summary>
	/// Must run inside an open transaction, which AssertTransaction checks. It merges resellerData
	/// into the locked row and then rebuilds the service grants, queuing every write until
	/// FlushQueue at the end.
	/// </summary>
	public void SetReseller(OUKey reseller, ResellerData resellerData,
				ResellerServiceInfo[] existingServices,
				CreateResellerServiceInfo[] newServices,
				ResellerServiceKey[] removeServices)
	{
		AssertTransaction();
		ArrayList removeServicesList = new ArrayList(removeServices);
		ArrayList newServicesList = new ArrayList(newServices);
		UpdateMode mode = UpdateMode.UNKNOWN;
		// Reads the row with forUpdate set to true and receives the caller's access mode for it
		// through the out parameter.
		ResellerData oldreseller = GetReseller(reseller, true, out mode);

		if (oldreseller != null)
		{
			// The flag is captured before UpdateFrom so that a downgrade can be seen. Granting
			// sub-resellers is allowed, but revoking throws before setQ queues anything for this
			// reseller.
			bool hadSubresellers = oldreseller.EnableSubResellers;
			oldreseller.UpdateFrom(resellerData, mode);
			if (hadSubresellers && !oldreseller.EnableSubResellers)
			{
				throw new InvalidOperationException("Permission to create sub-resellers cannot be removed once granted");
			}
			oldreseller.setQ(dbm);
		}

		// Services are rebuilt only in these two modes. In any other mode only the reseller data
		// queued above is written.
		if (mode == UpdateMode.SELFOWNED ||
		    mode == UpdateMode.CHILD)
		{
			// Every existing service is both removed and re-added, so after the flush a service
			// stays granted only if it appears in existingServices or newServices. Example:
			// existing {A,B}, new {C}, remove {D} gives removals D,A,B and additions C,A,B, which
			// ends with fresh rows for A, B and C.
			foreach (ResellerServiceInfo esrs in existingServices)
			{
				removeServicesList.Add(esrs.Service.ResellerServiceID);
				newServicesList.Add(esrs);
			}

			foreach (ResellerServiceKey key in removeServicesList)
			{
				// must remove the associated components first
				object[] searchString = new object[]
				    {
					ResellerServiceData.PRIMARY_KEY, key.GetSql()
				    };


				dbm.QueueRequests(new DBManager.Delete(ResellerServiceComponentData.TABLE_NAME, searchString));
				// The reseller service row itself is queued for deletion after the delete of its
				// component rows.
				deleteDataQ(key);
			}

			foreach (object newservice in newServicesList)
			{
				// The list mixes two types. ResellerServiceInfo entries carry the ServiceKey under
				// Service.ServiceID, and CreateResellerServiceInfo entries hold it directly in
				// Service; any other element type fails the cast.
				ServiceKey serviceKey = (newservice is ResellerServiceInfo)
					? ((ResellerServiceInfo) newservice).Service.ServiceID
					: ((CreateResellerServiceInfo) newservice).Service;
				AllowService(oldreseller.OUID, serviceKey);
			}

		}

		// Sends everything queued above. Before this point nothing from this method has reached
		// the database.
		FlushQueue();
	}


	/// <summary>
	/// Queues the removal of every service grant of an OU and flushes nothing itself. Component
	/// rows are deleted through a subselect on this OU's reseller service IDs, so that delete is
	/// queued before the delete of the reseller service rows the subselect reads.
	/// </summary>
	public void RemoveResellerServices(OUKey ouid)
	{	
		AssertTransaction();
		object[] ouidwhere =	new object[]
		{
		    OUData.PRIMARY_KEY, ouid.GetSql()
		};
		object[] searchString =
		{
		    ResellerServiceData.PRIMARY_KEY,
		    new DBManager.MultiSubSelect(ResellerServiceData.TABLE_NAME,
						 ResellerServiceData.PRIMARY_KEY,
						 ouidwhere)

		};

		dbm.QueueRequests(new DBManager.Delete(ResellerServiceComponentData.TABLE_NAME, searchString));
		dbm.QueueRequests(new DBManager.Delete(ResellerServiceData.TABLE_NAME,
						   ouidwhere));
	}


	public void RemoveReseller(OUKey ouid)
	{
		// Returns silently unless the mode is one of the two listed. AccessMode itself throws for
		// an OU outside the caller's chain.
		UpdateMode mode = AccessMode(ouid);

		if (mode != UpdateMode.SELFOWNED && mode != UpdateMode.CHILD)
			return;

		// All removals share one transaction. Any exception rolls back and is rethrown, so a
		// partial removal is not committed.
		BeginTransaction();
		try {
			// First, clean up plan data (independent of own/child)

			String[] cfg = new String[] {
				PlanDefData.PRIMARY_KEY
			};
			String[] where = new String[] {
				OUData.PRIMARY_KEY, getID(ouid).ToString()
			};
			// Selects only the primary key column of each plan owned by the OU, and each plan is
			// removed through RemovePlan.
			Hashtable[] plans = dbm.select(PlanDefData.TABLE_NAME, cfg, where);
			foreach (Hashtable h in plans)
				RemovePlan(new PlanDefKey((int)h[PlanDefData.PRIMARY_KEY]), ouid);

			RemoveResellerServices(ouid);
		   
			DeleteConfigData( ouid );

			DeleteEmailTemplates(ouid);

			_DeleteBrandingFiles(ouid);

			dbm.delete(UserData.TABLE_NAME, where);
			dbm.delete(ActionLogEntryData.TABLE_NAME, where);
			dbm.delete(OtherTableNames.REPORTDATA, where );
			where = new String[] {
				"WorkingOUID", getID(ouid).ToString()
			};
			// This second action-log delete catches entries where this OU was the working OU
			// rather than the owning OU, matched through the reassigned where array.
			dbm.delete(ActionLogEntryData.TABLE_NAME, where);
			// The OU row is deleted last, after every table that refers to it has been cleared.
			deleteData(ouid);
			CommitTransaction();
		} catch {
			RollbackTransaction();
			throw;
		}
	}


	/* This throws an exception if you don't have permission to see this reseller */
	public ResellerData GetReseller(OUKey ouid, bool forUpdate, out UpdateMode mode)
	{
		ResellerData reseller = new ResellerData();
		getData(ouid, reseller, forUpdate);
		// The mode is computed from the OUID of the loaded row, after getData has read it and,
		// when forUpdate is true, locked it.
		mode = AccessMode(reseller.OUID);
		return reseller;
	}



	// This is used for getting the list of componenets that need a resource instance...
	public ServiceComponentData MapResellerServiceComponent(ResellerServiceComponentData d)
	{
		// Copies only names, display name, IDs, version and quota group. Every other field of the
		// result keeps its default.
		ServiceComponentData sc = new ServiceComponentData();
		sc.DisplayName = d.DisplayName;
		sc.Name = d.Name;
		sc.ServiceComponentID = d.ServiceComponentID;
		sc.ServiceID = d.ServiceID;
		sc.ServiceName = d.ServiceName;
		sc.Version = d.Version;
		sc.QuotaGroupID = d.QuotaGroupID;

		return sc;
	}


	public ServiceComponentData[] MapResellerServiceComponentArray(ResellerServiceComponentData[] da)
	{
		// Keeps the input order, and an empty input array gives an empty result.
		ArrayList avsc = new ArrayList();
		foreach (ResellerServiceComponentData d in da)
		{
			avsc.Add(MapResellerServiceComponent(d));
		}
		return (ServiceComponentData[]) avsc.ToArray(typeof(ServiceComponentData));
	}


	public ServiceData MapResellerService(ResellerServiceData d)
	{
		// The reseller row's ServiceDisplayName and ServiceVersion become DisplayName and Version
		// on the plain ServiceData.
		ServiceData sd = new ServiceData();
		sd.DisplayName = d.ServiceDisplayName;
		sd.Version = d.ServiceVersion;
		sd.Name = d.ServiceName;
		sd.ServiceID = d.ServiceID;
		sd.ServiceStatus = d.ServiceStatus;

		return sd;
	}


	// converts from RSI to SI
	public ServiceInfo MapResellerServiceInfo(ResellerServiceInfo s)
	{
		// Components are converted one by one in their original order.
		ArrayList serviceComponents = new ArrayList();
		foreach (ResellerServiceComponentData rscd in s.ServiceComponents)
		{
			serviceComponents.Add(MapResellerServiceComponent(rscd));
		}

		return new ServiceInfo(MapResellerService(s.Service), (ServiceComponentData[]) serviceComponents.ToArray(typeof(ServiceComponentData)));
	}

	public ServiceKey MapResellerServiceKey(ResellerServiceKey rskey)
	{
		// Reads the reseller service row only to return the underlying ServiceKey it points to.
		ResellerServiceData service = new ResellerServiceData();
		getData(rskey, service);
		return service.ServiceID;
	}

	ResellerServiceComponentData _MapSCDToRSCD(ServiceComponentData sc)
	{
		// ResellerServiceComponentID is left null and Status set to true. OUID, ResellerServiceID
		// and IsMandatory are not set here, and callers fill in the ones they need.
		ResellerServiceComponentData rsc = new ResellerServiceComponentData();

		/* Used for adding one */
		rsc.ConflictingList = sc.ConflictingList;
		rsc.DependingList = sc.DependingList;
		rsc.DisplayName = sc.DisplayName;
		rsc.IsConfigurable = sc.IsConfigurable;
		rsc.IsRemotelyManagable = sc.IsRemotelyManagable;
		rsc.IsStartable = sc.IsStartable;
		rsc.Name = sc.Name;
		rsc.QuotaGroupID = sc.QuotaGroupID;
		rsc.ResellerServiceComponentID = null;
		rsc.ServiceComponentID = sc.ServiceComponentID;
		rsc.ServiceDisplayName = sc.ServiceDisplayName;
		rsc.ServiceName = sc.ServiceName;
		rsc.ServiceID = sc.ServiceID;
		rsc.ServiceVersion = sc.ServiceVersion;
		rsc.Status = true;
		rsc.Version = sc.Version;


		return rsc;
	}

	/* This is for listing the services for a plan.  We don't really need the full
	 * service data here so we take whatever we can */
	public ResellerInfo GetExtendedReseller(OUKey ouid)
	{
		// A null ouid means the current reseller.
		if (ouid == null)
			ouid = Reseller.OUID;

		ResellerInfo resellerInfo = null;

		// The transaction only scopes the reads and is rolled back in finally whether or not they
		// succeed.
		BeginTransaction();
		try {
			ResellerData reseller = new ResellerData();

			getData(ouid, reseller);

			object[] search =	new Object[]
			{
			    OUData.PRIMARY_KEY, getID(ouid)
			};

			ResellerServiceData[] RSD = (ResellerServiceData[]) listData(ResellerServiceData.VIEW_NAME, search, typeof(ResellerServiceData));

			ResellerServiceInfo[] RSI = new ResellerServiceInfo[RSD.Length];
			int count1 = 0;
			foreach (ResellerServiceData rsd in RSD)
			{
				RSI[count1] = new ResellerServiceInfo();
				RSI[count1].Service = rsd;
				// Components come from the service's full component list, not from rows stored for
				// this reseller. Each one is stamped with this reseller's OUID and reseller
				// service ID, and IsMandatory is copied here because _MapSCDToRSCD leaves it out.
				ServiceComponentData[] SCD = ListServiceComponents(rsd.ServiceID);
				RSI[count1].ServiceComponents = new ResellerServiceComponentData[SCD.Length];
				int count2 = 0;
				foreach (ServiceComponentData scd in SCD)
				{
					RSI[count1].ServiceComponents[count2] = _MapSCDToRSCD(scd);
					RSI[count1].ServiceComponents[count2].OUID = ouid;
					RSI[count1].ServiceComponents[count2].ResellerServiceID = rsd.ResellerServiceID;
					RSI[count1].ServiceComponents[count2].IsMandatory = scd.IsMandatory;
					count2++;
				}
				count1++;
			}

			resellerInfo = new ResellerInfo(reseller, RSI);
		} finally {
			RollbackTransaction();
		}
		// Called after the read for its check only; it throws OrgAccessForbiddenException when the
		// loaded reseller is neither RealOUID nor below it, and its return value is discarded.
		AccessMode(resellerInfo.Reseller.OUID);

		return resellerInfo;
	}

	public ServiceComponentData[] ListServiceComponents(ServiceKey serviceKey)
	{
		// Loads the components matching the key's WhereClause, and each one gets its quota types
		// filled in place.
		ServiceComponentData[] scds = (ServiceComponentData[]) listData(ServiceComponentData.VIEW_NAME,
										  serviceKey.WhereClause,
										  typeof(ServiceComponentData));


		foreach(ServiceComponentData scd in scds)
		{
			GetServiceComponentQuotaTypes(scd);
		}

		return scds;
	}


	public override ServiceInfo[] ListServices()
	{
		// Outside a reseller context the base class list is returned unchanged.
		if (!(context is ResellerData))
			return base.ListServices();

		// The services the current reseller is allowed decide which ServiceData rows are fetched.
		ResellerInfo rbi = GetExtendedReseller(Reseller.OUID);

		System.Collections.ArrayList serviceids = new System.Collections.ArrayList();
		foreach (ResellerServiceInfo rsid in rbi.Services)
		{
			serviceids.Add(rsid.ServiceID.ID);
		}

		// All collected IDs are passed as one int array value for ServiceData.PRIMARY_KEY, so one
		// query fetches every allowed service.
		object[] search = new Object[]
		{
		    ServiceData.PRIMARY_KEY,
		    serviceids.ToArray(typeof(int))
		};

		ServiceData[] sds = (ServiceData[]) listData(ServiceData.VIEW_NAME,
							     search, typeof(ServiceData));


		ServiceInfo[] sds2 = new ServiceInfo[sds.Length];
		for (int count1 = 0; count1 < sds.Length; count1++)
		{
			ServiceInfo csdi = new ServiceInfo();

			sds2[count1] = csdi;
			csdi.Service = sds[count1];

			// For each service the components are then read with a separate query filtered on that
			// service's ID, and its quota groups and component quota types are filled.
			search = new Object[]
			{
			    ServiceData.PRIMARY_KEY, csdi.Service.ServiceID.ID
			};

			csdi.ServiceComponents = (ServiceComponentData[])listData(ServiceComponentData.VIEW_NAME, search, typeof(ServiceComponentData));
			csdi.QuotaGroups = GetServiceQuotaGroups(csdi.Service.ServiceID);

			foreach (ServiceComponentData cscd in csdi.ServiceComponents)
			{
				GetServiceComponentQuotaTypes(cscd);
			}
		}

		return sds2;
	}

	/* Returns only necessary informatin (really just the IDs) */
	public ResellerDataList ListSubResellers(SearchObject search)
	{
		int _totalCount = 0;
		ResellerDataList resellerlist = new ResellerDataList();
		// The caller's search is passed through unchanged. Unlike ListResellers, no parent or Type
		// filter is added here.
		resellerlist.resellers = (ResellerData[]) listData(OUData.VIEW_NAME,
								  search,
								  typeof(ResellerData),
								  out _totalCount,
								  false);

		resellerlist.totalCount = _totalCount;

		return resellerlist;
	}

	/* Returns only necessary information (really just the IDs) */
	public ResellerDataList ListResellers(SearchObject search)
	{
		// Lists the direct child resellers of the current reseller.
		return ListResellers(search, Reseller.OUID);
	}

	/* Returns only necessary information (really just the IDs) */
	ResellerDataList ListResellers(SearchObject search, OUKey ParentOUID)
	{
		// A null search is replaced, and a null parent falls back to the current reseller. The
		// parent's ID is read directly rather than through getID, and the two comparisons are
		// added to the caller's SearchObject.
		if (search == null)
			search = new SearchObject();

		int parentid = (ParentOUID == null) ? Reseller.OUID.ID : ParentOUID.ID;

		int _totalCount = 0;
		ResellerDataList resellerlist = new ResellerDataList();
		search.AddComparison("ParentOUID", parentid);
		search.AddComparison("Type", "Reseller");
		resellerlist.resellers = (ResellerData[]) listData(OUData.VIEW_NAME,
								   search,
								   typeof(ResellerData),
								   out _totalCount,
								   false);

		resellerlist.totalCount = _totalCount;

		return resellerlist;
	}

	/* returns the _entire_ reseller child hierarchy, which by now has been
	 * limited to just resellers.  This is somewhat faster than ~11 queries */
	public ResellerInfoList ExpandedListResellers(SearchObject search)
	{
		if (search == null)
			search = new SearchObject();

		// The filter selects only resellers whose ParentOUID is the current reseller.
		search.AddComparison("ParentOUID", Reseller.OUID.ID);
		search.AddComparison("Type", "Reseller");

		ResellerInfoList rdl = new ResellerInfoList();

		// Like GetExtendedReseller, the transaction only scopes the reads and is always rolled
		// back in finally.
		BeginTransaction();
		ResellerData[] resellers = null;
		ResellerInfo[] ril = null;
		try {
			resellers = (ResellerData[]) listData(OUData.VIEW_NAME,
							      search,
							      typeof(ResellerData),
							      out rdl.totalCount,
							      false);

			// There is one result slot per listed reseller. With no resellers the batch is skipped
			// and an empty array is returned.
			ril = new ResellerInfo[resellers.Length];
			if (resellers.Length != 0) {
				Key[] ouidlist = new Key[resellers.Length];
				string[] ougopk = new string[ resellers.Length ];
				for (int x = 0; x < resellers.Length; x++) {
					ouidlist[ x ] = resellers[ x ].PK;
					// The string form of each ID becomes the array value that limits the reseller
					// service query to these OUs.
					ougopk[x] = getID(ouidlist[x]).ToString();
				}

				Hashtable search3 = new Hashtable();

				search3[OUData.PRIMARY_KEY] = ougopk;

				// Both selects run as one batch. The first groups reseller services by OU ID, and
				// the second, with an empty search, loads every service component grouped by
				// service ID.
				PivotDataSelect pds = new PivotDataSelect(ResellerServiceData.VIEW_NAME,
									  search3,
									  typeof(ResellerServiceData),
									  OUData.PRIMARY_KEY);

				PivotDataSelect pds2 = new PivotDataSelect(ServiceComponentData.VIEW_NAME,
									   new Object[] { },
									   typeof(ServiceComponentData),
									   ServiceData.PRIMARY_KEY);

				dbm.ExecuteBatch(pds, pds2);

				Hashtable servicetable = pds.result;
				Hashtable scdtable = pds2.result;

				for (int z = 0; z < resellers.Length; z++)
				{
					ResellerData rd = resellers[z];
					// A reseller with no entry in the grouped result gets an empty service list
					// instead of null.
					ResellerServiceData[] services = (ResellerServiceData[]) servicetable[resellers[z].OUID.ID];
					if (services == null)
						services = new ResellerServiceData[0];

					ril[z] = new ResellerInfo();
					ril[z].Reseller = rd;
					ril[z].Services = new ResellerServiceInfo[services.Length];


					for (int y = 0; y < services.Length; y++)
					{
						// A service with no components throws and aborts the whole listing.
						// Example: a reseller with services S1 and S2, where S2 has 3 components,
						// gets Services[1] with 3 components, each stamped with the reseller's
						// OUID and S2's reseller service ID.
						ServiceComponentData[] scds = (ServiceComponentData[]) scdtable[services[y].ServiceID.ID];
						if (scds == null)
						{
							throw new InternalErrorException("Service has no service components. Please contact Minonex Support.");
						}

						ril[z].Services[y] = new ResellerServiceInfo();
						ril[z].Services[y].Service = services[y];
						ril[z].Services[y].ServiceComponents = new ResellerServiceComponentData[scds.Length];

						for (int x = 0; x < scds.Length; x++)
						{
							ril[z].Services[y].ServiceComponents[x] = _MapSCDToRSCD(scds[x]);
							ril[z].Services[y].ServiceComponents[x].OUID = resellers[z].OUID;
							ril[z].Services[y].ServiceComponents[x].ResellerServiceID = ril[z].Services[y].Service.ResellerServiceID;
						}
					}
				}

			}

			rdl.resellers = ril;
		} finally {
			RollbackTransaction();
		}

		return rdl;
	}


	/* SERVICE LEVEL FUNCTIONS FOR RESELLERS */

	/* DB OPERATIONS */
	public ResellerServiceKey AllowService(OUKey ou, ServiceKey service)
	{
		// Inserts the grant row immediately, not queued, and wraps the generated ID in a
		// ResellerServiceKey.
		ResellerServiceData rsd = new ResellerServiceData();

		rsd.OUID = ou;
		rsd.ServiceID = service;

		int newID = rsd.insert(dbm);
		return new ResellerServiceKey(newID);
	}


	public ServiceComponentData GetServiceComponent(ServiceComponentKey sc)
	{
		ServiceComponentData scdata = new ServiceComponentData();
		// After loading the component, its quota-type link rows are read. Only each QuotaTypeID
		// Guid is kept, passed as a string to QuotaTypeData, and zero rows give an empty array.
		getData(sc, scdata);

		string[] search = new string[] {
		    "ServiceComponentID", getID(sc).ToString()
		};

		Hashtable[] res = dbm.select(OtherTableNames.SERVICECOMPONENTTYPEQUOTATYPE, null, search);
		scdata.QuotaTypes = new QuotaTypeData[res.Length];
		for (int i = 0; i < res.Length; i++) {
			Guid qtid = (Guid) res[i]["QuotaTypeID"];
			scdata.QuotaTypes[i] = new QuotaTypeData(qtid.ToString());
		}

		return scdata;
	}


	// just set the whole kit and caboodle for the service
	public void SetResellerServiceConfig(ServiceKey service, Minonex.Lib.WVH.EDictionary config)
	{
		OUKey ouid = null;
		// Only a reseller context is accepted; any other context throws InternalErrorException.
		if (context is ResellerData)
		{
			ouid = (context as ResellerData).OUID;
		}
		else
		{
			throw new InternalErrorException("Invalid context in ResellerConfigManager");
		}

		// this will throw the access exception for us if nonconforming
		ResellerServiceKey key = new ResellerServiceKey(getID(ouid), getID(service));

		// A null config clears the stored config to null. Otherwise the dictionary's xml form is
		// stored.
		if (config == null)
		{
			setSingleField(key, "config", null);
		}
		else
		{
			setSingleField(key, "config", config.xml);
		}
	}



	public ServiceData GetServiceData(ServiceKey service)
	{
		ServiceData serviceData = new ServiceData();
		getData(service, serviceData);
		return serviceData;
	}


	public ServiceData GetServiceData(String quotaGroupId)
	{
		// Looks up the service that owns a quota group.
		object[] search = new object[]
		{
		    "QuotaGroupID", quotaGroupId
		};
		string[] cols = new string[] {
		    "ServiceID"
		};


		Hashtable[] res = dbm.select(OtherTableNames.SERVICEQUOTA, cols, search);
		// Only the first matching row is used. No rows, or a DBNull ServiceID, throws
		// InternalErrorException.
		if (res != null && res.Length > 0 && !(res[0]["ServiceID"] is System.DBNull))
		{
			return GetServiceData(new ServiceKey((int)res[0]["ServiceID"]));
		}
		else
		{
			throw new InternalErrorException("Did not find service for the quotaGroup");
		}
	}



	/* GetService Pulls out _all_ of the service */
	public virtual ServiceInfo GetService(ServiceKey service)
	{
		// getID is called for its own effect and its result is discarded. The service is then
		// found by a linear scan of ListServices, so in a reseller context a service the reseller
		// is not allowed ends in "Service not found!".
		getID(service);
		ServiceInfo[] svs = ListServices();
		foreach (ServiceInfo s in svs)
			if (s.Service.ServiceID.ID == service.ID)
			{
				// On the match, the quota groups and the component quota types are set again
				// before it is returned.
				s.QuotaGroups = GetServiceQuotaGroups(service);
				foreach (ServiceComponentData scd in s.ServiceComponents)
				{
					GetServiceComponentQuotaTypes(scd);
				}
				return s;
			}
		throw new InternalErrorException("Service not found!");
	}

	/* PLANS: as opposed to packages */

	// might return only one of them
	public SitePlanInfoList ListSitePlans(SearchObject search)
	{
		int total = 0;
		SitePlanInfoList splist = new SitePlanInfoList();
		// The result of ListPlans is cast to SitePlanInfo[], so ListPlans must return that element
		// type for SitePlanListInfo.
		splist.plans = (SitePlanInfo[]) ListPlans(search, SitePlanListInfo, out total);
		splist.totalCount = total;

		return splist;
	}

	public SitePlanInfo GetSitePlan(PlanDefKey planID)
	{
		return (SitePlanInfo) GetPlan(planID, SitePlanListInfo);
	}

	public PlanDefKey AddSitePlan(SitePlanInfo sitePlan)
	{
		// AddSitePlan and AddResellerPlan differ only in which plan object they pass to AddPlan,
		// together with its ServicePlanConfigs.
		return AddPlan(sitePlan.SitePlan, sitePlan.ServicePlanConfigs);
	}

	public PlanDefKey AddResellerPlan(ResellerPlanInfo resellerPlan)
	{
		return AddPlan(resellerPlan.ResellerPlan, resellerPlan.ServicePlanConfigs);
	}

	public ResellerPlanInfo GetResellerPlan(PlanDefKey planID)
	{
		return (ResellerPlanInfo) GetPlan(planID, ResellerPlanListInfo);
	}

	public void SetResellerPlan(ResellerPlanInfo plan)
	{
		SetPlan(plan.ResellerPlan, plan.ServicePlanConfigs);
	}

	// should return only resellerplans
	public ResellerPlanInfoList ListResellerPlans(SearchObject search)
	{
		int total = 0;
		ResellerPlanInfoList splist = new ResellerPlanInfoList();
		splist.plans = (ResellerPlanInfo[]) ListPlans(search, ResellerPlanListInfo, out total);
		splist.totalCount = total;

		return splist;
	}

	public void SetSitePlan(SitePlanInfo plan)
	{
		SetPlan(plan.SitePlan, plan.ServicePlanConfigs);
	}


	/* DOMAINS */

	internal SiteManager AddSite(SiteInfo siteInfo, ResourceManager.ResourceManager rm)
	{
		OUData newSite = siteInfo.Site;
		// The new site always hangs below the current reseller, whatever ParentOUID the caller
		// set.
		newSite.ParentOUID = Reseller.OUID;

		// The site row and its virtual services are queued inside a transaction. Any exception
		// rolls back and rethrows, and the success path returns without committing, so work
		// continues in the still-open transaction.
		BeginTransaction();
		try {
			UpdateMode mode = UpdateMode.UNKNOWN;
			newSite.insertQ(dbm);

			foreach (VirtualServiceInfo vsi in siteInfo.Services)
			{
				// Each virtual service takes the site's OUID as read after insertQ.
				vsi.VirtualService.OUID = newSite.OUID;
				AddVirtualService(vsi);
			}

			// The site is reloaded to build the SiteManager, and the out parameter replaces the
			// UNKNOWN mode set above.
			siteInfo = _LoadSiteInfo(newSite.OUID, out mode, false);
			CreateInitialSiteTemplates("Site", siteInfo.Site.Name, siteInfo.Site.OUID.ID );

			return new SiteManager(siteInfo, mode, this, rm, true);
		} catch {
			RollbackTransaction();
			throw;
		}
	}

	/* This removes _all_ pockets of data involving an OU
	 * including usage data, etc. Use with caution */
	public void RemoveSite(OUKey ouid)
	{
		// Plans and then virtual services of the site are removed one by one before the config,
		// templates, branding, users, logs and report data. The OU row delete is queued last and
		// sent with dbm.FlushQueue. No transaction is opened here.
		Hashtable[] plans = dbm.select(PlanDefData.TABLE_NAME,
					       new String[] {
						   PlanDefData.PRIMARY_KEY
					       },
					       new String[] {
						   OUData.PRIMARY_KEY, getID(ouid).ToString()
					       }
		    );

		foreach (Hashtable h in plans)
		{
			RemovePlan(new PlanDefKey((int)h[PlanDefData.PRIMARY_KEY]), ouid);
		}

		Hashtable[] serv = dbm.select(VirtualServiceData.TABLE_NAME,
					      new String[] {
						  VirtualServiceData.PRIMARY_KEY
					      },
					      new String[] {
						  OUData.PRIMARY_KEY, getID(ouid).ToString()
					      }
		    );

		foreach (Hashtable h in serv)
		{
			RemoveVirtualService(new VirtualServiceKey((int)h[VirtualServiceData.PRIMARY_KEY]));
		}

		DeleteConfigData( ouid );
		DeleteEmailTemplates(ouid);
		_DeleteBrandingFiles(ouid);
		setSingleField(ouid, "AdminUserName", null);

		object[] wheres = new object[] {
		    OUData.PRIMARY_KEY, getID(ouid).ToString()
		};
		object[] activitywheres = new object[] {
		    "WorkingOUID", getID(ouid).ToString()
		};
		dbm.delete(UserData.TABLE_NAME, wheres);
		dbm.delete(ActionLogEntryData.TABLE_NAME, wheres);
		dbm.delete(OtherTableNames.REPORTDATA, wheres );
		// This removes action-log entries where the site was the working OU, in addition to the
		// ones it owns.
		dbm.delete(ActionLogEntryData.TABLE_NAME, activitywheres);
		deleteDataQ(ouid);
		dbm.FlushQueue();
	}



	public void SetSiteAdminUserName(OUKey ouid, string adminUserName)
	{
		setSingleField(ouid, "AdminUserName", adminUserName);
	}


	// Used only in the non-LZ case...
	public void DetachService(Key svckey)
	{
		// Detaching keeps the rows and only nulls their links. For a virtual service, its OU
		// column and then each of its user rows' user link are cleared; a virtual service user key
		// clears just that link, and any other key type does nothing.
		if (svckey is VirtualServiceKey)
		{
			VirtualServiceKey vsck = svckey as VirtualServiceKey;
			VirtualServiceUserKey vusk = null;
			string[] cfg = new String[] {
				VirtualServiceUserData.PRIMARY_KEY
			};
			String[] where = new String[] {
				VirtualServiceData.PRIMARY_KEY, getID(vsck).ToString(),
			};
			setSingleField(vsck, OUData.PRIMARY_KEY, null);

			Hashtable[] users = dbm.select(VirtualServiceUserData.TABLE_NAME, cfg, where);
			foreach (Hashtable h in users) {
				vusk = new VirtualServiceUserKey((int)h[VirtualServiceUserData.PRIMARY_KEY]);
				setSingleField(vusk, UserData.PRIMARY_KEY, null);
			}
		}
		else if (svckey is VirtualServiceUserKey)
		{
			VirtualServiceUserKey vusk = svckey as VirtualServiceUserKey;
			setSingleField(vusk, UserData.PRIMARY_KEY, null);
		}
	}

	/* Is there anything else left to move ? */
	public VirtualServiceInfo MoveVirtualService(VirtualServiceInfo vsi)
	{
		// Points each listed component at the instance ID carried in vsi and then returns the
		// virtual service info read fresh after the flush.
		foreach (VirtualServiceComponentData vsc in vsi.VirtualServiceComponents)
		{
			// Only queued; the queue is flushed before the info below is read.
			setSingleFieldQ(vsc.VirtualServiceComponentID as VirtualServiceComponentKey,
					ServiceComponentInstanceData.PRIMARY_KEY,
					getID(vsc.ServiceComponentInstanceID)
			    );
		}

		FlushQueue();
		return _GetVirtualServiceInfo(vsi.VirtualService.VirtualServiceID);
	}

	public void SetServiceComponentInstanceID(VirtualServiceComponentKey vsc,
						  ServiceComponentInstanceKey sci)
	{
		// Only queued. It takes effect at the next flush made by the caller.
		setSingleFieldQ(vsc, ServiceComponentInstanceData.PRIMARY_KEY,
				getID(sci));
	}

	/* this returns the access mode wrt the CHILD attribue of the parent */
	public UpdateMode ParentAccessMode(OUKey oukey)
	{
		if (oukey.ID == 1)
		{
			// we know who we are and we can return SelfOwned
			return UpdateMode.SELFOWNED;
		}

		// Any OU other than ID 1 must be a direct child of the current OU. Deeper descendants are
		// refused with OperationForbiddenException as well.
		OUData siteData = GetOU(oukey);

		if (siteData.ParentOUID.ID != OU.OUID.ID) {
			throw new OperationForbiddenException();
		}

		return UpdateMode.CHILD;
	}

	// the OUID here is the reseller's ouid if the reseller (or its child reseller)
	// owns the site.. but OURealID that shows where the reseller hangs. In
	// other cases it is the same.
	public override UpdateMode AccessMode(OUKey ouid)
	{
		// Returns SELF for RealOUID itself and CHILD for any descendant, and throws otherwise.
		// Example: with RealOUID 5 and the chain 12→7→5, OU 12 gives CHILD; with the chain 12→7→1,
		// the walk stops at 1 and throws.
		int search_ouid = getID(ouid);
		int RealOUID1 = this.RealOUID;
		if (search_ouid == RealOUID1)
			return UpdateMode.SELF;
		else
		{
			// search up the parent list
			while (search_ouid != 1) {
				search_ouid = GetParent(search_ouid);
				if (search_ouid == RealOUID1)
					return UpdateMode.CHILD;
			}
		}
		throw new OrgAccessForbiddenException();
	}



	public override UpdateMode AccessMode(OUKey oukey, UserKey userKey)
	{
		// The user key is ignored, so access depends only on the OU.
		return AccessMode(oukey);
	}


	/* THis function _must_ be done in 1 transaction because it affects OrgResource */
	public void AddVirtualService(VirtualServiceInfo vservice)
	{
		// Both checks run before anything is queued. A disabled service throws
		// ServiceDisabledException, and an empty component list throws
		// MustHaveComponentsException.
		ServiceData service = GetServiceData(vservice.ServiceID);

		if (!service.ServiceStatus)
			throw new ServiceDisabledException(service.DisplayName);


		if (vservice.VirtualServiceComponents.Length == 0)
			throw new MustHaveComponentsException();


		// The virtual service is queued first, then each component, which gets that virtual
		// service's ID and ServiceID. Nothing is flushed here.
		vservice.VirtualService.insertQ(dbm);

		foreach (VirtualServiceComponentData vsc in vservice.VirtualServiceComponents)
		{
			vsc.VirtualServiceID = vservice.VirtualService.VirtualServiceID;
			vsc.ServiceID = vservice.VirtualService.ServiceID;

			vsc.insertQ(dbm);
		}
	}

	public VirtualServiceData GetVirtualService(OUKey ou, ServiceKey service)
	{
		VirtualServiceData vsData = new VirtualServiceData();
		// Virtual services are keyed by the pair of OU ID and service ID.
		getData(new VirtualServiceKey(getID(ou), getID(service)), vsData);
		return vsData;
	}

	public VirtualServiceInfo GetVirtualServiceInfo(OUKey ou,
							ServiceKey service)
	{
		return _GetVirtualServiceInfo(ou, service);
	}


	public int AddVirtualServiceComponent(VirtualServiceComponentData data)
	{
		return insertData(data);
	}

	public int AddVirtualServiceComponent(OUKey ou,
					      ServiceComponentInstanceKey sc,
					      EDictionary config)
	{
		// Builds an active component row. The service ID is derived from the instance key, and the
		// virtual service key is built from the OU and that service ID; the insert runs
		// immediately.
		VirtualServiceComponentData data = new VirtualServiceComponentData();
		data.config = config;
		data.CurrentStatus = true;

		data.ServiceComponentInstanceID = sc;
		int serviceID = _getServiceID(sc);
		data.VirtualServiceID = new VirtualServiceKey(getID(ou), serviceID);
		data.ServiceID = new ServiceKey(serviceID);

		return AddVirtualServiceComponent(data);
	}


	public void SuspendResumeSite(OUKey ou, bool IsSuspended)
	{
		// SuspendCount works as a counter. Each suspend adds one, and each resume subtracts one
		// but never goes below zero: two suspends give 2, and one resume then leaves 1.
		int suspendCount = (int)getSingleField(ou, "SuspendCount");
		if (IsSuspended)
			setSingleField(ou, "SuspendCount", ++suspendCount);
		else if(suspendCount > 0)
			setSingleField(ou, "SuspendCount", --suspendCount);
	}

	public void SuspendResumeServices(OUKey ou, bool IsEnabled)
	{
		setSingleField(ou, "EnableServices", IsEnabled);
	}


	public SiteDataList ListSiteData(SearchObject search)
	{
		return ListSiteData(search, Reseller.OUID);
	}

	public SiteDataList ListSiteData(SearchObject search, OUKey ParentOUID)
	{
		if (search == null)
			search = new SearchObject();

		// A null parent falls back to the current reseller; otherwise the ID comes through getID.
		// The ParentOUID and Type "Site" filters are added to the caller's SearchObject.
		int parentid = (ParentOUID == null) ? Reseller.OUID.ID : getID(ParentOUID);

		int _totalCount = 0;
		SiteDataList siteList = new SiteDataList();
		search.AddComparison("ParentOUID", parentid);
		search.AddComparison("Type", "Site");
		siteList.sites = (SiteData[]) listData(OUData.VIEW_NAME,
					    search,
					    typeof(SiteData),
					    out _totalCount,
					    false);
		siteList.totalCount = _totalCount;

		return siteList;
	}


	public SiteInfoList ListSites(SearchObject search, bool fullDetails)
	{
		return ListSites(search, Reseller.OUID, fullDetails);
	}

	public SiteInfoList ListSites(SearchObject search, OUKey ouid, bool fullDetails)
	{
		if (search == null)
			search = new SearchObject();

		int _totalCount = 0;
		SiteInfoList sList = new SiteInfoList();
		// The filters are given as explicit EQUAL comparisons on string values.
		search.AddComparison(new Comparison("ParentOUID", CompareType.EQUAL, getID(ouid).ToString()));
		search.AddComparison(new Comparison("Type", CompareType.EQUAL, "Site"));

		sList.sites = (SiteInfo[]) ListServiceBundles(SiteListInfo, search, out _totalCount, false, fullDetails);
		sList.totalCount = _totalCount;

		// Without full details, each virtual service's config is nulled even if it was loaded.
		if (!fullDetails)
		{
			// this was maybe preloaded for a fullDetails case, but we need to strip it down
			foreach (SiteInfo site in sList.sites)
				foreach (VirtualServiceInfo vsi in site.Services)
					vsi.Data.config = null;
		}

		return sList;
	}


	public virtual ServiceComponentInstanceData[]
		ListServiceComponentInstances(ServiceComponentKey scKey)
	{
		// Instances are limited to the current OU's ID as well as to the component key.
		object[] search = new Object[]
		{
		    ServiceComponentData.PRIMARY_KEY, scKey.GetMultiSql(),
		    "OUID", (int) OU.OUID.ID
		};

		return (ServiceComponentInstanceData[])
			listData(ServiceComponentInstanceData.VIEW_NAME, search,
				 typeof(ServiceComponentInstanceData));
	}


	public virtual ServiceComponentInstanceData[]
		ListServiceComponentInstances(SearchObject search)
	{
		if(search == null)
			search = new SearchObject();

		// Uses the extended view, limited to the current OU.
		search.AddComparison("OUID", OU.OUID.ID);
		return (ServiceComponentInstanceData[])
			listData(ServiceComponentInstanceData.EXTENDED_VIEW_NAME, search,
				 typeof(ServiceComponentInstanceData));
	}

	public virtual ServiceComponentInstanceData[]
		ListServiceComponentInstances(params int[] resourceIDs)
	{
		// Because of params, a call with no IDs passes an empty array as the ResourceID value.
		object[] search = new Object[]
		{
		    "ResourceID", resourceIDs,
		    "OUID", (int) OU.OUID.ID
		};

		return (ServiceComponentInstanceData[])
			listData(ServiceComponentInstanceData.EXTENDED_VIEW_NAME,
				 search, typeof(ServiceComponentInstanceData));
	}


	public ServiceComponentInstanceData GetServiceComponentInstance(int resourceID,
									ServiceComponentKey scKey,
									bool forUpdate)
	{
		// Instance keys are built from the resource ID and the component ID.
		return GetServiceComponentInstance(new ServiceComponentInstanceKey(resourceID, getID(scKey)), forUpdate);
	}


	public ServiceComponentInstanceData GetServiceComponentInstance(ServiceComponentInstanceKey sciKey,
									bool forUpdate)
	{
		ServiceComponentInstanceData scid = new ServiceComponentInstanceData();
		getData(sciKey, scid, forUpdate);
		return scid;
	}

	public void SetServiceComponentInstance(ServiceComponentInstanceKey key,
						EDictionary config)
	{
		// config must be non-null here, because its xml is read without the null branch that
		// SetResellerServiceConfig has.
		setSingleField(key, "config", config.xml);
	}

	public void StartStopServiceComponentInstance(ServiceComponentInstanceKey scKey, bool mode)
	{
		setSingleField(scKey, "Status", (bool) mode);
	}

	public bool HasVirtualServiceComponents(ServiceComponentInstanceData[] scDataList)
	{
		// Runs one select per instance and returns true at the first one that any virtual service
		// component refers to. An empty array returns false.
		if (scDataList.Length > 0)
		{
			String[] cfgfields = new String[] {
			    VirtualServiceComponentData.PRIMARY_KEY
			};

			String f = ServiceComponentInstanceData.PRIMARY_KEY;

			foreach (ServiceComponentInstanceData sc in scDataList)
			{
				ServiceComponentInstanceKey sck = sc.ServiceComponentInstanceID;
				object[] search = new Object[] {
				    f, getID(sck).ToString()
				};
				Hashtable[] rowArray = dbm.select(VirtualServiceComponentData.TABLE_NAME,
				    cfgfields, search);
				if (rowArray.Length > 0)
				{
					return true;
				}
			}
		}

		return false;
	}


	public MonitorLogDataList ListMonitorLogs(SearchObject search)
	{
		if (search == null)
			search = new SearchObject();

		// Logs are limited to the current reseller's OU, and the filter is added to the caller's
		// search.
		search.AddComparison("OUID", Reseller.OUID.ID);

		MonitorLogDataList monitorLogList = new MonitorLogDataList(); 

		monitorLogList.monitorlogs = (MonitorLogData[]) listData(MonitorLogData.VIEW_NAME,
						  search,
						  typeof(MonitorLogData),
						  out monitorLogList.totalCount,
						  false );
		return monitorLogList;
	}

	public MonitorLogDataList ListLastMonitorLogs(SearchObject search)
	{
		if (search == null)
			search = new SearchObject();

		search.AddComparison("OUID", Reseller.OUID.ID);


		MonitorLogDataList monitorLogList = new MonitorLogDataList(); 
		// The subselect takes max(MonitorLogID) per ServerName and Name pair, so only the newest
		// log of each pair is kept. Example: IDs 3 and 8 for one pair and 5 for another give rows
		// 8 and 5, still limited by the outer OUID filter.
		SearchObject subsearch = new SearchObject();
		subsearch.SetGroupBy("ServerName", "Name");
		search.AddWhere("MonitorLogID", new DBManager.MultiSubSelect(MonitorLogData.VIEW_NAME,
									     new Minonex.Lib.DataBase.DBManager.DBVar("max(MonitorLogID)"),
									     subsearch));
		monitorLogList.monitorlogs = (MonitorLogData[]) listData(MonitorLogData.VIEW_NAME, search,
						  typeof(MonitorLogData),
						  out monitorLogList.totalCount,
						  false);

		return monitorLogList;
	}
    }
}
