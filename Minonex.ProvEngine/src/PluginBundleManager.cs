/*
 * Manages one site's plugin service containers. Service bundles are indexed by PKID in
 * virtualServiceInfos, and the containers built from them are cached in virtualServices.
 * Operations that touch every service walk them in the order from ServiceIDList: ascending for
 * provision, resume and refresh, reversed for suspend and destroy. Each update method works in
 * stages. It first applies changes without deleting anything, then calls Save and RestartTxn, then
 * provisions or updates under PluginImpersonation with an OuterRollbackList, and saves again. A
 * failure rolls back what was recorded and rethrows the error as an SDPException. Subclasses
 * supply container construction, persistence (Save, BackupConfig/RestoreConfig) and transaction
 * control.
 */
using System;
using System.Collections;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;





namespace Minonex.ProvEngine {
internal abstract class PluginBundleManager {

    /// <summary>
    /// Maps a PKID to its built IComponentContainer. It is filled lazily by GetContainer(int) and
    /// directly by UpdateAddServices.
    /// </summary>
    public Hashtable virtualServices;
    /// <summary>
    /// Maps a PKID to the ComponentBundle describing that service. Its keys define the set of
    /// services that ServiceIDList sorts.
    /// </summary>
    protected Hashtable virtualServiceInfos;
    protected ServiceBundle sb;
    /// <summary>
    /// Passed into container Update calls, sometimes combined with OMIT_DELETE.
    /// </summary>
    public UpdateMode mode;

    public abstract object BackupConfig();
    public abstract void RestoreConfig(object backup);
    protected abstract IComponentContainer GetContainer(ComponentBundle bundle);
    protected abstract ComponentBundle AddService(ComponentBundle bundle);
    protected abstract ComponentData AddComponent(ComponentData component, ComponentBundle service);
    protected abstract void DetachServices(ICollection keys);

    public abstract bool IsInTxn();
    public abstract void RestartTxn();
    protected abstract void Save(ArrayList deadServices, ArrayList deadComponents);
    protected abstract void SyncServices();
    /// <summary>
    /// Gates adding services, deleting services and adding components to an existing service during
    /// an edit.
    /// </summary>
    protected abstract bool CanAddServices { get; }

    /// <summary>
    /// Returns its argument unchanged. It wraps the message keys handed to ActionLog.
    /// </summary>
    public string _(string str)
    {
	return str;
    }
    
    protected PluginBundleManager(UpdateMode mode) {
        virtualServices = new Hashtable();
        virtualServiceInfos = new Hashtable();
	this.mode = mode;
    }
    
    protected virtual void RemoveService(IComponentContainer container) { }
    
    // Allow backend to reject adding/removing of resources
    protected virtual void UpdateServiceResources(IComponentContainer container, ArrayList newComponents, ArrayList deadComponents) { }

    /// <summary>
    /// Stores the bundle, which UpdateData later reads through sb.Data. When ServiceList is null or
    /// empty, nothing else happens. Otherwise the dependency check runs before any container is
    /// built, so a conflict throws without creating any plugin.
    /// </summary>
    protected void Initialise(ServiceBundle sb) {
	this.sb = sb;

	if (sb.ServiceList != null && sb.ServiceList.Length > 0) {
	    foreach (ComponentBundle c in sb.ServiceList)
		virtualServiceInfos[c.Data.PKID] = c;

	    CheckServiceDependencies();

	    // This will provoke GetContainer for all services.  We want to do this so that
	    // Managers that are slow at doing GetContainer get another crack at doings its stuffs
	    // before a site comes up, and in this context when it can handle problems instead of
	    // failing to provide a plugin container when a scary page request comes in.
	    // 
	    foreach (int i in ServiceIDList(true)) {
		GetContainer(i); 
	    }
	}
    }

    /// <summary>
    /// Builds a name-to-data map of the services that survive: the registered ones plus
    /// newServices, minus any whose PKID is in deadServiceIds. The map is keyed by Name, so a later
    /// bundle with the same name replaces an earlier one. A dependency name ending in "?" is
    /// optional. Example: with DependingList {"A", "B?"}, the check passes when only A is present,
    /// and throws MissingDependencyException naming A when A is absent.
    /// </summary>
    protected void CheckServiceDependencies(ArrayList deadServiceIds, ComponentBundle[] newServices) {
	Hashtable names = new Hashtable();
	ArrayList list = new ArrayList(virtualServiceInfos.Values);
	if (newServices != null)
	    list.AddRange(newServices);
	foreach (ComponentBundle bundle in list) {
	    if (deadServiceIds == null || !deadServiceIds.Contains(bundle.Data.PKID))
		names[bundle.Name] = bundle.Data;
	}
	foreach (GenericServiceData data in names.Values) {
	    if (data.ConflictingList != null) {
		foreach (string name in data.ConflictingList) {
		    // A missing name gives null from the Hashtable, so only names that are actually
		    // present raise a conflict.
		    GenericServiceData c = (GenericServiceData)names[name];
		    if (c != null)
			throw new ConflictingServiceException(data.ServiceDisplayName, c.ServiceDisplayName);
		}
	    }
	    if (data.DependingList != null) {
		foreach (string name in data.DependingList) {
		    if (!name.EndsWith("?") && !names.ContainsKey(name))
			throw new MissingDependencyException(data.ServiceDisplayName, name);
		}
	    }
	}
    }

    protected void CheckServiceDependencies() {
	CheckServiceDependencies(null, null);
    }

    /// <summary>
    /// Pairs each key with its bundle's Data as an IDepComparable and lets DependencySort reorder
    /// the IDs. Passing false simply reverses that order, so the destroy and suspend paths visit
    /// services in the opposite order to provisioning.
    /// </summary>
    protected int[] ServiceIDList(bool ascending) {
	int[] serviceIDs = (int[])new ArrayList(virtualServiceInfos.Keys).ToArray(typeof(int));
	IDepComparable[] depGDs = new IDepComparable[serviceIDs.Length];
	for (int i = 0; i < serviceIDs.Length; i ++) {
	    ComponentBundle bundle = (ComponentBundle)virtualServiceInfos[serviceIDs[i]];
	    depGDs[i] = bundle.Data;
	}
	serviceIDs = (int[])ServiceComponentData.DependencySort(depGDs, new ArrayList(serviceIDs).ToArray(), typeof(int));
	if (!ascending) {
	    Array.Reverse(serviceIDs);
	}
	return serviceIDs;
    }

    /// <summary>
    /// Each ID is looked up in virtualServices. An ID whose container was never cached yields a
    /// null entry, because the Hashtable indexer returns null for a missing key.
    /// </summary>
    protected IComponentContainer[] ServiceList(bool ascending) {
	int[] serviceIDs = ServiceIDList(ascending);
	IComponentContainer[] services = new IComponentContainer[serviceIDs.Length];
	for (int i = 0; i < services.Length; i ++) {
	    services[i] = (IComponentContainer)virtualServices[serviceIDs[i]];
	}
	return services;
    }

    /// <summary>
    /// Works in two passes. Every container is validated first, so a validation failure throws
    /// before anything is provisioned and needs no rollback. The second pass provisions each
    /// container while recording undo steps in rollbackList. Any failure there replays all recorded
    /// steps and then rethrows.
    /// </summary>
    public void Provision() {
	// Provision all the services in the given order
	ActionLog.BeginAction(LogLevel.INFO,
			      "Site Manager: Provision");
	// The outer try/finally closes the top-level log action on every path, including the early
	// validation throw.
	try {
	    OuterRollbackList rollbackList = new OuterRollbackList("provision");
	    IComponentContainer[] containers = ServiceList(true);
	    foreach (IComponentContainer c in containers) {
		try {
		    using (new PluginImpersonation()) {
			c.Validate();
		    }
		} catch (Exception e) {
		    throw new ServiceProvisionErrorException(c.Name, e);
		}
	    }
	    try {
		foreach (IComponentContainer c in containers) {
		    ActionLog.BeginAction(LogLevel.INFO, _("MSGID_1AEF0BF3"), 
					  new string[] { c.Name });
		    try {
			try {
			    using (new PluginImpersonation()) {
				c.ProvisionService(rollbackList);
			    }
			} catch (Exception e) {
			    throw new ServiceProvisionErrorException(c.Name, e);
			}
		    } finally {
			ActionLog.EndAction();
		    }
		}
	    } catch (Exception t) {
		// Rollback receives the wrapped exception, and the same wrapped object is what callers
		// see.
		SDPException e = SDPException.Wrap(t);
		using (new PluginImpersonation()) {
		    rollbackList.Rollback(e);
		}
		throw e;
	    }
	} finally {
	    ActionLog.EndAction();
	}
    }

    /// <summary>
    /// Merges data into sb.Data first. When data is null or UpdateFrom reports no changes, the
    /// method returns before any container is touched.
    /// </summary>
    public void UpdateData(Data data) {
	// Resolve and update the backend data model

	OuterRollbackList rollbackList = new OuterRollbackList("update");
	try {
	    IDictionary changedData = null;
	    if (data != null)
		changedData = sb.Data.UpdateFrom(data, mode);
	    Hashtable updates = new Hashtable();

	    if (changedData == null) {
		return;
	    }

	    // Find new and existing and deleted status
	    foreach (int i in virtualServiceInfos.Keys) {
		IComponentContainer container = (IComponentContainer)virtualServices[i];
		UpdateInfo info = new UpdateInfo();
		info.topChanges = changedData;		
		// Records each current component ID as existing, with a null value, before the first
		// Update pass.
		foreach (ComponentData d in container.Info.ComponentList) {
		    info.existing[d.PKID] = null;
		}
		updates[i] = info;
		// This first pass runs with OMIT_DELETE and no rollback list. Its effects are persisted by
		// the Save that follows, before the second pass runs in a fresh transaction.
		container.Update(info, mode | UpdateMode.OMIT_DELETE, null); 
	    }

	    // Save everything
	    Save(null, null);

	    // Restart txn



	    RestartTxn();

	    // Provision new, update edited components
	    foreach (int i in virtualServices.Keys) {
		IComponentContainer container = (IComponentContainer)virtualServices[i];
		try {
		    ActionLog.BeginAction(LogLevel.INFO, _("MSGID_BC72826"),
					  new string[] { container.Name } );
		    try {
			using (new PluginImpersonation()) {
			    // The second pass applies the full mode and records undo steps, reusing the same
			    // UpdateInfo built for this service in the first pass.
			    container.Update((UpdateInfo)updates[i], mode, rollbackList);
			}
		    } finally {
			ActionLog.EndAction();
		    }
		} catch (Exception e) {
		    throw new ServiceUpdateErrorException(container.Name, e);
		}
	    }

	    // Save everything
	    Save(null, null);
	} catch (Exception t) {
	    SDPException e = SDPException.Wrap(t);
	    // An error during rollback is swallowed, so the caller always receives the original
	    // wrapped error.
	    try {
		using (new PluginImpersonation()) {
		     rollbackList.Rollback(e);
		}
	    } catch {
		
	    }

	    throw e;
	}
    	
    }

    /// <summary>
    /// Rejects the whole call when CanAddServices is false, before any work. Each new bundle is
    /// checked for a non-empty component list and for a ServiceID.ID not already registered. It is
    /// then replaced by the result of AddService. Next the combined dependency check runs, the new
    /// bundles are sorted by dependency, and each is registered and validated. After a Save and a
    /// new transaction, each new service is provisioned, followed by SyncServices and a final Save.
    /// </summary>
    public void UpdateAddServices(ComponentBundle[] newServiceInfos) {

        OuterRollbackList rollbackList;
	ArrayList newServiceIds;
	bool mustDestroy;

	rollbackList = new OuterRollbackList("update");

	newServiceIds = new ArrayList();
	mustDestroy = false;

	if (!CanAddServices)
	    throw new AddingServiceNotPermittedException();

	try {
	    ArrayList newContainers;
	    int i, newServiceId;
	    ComponentBundle newServiceInfo;
	    string label;
	    ServiceKey sid;

	    newContainers = new ArrayList();
	    for (i = 0; i < newServiceInfos.Length; i++) {
	        newServiceInfo = newServiceInfos[i];
		// The label falls back to the ServiceID text when Name is null, so the provisioning error
		// always names something.
		label = newServiceInfo.ServiceID.ToString();
		if (newServiceInfo.Name != null)
		    label = newServiceInfo.Name;
		try {
		    sid = newServiceInfo.ServiceID;
		    if (newServiceInfo.ComponentList.Length == 0)
			throw new MustHaveComponentsException();
		    foreach (ComponentBundle b in virtualServiceInfos.Values) {
			if (b.ServiceID.ID == sid.ID)
			    throw new ServiceAlreadyExistsException(b.Name);
		    }
		    // This writes the AddService result back into the caller's array in place.
		    newServiceInfos[i] = AddService(newServiceInfo);
		} catch (Exception e) {
		    throw new ServiceProvisionErrorException(label, e);
		}
	    }
	    
	    // Also takes into account the newServices in memory

	    CheckServiceDependencies(null, newServiceInfos);

	    // sort them so that dependencies are shuffled around
	    
	    IDepComparable[] depGDs = new IDepComparable[newServiceInfos.Length];
	    for (int j = 0; j < newServiceInfos.Length; j ++) {
		depGDs[j] = (IDepComparable)newServiceInfos[j].Data;
	    }
	    newServiceInfos = (ComponentBundle[]) ServiceComponentData.DependencySort(depGDs, newServiceInfos, typeof(ComponentBundle));
	    
	    foreach (ComponentBundle newServiceInfo2 in newServiceInfos) {
	        try {
		    newServiceId = newServiceInfo2.Data.PKID;
		    // The bundle must be registered first, because GetContainer(int) reads
		    // virtualServiceInfos to build the container.
		    virtualServiceInfos[newServiceId] = newServiceInfo2;
		    IComponentContainer c = GetContainer(newServiceId);
		    
		    // Attempt to create and validate the service so things get initialised
		    using (new PluginImpersonation()) {
			c.Validate();
		    }

		    newContainers.Add(c);
		    virtualServices[newServiceId] = c;		
		    newServiceIds.Add(newServiceId);
		} catch (Exception e) {
		    string label2 = ((GenericServiceData)newServiceInfo2.Data).ServiceDisplayName;
		    throw new ServiceProvisionErrorException(label2, e);
		}
	    }

	    Save(null, null);
	    // From this point the new services are persisted. A later failure therefore removes them
	    // and saves their IDs as dead services.
	    mustDestroy = true;

	    RestartTxn();
	
	    foreach (IComponentContainer newContainer in newContainers) {
		try {
		    ActionLog.BeginAction(LogLevel.INFO, _("MSGID_1E38F658"),
					  new string[] { newContainer.Name });
		    try {
			using (new PluginImpersonation()) {
			    newContainer.ProvisionService(rollbackList);
			}
		    } finally {
			ActionLog.EndAction();
		    }
		} catch (Exception e) {
		    throw new ServiceProvisionErrorException(newContainer.Name, e);
		}
	    }

	    SyncServices();

	    Save(null, null);
	} catch (Exception t) {
	    SDPException e = SDPException.Wrap(t);
	    try {
		using (new PluginImpersonation()) {
		    rollbackList.Rollback(e);
		}
		if (mustDestroy) {
		    _internalDeleteServices(newServiceIds, true);
		    Save(newServiceIds, null);
		}
	    } catch (Exception x){
		// A cleanup failure is only logged, so the original wrapped error still reaches the
		// caller.
		LocalLog.Log(x.ToString());
	    }
	    throw e;
	}
    }

    /// <summary>
    /// Unless forceDelete is set, each service must pass VerifyAccessible. The first failure throws
    /// and stops the loop, but services earlier in the list have already been passed to
    /// RemoveService. By default RemoveService does nothing.
    /// </summary>
    private void _internalDeleteServices(ArrayList deadServiceIds, bool forceDelete) {
	foreach (int d in deadServiceIds)  {
	    IComponentContainer c = (IComponentContainer) virtualServices[d];
	    
	    if (!forceDelete) {
		try {
		    using (new PluginImpersonation()) {
			c.VerifyAccessible();
		    }
		} catch (Exception e) {
		    throw new ServiceDestroyErrorException(c.Name, e);
		}
	    }
	    RemoveService(c);
	}
    }


    /// <summary>
    /// Before anything is removed, every ID is checked to exist, so an unknown ID throws with no
    /// side effects. The remaining services must still satisfy their dependencies, and the dead IDs
    /// are saved before any plugin is destroyed. Destruction then runs in reverse dependency order
    /// in a new transaction.
    /// </summary>
    public void UpdateDeleteServices(ArrayList deadServiceIds, bool forceDelete) {
	// Do queries to see if it's ok to destroy all the services
	if (!CanAddServices)
	    throw new DeletingServiceNotPermittedException();

	foreach(int d in deadServiceIds)
	    if (virtualServiceInfos[d] == null)
		throw new ServiceDoesNotExistException(d.ToString());

	_internalDeleteServices(deadServiceIds, forceDelete);

        // Remove the destroyed services
	CheckServiceDependencies(deadServiceIds, null);

	SyncServices();
	Save(deadServiceIds, null);

	RestartTxn();

	// Destroy all services in reverse order
	
	SDPMultipleException m = new SDPMultipleException();
	IComponentContainer[] containers = ServiceList(false);
	foreach (IComponentContainer c in containers) {
	    // Containers are assumed to also implement IPlugin, which supplies the PKID and display
	    // name.
	    int i = ((IPlugin)c).Data.PKID;
	    ArrayList deadComponents = new ArrayList();
	    if (deadServiceIds.Contains(i)) {
		try {
		    try {
			ActionLog.BeginAction(LogLevel.INFO, _("MSGID_BEA8C0E"), 
					      new string[] { ((IPlugin)c).Name });
			try {
			    using (new PluginImpersonation()) {
				c.DestroyService();
			    }
			    ((IPlugin)c).Data.config.MarkClean();
			    foreach (IComponent comp in c.ComponentList(false)) {
				((IPlugin)comp).Data.config.MarkClean();
			    }
			} finally {
			    ActionLog.EndAction();
			}
		    } catch (Exception e) {
			// A service that fails to destroy has its key passed to DetachServices and is recorded
			// as a warning in m rather than thrown.
			deadComponents.Add(((IPlugin)c).Data.PK);
			m.AddWarning(new ServiceDestroyErrorException(((IPlugin)c).Name, e));
		    }
		    DetachServices(deadComponents);
		} catch (Exception e) {
		    m.AddWarning(e);
		}
	    }
	}
	    
	Save(null, null);
    }

    /// <summary>
    /// For each changed service, builds two UpdateInfos. The one in updates holds existing and
    /// newly provisioned components; the one in edits holds the components to destroy. The method
    /// then runs four passes: an Update with OMIT_DELETE, an Update with rollback, a deleting
    /// Update, and reverse-order post-updates. Each pass is saved and followed by a new
    /// transaction.
    /// </summary>
    public void UpdateEditServices(ComponentBundle[] changedServiceInfos, bool updateRM) {

	OuterRollbackList rollbackList;
	object backup;
	Hashtable updates = new Hashtable();
	Hashtable edits = new Hashtable();
	ArrayList addedServices = new ArrayList();
	bool saved = false;
	bool inited = false;
	bool successful = false;
	
	rollbackList = new OuterRollbackList("update");
	// The backup is taken before any change. It is restored only when a failure occurs after the
	// first Save.
	backup = BackupConfig();
	
	// First, take a snapshot of the previous state of the service lists
	try {
	    {

		// Compile the list of containers to provision, destroy, and notify
		foreach (ComponentBundle u in changedServiceInfos) {
		    try {
			Key serviceKey = u.Data.PK;
			ComponentBundle origServiceInfo
			    = (ComponentBundle)virtualServiceInfos[serviceKey.ID];
			
			UpdateInfo info = new UpdateInfo();
			UpdateInfo info2 = new UpdateInfo();
			updates[serviceKey.ID] = info;
			edits[serviceKey.ID] = info2;
			info.data = u.Data;
			info2.data = u.Data;
			
			ArrayList addedComponents = new ArrayList();
			
			IComponentContainer c = (IComponentContainer)virtualServices[serviceKey.ID];
			if (u.ComponentList != null) {
			    
			    // Stick all components that will be deleted into info2.destroying
			    // Stick all components that will be added into an array
			    
			    Hashtable currentKeys = new Hashtable();
			    
			    // Every current component starts out marked for destroying, and any that reappear
			    // by key in the new list are taken off. Example: current {1,2,3}; new list has
			    // keys 1 and 3 plus one keyless entry. Then destroying is {2}, existing is {1,3},
			    // one component is added, and 3+1-1=3 passes the check below.
			    foreach (ComponentData currentComponentInfo in origServiceInfo.ComponentList) {
				int currComponentId = currentComponentInfo.PKID;
				currentKeys[currComponentId] = currentComponentInfo;
				info2.destroying.Add(currComponentId);
			    }
			    foreach (ComponentData newComponentInfo in u.ComponentList) {
				Key newKey = newComponentInfo.PK;
				
				if (newKey == null || !currentKeys.ContainsKey(newKey.ID)) {
				// (above check for not real existing component, i.e DELETE flag is set and newKey is null))
				    
				    // If key is null, this is a new component, so check if @add works
				    ServiceComponentKey ckey = newComponentInfo.ComponentID;
				    foreach (ComponentData data in currentKeys.Values) {
					// The comparison runs against every current component, including ones about to
					// be destroyed. So swapping a component for another with the same ComponentID
					// in one edit is rejected.
					if (data.ComponentID.ID == ckey.ID) // DIALUP_SERVER, etc. is same
					    throw new ServiceAlreadyExistsException(data.ComponentName);
				    }
				    if (!CanAddServices)
					throw new AddingServiceNotPermittedException();
				    addedComponents.Add(newComponentInfo);
				} else {
				    info2.destroying.Remove(newKey.ID);
				    info.existing[newKey.ID] = newComponentInfo;
				}
			    }
			    // This runs only when a component list was supplied. A null list leaves the
			    // service's components untouched.
			    if (currentKeys.Count + addedComponents.Count - info2.destroying.Count <= 0)
				throw new MustHaveComponentsException();
			}
			if (addedComponents.Count > 0) {
			    // The backend sees the proposed additions before AddComponent runs, so it can
			    // reject them before anything is stored.
			    UpdateServiceResources(c, addedComponents, null);
			    foreach (ComponentData j in addedComponents) {
				ComponentData j2 = AddComponent(j, u);
				info.provisioning[j2.PKID] = j2;
				// IDs of the added components are kept so that a failed edit can pass them to Save
				// as dead components.
				addedServices.Add(j2.PKID);
			    }
			}
			c.Update(info, mode | UpdateMode.OMIT_DELETE, null); // Don't actually delete
			if (updateRM) {
			    UpdateServiceResources(c, null, null);
			}
		    } catch (Exception e) {
			throw new ServiceUpdateErrorException(u.Name, e);
		    }
		}
		Save(null, null);
		saved = true;
		RestartTxn();			// Service creation follows one of these new txns
		inited = true;
		
		foreach (int i in virtualServices.Keys) {
		    IComponentContainer c = (IComponentContainer)virtualServices[i];
		    try {
			// Only services named in changedServiceInfos are updated. The other containers are
			// skipped.
			if (updates.Contains(i)) {
			    ActionLog.BeginAction(LogLevel.INFO, _("MSGID_BC72826"),
						  new string[] { c.Name });
			    try {
				using (new PluginImpersonation()) 
				{
				    c.Update((UpdateInfo)updates[i], mode, rollbackList);
				}
			    } finally {
				ActionLog.EndAction();
			    }
			}
		    } catch (Exception e) {
			throw new ServiceUpdateErrorException(c.Name, e);
		    }
		}
		
		// Save after creation of resources in the service,
		// but before deleting resources from the service
		Save(null, null);
		RestartTxn();   // Destroy in a different txn from the creation
		
		foreach (int i in virtualServices.Keys) {
		    if (edits.Contains(i)) {
			IComponentContainer c = (IComponentContainer)virtualServices[i];
			UpdateInfo info = (UpdateInfo)edits[i];
			using (new PluginImpersonation()) 
			{
			    // The edits info carrying the destroying set is applied with the full mode and no
			    // rollback list. Errors here go straight to the outer handler.
			    c.Update(info, mode, null);
			}
			if (updateRM) {
			    UpdateServiceResources(c, null, info.destroying);
			}
		    }
		}
		
		// Save after deleting resources from the service
		Save(null, null);
		// Set after the deletions are saved. From here on, a failure is rethrown without restoring
		// the backup.
		successful = true;
		RestartTxn();
		
		// do the post-updates last in case anyone is dependent
		
		SDPMultipleException m = new SDPMultipleException();
		ArrayList destroyDeps = new ArrayList();
		// Post-updates run in reverse dependency order, only for edited services. Errors are
		// collected in m rather than thrown.
		foreach (IComponentContainer c in ServiceList(false)) {
		    int i = ((IPlugin)c).Data.PKID;
		    try {
			if (edits.Contains(i)) {
			    UpdateInfo info = (UpdateInfo)edits[i];
			    try {
				ActionLog.BeginAction(LogLevel.INFO, 
						      _("MSGID_BC72826"), 
						      new string[] { ((IPlugin)c).Name });
				try {
				    using (new PluginImpersonation())
				    {
					c.Update(info, UpdateMode.PROCESS_DIAL_CHANGES
					    |UpdateMode.PROCESS_UPDOWN_CHANGES
					    |UpdateMode.PROCESS_LOGIN_LOGOUT_CHANGES, null);
				    }
				} finally {
				    ActionLog.EndAction();
				}
				
			    } catch (MissingDependencyException e) {  
				// a missing dependency keeps this service's components from being deleted
				destroyDeps.Add(info.data.PKID);
				m.AddWarning(new ServiceUpdateErrorException(((IPlugin)c).Name, e));
			    } catch (Exception e) {
				m.AddWarning(new ServiceUpdateErrorException(((IPlugin)c).Name, e));
			    }
			}
		    } catch (Exception e) {
			m.AddWarning(e);
		    }
		}
		
		ArrayList newDeadServices = new ArrayList();
		// Components marked for destroying become dead components in the final Save. Services
		// whose post-update raised MissingDependencyException are excluded.
		foreach (UpdateInfo updInfo in edits.Values) {
		    if (!destroyDeps.Contains(updInfo.data.PKID))
			newDeadServices.AddRange(updInfo.destroying);
		}
		
		Save(null, newDeadServices);
	    }
	} catch (Exception t) {
	    SDPException ex = SDPException.Wrap(t);
	    if (successful)    // Do nothing if things have been saved (but something was wrong with post-update()s)
		throw ex;
	    try {
		// Before the first Save nothing was persisted, so no restore is needed. Otherwise the
		// backup is restored and saved with the added component IDs as dead. With updateRM set,
		// the backend is also told the provisioned components were removed.
		if (saved) {
		    if (!IsInTxn())
			RestartTxn();
		    RestoreConfig(backup);
		    Save(null, addedServices);
		    if (updateRM) {
			foreach(int i in virtualServices.Keys) {
			    if (updates.Contains(i)) {
				UpdateInfo info = (UpdateInfo)updates[i];
				IComponentContainer c = (IComponentContainer)virtualServices[i];
				UpdateServiceResources(c, null, new ArrayList(info.provisioning.Keys));
			    }
			}
		    }
		    // The plugin rollback list only holds steps once the provisioning pass has begun, so it
		    // is replayed only from then on, also when a container of that pass fails.
		    if (inited) {
			using (new PluginImpersonation()) 
			{
			    rollbackList.Rollback(ex);
			}
		    }
		}
	    } catch (Exception e2) {
		LocalLog.Error("Failed rolling back on edit site / user", e2);
	    }
	    // When Wrap returned t itself, the bare throw rethrows it with its original stack trace.
	    if (t == ex)
		throw;
	    throw ex;
	}
    }
    
    /// <summary>
    /// Stops containers in reverse order inside one impersonation scope. The first Stop that throws
    /// ends the loop, but the log actions are still closed by the finally blocks.
    /// </summary>
    public virtual void Suspend() {
	ActionLog.BeginAction(LogLevel.INFO, _("MSGID_3A0EFA1A"));
	try {
	    using (new PluginImpersonation()) {
		foreach (IComponentContainer c in ServiceList(false)) {
		    ActionLog.BeginAction(LogLevel.INFO, _("MSGID_1A7E5B4D"),
					  new string[] { c.Name });
		    try {
			c.Stop();
		    } finally {
			ActionLog.EndAction();
		    }
		}
	    }
	} finally {
	    ActionLog.EndAction();
	}
    }

    /// <summary>
    /// Starts containers in ascending order, the reverse of Suspend.
    /// </summary>
    public virtual void Resume() {
	ActionLog.BeginAction(LogLevel.INFO, _("MSGID_60B6478"));
	try {
	    using (new PluginImpersonation()) {
		foreach (IComponentContainer c in ServiceList(true)) {
		    ActionLog.BeginAction(LogLevel.INFO, _("MSGID_51C821A"),
					  new string[] { c.Name });
		    try {
			c.Start();
		    } finally {
			ActionLog.EndAction();
		    }
		}
	    }
	} finally {
	    ActionLog.EndAction();
	}
    }

    public bool VerifyServicesAccessible() {
	// Return true if all are accessible, false if some aren't	
	bool result = true;

	// Stops at the first inaccessible container and returns false. With no services it returns
	// true.
	foreach (IComponentContainer c in ServiceList(true)) {
	    
	    try {
		using (new PluginImpersonation()) {
		    c.VerifyAccessible();
		}
	    } catch {
		result = false;
		break;
	    }
	}
	return result;
    }

    /// <summary>
    /// When some services could not be destroyed and forced is false, throws with their count and
    /// keys. When forced is true, those services are detached instead.
    /// </summary>
    public void Destroy(bool forced) {
	// Destroy all the services in reverse order, ignoring exceptions
	ActionLog.BeginAction(LogLevel.INFO, _("MSGID_11307FC9"));
	try {
	    ICollection failures = DestroyAccessibleServices();
	    if (failures.Count > 0) {
		if (!forced) {
		    string failureList = "Unreachable services: " + failures.Count;
		    foreach (Key k in failures)
			failureList += ", " + k.ToString();
		    throw new CannotAccessServicesException(new System.Exception(failureList));
		} else {
		    DetachServices(failures);
		}
	    }
	} finally {
	    ActionLog.EndAction();
	}
    }

    public ICollection DestroyAccessibleServices() {
	// Destroy remaining services that are still accessible in reverse order, returning keys for the inaccessible ones(ignoring exceps)
	ArrayList failures = new ArrayList();
	// VerifyAccessible runs before DestroyService, so an unreachable service is not destroyed. A
	// failure in either call records the service's key, and the loop moves on to the remaining
	// services.
	foreach (IComponentContainer c in ServiceList(false)) {
	    try {
		ActionLog.BeginAction(LogLevel.INFO, _("MSGID_26C59201"), 
				      new string[] { ((IPlugin)c).Name });
		try {
		    using (new PluginImpersonation()) {
			c.VerifyAccessible();
			c.DestroyService();
		    }
		} finally {
		    ActionLog.EndAction();
		}
	    } catch (Exception) {
		failures.Add(((IPlugin)c).Data.PK);
	    }
	}
	return failures;  
    }

    public void Refresh() {
	foreach (IComponentContainer c in ServiceList(true)) {
	    using (new PluginImpersonation()) 
	    {
		((IPlugin)c).Refresh();
	    }
	}
    }
    
    protected IComponent FindComponent(Key key) {
	// Searches containers in ascending dependency order and returns the first match. Throws
	// InternalErrorException when no container holds the key.
	foreach (IComponentContainer c in ServiceList(true)) {
	    IComponent i = c.GetComponent(key);
	    if (i != null) {
		return i;
	    }
	}
	throw new InternalErrorException("Component " + key + " does not exist in site");
    }

    /// <summary>
    /// Caches the built container so later calls with the same ID reuse it.
    /// </summary>
    protected IComponentContainer GetContainer(int id) {
	if (virtualServices[id] != null) {
	    return (IComponentContainer)virtualServices[id];
	}
	ComponentBundle bundle = (ComponentBundle)virtualServiceInfos[id];
	IComponentContainer result = GetContainer(bundle);
	virtualServices[id] = result;
	return result;
    }

    protected IComponentContainer GetContainer(string name) {
	// Returns the container of the first bundle with a matching Name, or null when no bundle
	// matches.
	foreach (ComponentBundle bundle in virtualServiceInfos.Values) {
	    if (bundle.Name == name)
		return GetContainer(bundle.Data.PKID);
	}
	return null;
    }
}
}
