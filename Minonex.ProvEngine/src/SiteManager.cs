/*
 * Manages one site's virtual services on top of a plugin bundle base class. It creates services
 * and components through the reseller config manager and allocates their resources through the
 * engine in pe, after locking the top role. It suspends and resumes whole services or single
 * components together with the matching per-user records, moves a service to new info, and changes
 * the main admin password across services. siteinfo, the lazily built users cache and the inTxn
 * flag are shared by these paths. Save writes the site and any cached users and then commits,
 * while Dispose rolls back anything still open in a transaction.
 */
using System ;
using System.Collections ;
using Minonex.Lib.DataBase ;
using Minonex.Lib.Backend ;
using Minonex.ResourceManager ;
using Minonex.WVH ;
using Minonex.WVH.ServiceBackendPlugin ;

namespace Minonex.ProvEngine
{
	/// <summary>
	/// Serves as the bundle manager for a site and as the VSCInstantiator that services call back
	/// into for components, sibling services and user lists.
	/// </summary>
	internal class SiteManager : PluginBundleManager, IDisposable,
		VSCInstantiator
	{
		/// <summary>
		/// The site being edited. RestoreConfig replaces it, and SyncServices rewrites its Services
		/// array from virtualServiceInfos.
		/// </summary>
		public SiteInfo siteinfo;
		private ConfigManager cm;
		/// <summary>
		/// Is null when cm is not a ResellerConfigManager, so AddService, AddComponent,
		/// DetachServices, Suspend() and Resume() need a reseller-capable cm.
		/// </summary>
		private ResellerConfigManager rcm;
		private ResourceManager.ResourceManager rm;
		private OUKey oukey;
		/// <summary>
		/// Starts null and must be assigned before AddService, RemoveService or
		/// UpdateServiceResources run, because all three call it.
		/// </summary>
		public MinonexProvengine pe = null;
		/// <summary>
		/// Cache of UserManager objects keyed by user name. GetUsers fills it on first use and
		/// never refreshes it, and Save writes it back only when it has been built.
		/// </summary>
		private Hashtable users = null;
		/// <summary>
		/// True while cm, and rm if present, hold an open transaction. Commit and Dispose clear it,
		/// and RestartTxn sets it.
		/// </summary>
		private bool inTxn;

		/// <summary>
		/// Passes inTxn as true, so Commit commits and Dispose rolls back instead of only flushing
		/// the queue.
		/// </summary>
		public SiteManager(SiteInfo info, UpdateMode mode, ConfigManager cm,
				   ResourceManager.ResourceManager rm)
			: this(info, mode, cm, rm, true)
		{
		}

		public SiteManager(SiteInfo info, UpdateMode mode, ConfigManager cm,
				   ResourceManager.ResourceManager rm, bool inTxn)
			: base(mode)
		{
			siteinfo = info;
			this.cm = cm;
			this.rcm = cm as ResellerConfigManager;
			this.rm = rm;
			this.inTxn = inTxn;

			oukey = siteinfo.Site.OUID;
			Initialise(info);
		}

		//interface functions
		IVirtualServiceComponent VSCInstantiator.GetComponent(VirtualServiceComponentData
							     data,
							     IVirtualService service)
		{
			return SvcManager.GetVirtualServiceComponent(data, service,
								     siteinfo.Site);
		}
					    
		IVirtualService VSCInstantiator.GetService(string name)
		{
			return (IVirtualService)GetContainer(name);
		}

		IDictionary VSCInstantiator.GetUsers(IVirtualService vs)
		{
			// The users are filtered by this numeric ID and not by key identity.
			int vsid = vs.Info.VirtualService.VirtualServiceID.ID;
					
			// The local table shadows the field and is only published after every user is loaded,
			// so an exception while loading leaves the cache null and the next call retries.
			if (users == null) {
				Hashtable users = new Hashtable();	
				UserInfo[] uinfos = cm.ListUsers(null, false,
								 siteinfo.Site.OUID, true).users;
				UserManager um;
				foreach (UserInfo uinfo in uinfos) {
					um = new UserManager(uinfo, this, mode, cm);
					// If two users share a name, the later one replaces the earlier.
					users[uinfo.User.UserName] = um;
				}
				
				this.users = users;
			}

			// Maps user name to that user's IVirtualServiceUser for vs only. For example, a user
			// with records for services 5 and 7 appears once when vsid is 7, with the record for
			// 7.
			Hashtable hash = new Hashtable();
			foreach (UserManager um in users.Values) {
				foreach (IVirtualServiceUser vsu
					 in um.virtualServices.Values) {
					if (vsu.Data.VirtualServiceID.ID == vsid) {
						hash[um.userInfo.User.UserName] = vsu;
					}
				}
			}
			return hash;
		}


		// pb functions

		//get VS from info
		protected override IComponentContainer
			GetContainer(ComponentBundle bundle)
		{
			VirtualServiceInfo vsinfo = (VirtualServiceInfo) bundle;
			return SvcManager.GetVirtualService(vsinfo,
							    siteinfo.Site,
							    this);
		}

		//add a service
		protected override ComponentBundle
			AddService(ComponentBundle bundle)
		{
			VirtualServiceInfo vsinfo = (VirtualServiceInfo) bundle;
			// The new service is stamped with this site's OU before its resources are allocated.
			vsinfo.VirtualService.OUID = oukey;
			RoleData roleData = new RoleData();
			roleData.name = siteinfo.Site.ShortName;
			// The top role is locked before each resource allocation in this class.
			rm.LockTopRole();
			pe.AllocateServiceResources(vsinfo, roleData, true,
						    0, null);

			rcm.AddVirtualService(vsinfo);
			// Returns the service as re-read from the store by OU and ServiceID, not the object
			// that was passed in.
			return rcm.GetVirtualServiceInfo(oukey,
							 vsinfo.VirtualService.ServiceID);
		}

		//add a component
		protected override ComponentData
			AddComponent(ComponentData component,
				     ComponentBundle service)
		{
			VirtualServiceComponentData vscinfo =
				(VirtualServiceComponentData) component;
			VirtualServiceInfo vsinfo = (VirtualServiceInfo) service;
			// The component inherits both IDs from its owning service before it is stored. The
			// stored copy is then reloaded by the returned numeric key.
			vscinfo.VirtualServiceID = vsinfo.VirtualService.VirtualServiceID;
			vscinfo.ServiceID = vsinfo.VirtualService.ServiceID;
			int csid = rcm.AddVirtualServiceComponent(vscinfo);
			return rcm.GetVirtualServiceComponent(new VirtualServiceComponentKey(csid));
		}

		//remove a service
		protected override void RemoveService(IComponentContainer container)
		{
			IVirtualService vs = (IVirtualService) container;
			// Unlike AddService, the role here is identified by the site's RoleID instead of its
			// ShortName.
			RoleData roleData = new RoleData(siteinfo.Site.RoleID);
			rm.LockTopRole();
			pe.AllocateServiceResources(vs.Info, roleData, false, -1, null);
		}

		//update resources for some terminal svc components
		//called after list of some terminal comps's have had their state changed
		//note: container argument is reqd for ip resources (specify ou)
		// newComponents and deadComponents may be null
		protected override void UpdateServiceResources(IComponentContainer container,
					    ArrayList newComponents,
					    ArrayList deadComponents)
		{
			IVirtualService vs = (IVirtualService) container;
			RoleData roleData = new RoleData();
			roleData.name = siteinfo.Site.ShortName;

			// The original array is kept so the finally block can restore it whether allocation
			// succeeds or throws.
			VirtualServiceComponentData[] vscomps =
				vs.Info.VirtualServiceComponents;
			try {
				// For example, with 3 existing components and 2 new ones, allocation sees all 5,
				// and afterwards vs.Info lists the original 3 again.
				ArrayList comps = new ArrayList(vscomps);
				if (newComponents != null) {
					comps.AddRange(newComponents);
				}
				vs.Info.VirtualServiceComponents =
					(VirtualServiceComponentData[])
					comps.ToArray(typeof(VirtualServiceComponentData));
				
				rm.LockTopRole();
				pe.AllocateServiceResources(vs.Info, roleData,
							    false, 0, deadComponents);
			} finally {
				vs.Info.VirtualServiceComponents = vscomps;
			}
		}

		//delete
		protected override void DetachServices(ICollection svc_keys)
		{
			foreach (VirtualServiceKey vskey in svc_keys) {
				// Only detaches each key. Nothing else changes here.
				rcm.DetachService(vskey);
			}
		}

		//config backup
		public override object BackupConfig()
		{
			// The clone is what RestoreConfig later takes back.
			return siteinfo.Clone();
		}

		//config restore
		public override void RestoreConfig(object backup)
		{
			siteinfo = (SiteInfo) backup;
			// Both maps are emptied before Initialise so that they are rebuilt only from the
			// restored info.
			virtualServices.Clear();
			virtualServiceInfos.Clear();
			Initialise(siteinfo);
			// The timestamp is cleared after restore, as it is after Save.
			siteinfo.Site.ObjectTimestamp = null;
		}

		//save
		//args may be null
		protected override void Save(ArrayList deadServices,
					     ArrayList deadComponents)
		{
			cm.SaveSite(siteinfo, deadServices, deadComponents);
			if (users != null) {
				foreach (UserManager um in users.Values) {
					foreach (VirtualServiceUserInfo vsinfo
						 in um.userInfo.Services) {
						// Each user's service record and then its components are saved through cm,
						// inside the same transaction as the site.
						cm.SaveConfig(new ConfigData[] {vsinfo.User});
						cm.SaveConfig(vsinfo.Components);
					}
				}
			}
			// Save always ends by committing or flushing, so a SiteManager is out of its
			// transaction after a save until RestartTxn.
			Commit();
			siteinfo.Site.ObjectTimestamp = null;
		}

		public override bool IsInTxn()
		{
			return inTxn;
		}

		public override void RestartTxn()
		{
			if (inTxn) {
				// Refuses to nest. A save or Commit must clear inTxn first.
				throw new InternalErrorException("Need to save / commit before RestartTxn()");
			}
			cm.BeginTransaction();
			if (rm != null) {
				rm.BeginTransaction();
			}
			inTxn = true;
		}

		public override void Suspend()
		{
			IVirtualService vs;
			foreach (IVirtualService vs2 in ServiceList(false))
			{
				vs = (IVirtualService)vs2;
				// Passes updateStatus false, so the per-service stop is not recorded. The
				// site-wide state is recorded once below through rcm.
				Suspend(vs.Data.VirtualServiceID, false);
			}
			rcm.SuspendResumeSite(oukey, true);
		}

		public override void Resume()
		{
			IVirtualService vs;
			foreach (IVirtualService vs2 in ServiceList(true))
			{
				vs = (IVirtualService)vs2;
				// Only services whose Status flag is set are resumed, so services that were off
				// before suspension stay off.
				if (vs.Data.Status) {
					Resume(vs.Data.VirtualServiceID, false); 
				}
			}
		
			rcm.SuspendResumeSite(oukey, false);
		}

		public void ChangeMainAdminPassword(string userName,
						    string newPassword)
		{
			IVirtualService vs;
			IComponent[] ivscs;
			IVirtualServiceComponent ivsc;

			PluginImpersonation imp;
			// Goes through services in key order. The first failure stops the loop, so earlier
			// services keep the new password and later ones keep the old one.
			foreach (int vskey in virtualServices.Keys) {
				vs = (IVirtualService)
					virtualServices[vskey];
				try {
					ActionLog.Log(LogLevel.Verbose,
						      "Updating main admin password for service {0}",
						      vs.Name);

					// The components are listed before the service's own password is changed.
					ivscs = ((IComponentContainer)vs).
						ComponentList(true);

					// Each plugin call runs under its own impersonation, which is disposed even if
					// the call throws.
					imp = new PluginImpersonation();
					try {
						vs.ChangeMainAdminPassword(
						                           userName, 
						                           newPassword
							                       );
					} finally {
						((IDisposable) imp) ?.Dispose ( );
					}

					foreach (IComponent ivsc2 in ivscs) {
						ivsc = (IVirtualServiceComponent)
						       ivsc2; 
						imp = new PluginImpersonation();
						try {
							ivsc.ChangeMainAdminPassword(
							                             userName,
							                             newPassword
								                         );
						} finally {
							((IDisposable) imp) ?.Dispose ( );
						}
					}
				}
				catch (Exception e) {
					// Any failure in the service or its components is wrapped with the service
					// name.
					throw new ServiceChangePasswordException
						(vs.Name, e);
				}
			}
		}

		//suspend all services
		//dont save in process
		//set enableservices to false
		public void SuspendServices()
		{
			IVirtualService vs;
			foreach (IVirtualService vs2 in ServiceList(false))
			{
				vs = (IVirtualService)vs2;
				Suspend(vs.Data.VirtualServiceID, true);
			}
			siteinfo.Site.EnableServices = false;
		}

		//resume all services
		//dont save in process
		//set enableservices to true
		public void ResumeServices()
		{
			IVirtualService vs;
			foreach (IVirtualService vs2 in ServiceList(true))
			{
				vs = (IVirtualService)vs2;
				Resume(vs.Data.VirtualServiceID, true);
			}
			siteinfo.Site.EnableServices = true;
		}

		//suspend individual service and all users and components
		//dont save in process
		public void Suspend(VirtualServiceKey vskey,
				    bool updateStatus)
		{
			PluginImpersonation imp = new PluginImpersonation();
			try {
				//see if this is last service to be suspended
				bool isLastSvc = true;
				// isLastSvc stays true unless another service with a different ID has Status set.
				// For example, with A active and B inactive, suspending A disables the site's
				// services.
				foreach (VirtualServiceInfo vi
					 in siteinfo.Services) {
					if (vskey.ID !=
					    vi.VirtualService.VirtualServiceID.ID
					    && vi.VirtualService.Status) {
						isLastSvc = false;
						break;
					}
				}
				
				IVirtualService vs = FindService(vskey);
				VirtualServiceInfo vinfo = vs.Info;
				UserInfoList uilist = cm.
					ListUsers(null, false,
						  siteinfo.Site.OUID, true);
				foreach (UserInfo uinfo in uilist.users) {
					if (uinfo.User.Enabled) {
						int uid =
							uinfo.User.UserID.ID;
						int vsid = vskey.ID;
						// Each enabled user is loaded, and only the records tying that user to
						// this service are suspended. Disabled users are skipped.
						UserManager um = cm.
							LoadUser(uinfo.User.UserID, this);
						VirtualServiceUserInfo[]
							vuinfos = uinfo.Services;
						
						foreach (VirtualServiceUserInfo
							 vuinfo in vuinfos) {
							if (vuinfo.User.UserID.ID
							    == uid
							    &&
							    vuinfo.User.VirtualServiceID.ID
							       == vsid) {
								ActionLog.Info(_("MSGID_3241C176"),
									       uinfo.User.UserName);
								um.Suspend(vuinfo.User.
									   VirtualServiceUserID);
							}
						}
					}
				}

				// The users are suspended before the service itself is stopped.
				vs.Stop();

				if (updateStatus) {
					// This cast needs cm to be a SiteConfigManager when updateStatus is true.
					SiteConfigManager sm =
						cm as SiteConfigManager;
					sm.StopVirtualService(oukey,
							      vinfo.ServiceID);
				}

				if (isLastSvc) {
					siteinfo.Site.EnableServices = false;
				}
			} finally {
				((IDisposable) imp) ?.Dispose ( );
			}
		}
		
		//resume individual service and all users and components
		//dont save in process
		public void Resume(VirtualServiceKey vskey, bool updateStatus)
		{

			PluginImpersonation imp = new PluginImpersonation();
			try {
				IVirtualService vs = FindService(vskey);
				VirtualServiceInfo vinfo = vs.Info;
				// Resuming reverses the order of Suspend: the service starts first and then its
				// users are resumed.
				vs.Start();
				UserInfoList uilist = cm.
					ListUsers(null, false,siteinfo.Site.OUID, true);
				foreach (UserInfo uinfo in uilist.users) {
					if (uinfo.User.Enabled) {
						int uid = uinfo.User.UserID.ID;
						int vsid = vskey.ID;
						UserManager um = cm.LoadUser(uinfo.User.UserID, this);
						VirtualServiceUserInfo[] vuinfos = uinfo.Services;
						foreach (VirtualServiceUserInfo vuinfo in vuinfos) {
							if (vuinfo.User.UserID.ID == uid && vuinfo.User.VirtualServiceID.ID == vsid) {
								ActionLog.Info(_("MSGID_158719F1"),
									       uinfo.User.UserName);
								um.Resume(vuinfo.User.
									  VirtualServiceUserID);
							}
						}
					}
				}

				if (updateStatus) {
					SiteConfigManager sm =
						cm as SiteConfigManager;
					sm.StartVirtualService(oukey,
							       vinfo.ServiceID);

					// EnableServices is only switched back on when the status is being recorded.
					if (!siteinfo.Site.EnableServices) {
						siteinfo.Site.EnableServices
							= true;
					}
				}
			} finally {
				((IDisposable) imp) ?.Dispose ( );
			}
		}
		
		//suspend component, users and stop component
		//dont save in process
		public void Suspend(VirtualServiceComponentKey vscompkey)
		{
			
			PluginImpersonation imp = new PluginImpersonation();
			try {
				UserInfoList uilist = cm.ListUsers(null,
								   false,
								   siteinfo.Site.OUID,
								   true);
				// Matches the component-user records whose component ID is vscompkey for each
				// enabled user, and suspends them before the component is stopped below.
				foreach (UserInfo uinfo in uilist.users)
				{
					if (uinfo.User.Enabled) {
						int uid = uinfo.User.UserID.ID;
						int vscid = vscompkey.ID;
						UserManager um = cm.LoadUser(uinfo.User.UserID, this);
						VirtualServiceUserInfo[] vuinfos = uinfo.Services;
						foreach (VirtualServiceUserInfo vuinfo
							 in vuinfos)
						{
							VirtualServiceComponentUserData[] vcuinfos = vuinfo.Components;
							foreach (VirtualServiceComponentUserData vcuinfo in vcuinfos) {
								if (vcuinfo.UserID.ID == uid && vcuinfo.VirtualServiceComponentID.ID == vscid) {
									ActionLog.Info(_("MSGID_D18C2E2"),
										       uinfo.User.UserName);
									um.Suspend(vcuinfo.VirtualServiceComponentUserID);
								}
							}
						}
					}
				}

				IVirtualServiceComponent vsc =
					FindComponent(vscompkey);
				vsc.Stop();
				SiteConfigManager sm =
					cm as SiteConfigManager;
				// Unlike Suspend(VirtualServiceKey, bool), the stop is always recorded here, and
				// it needs cm to be a SiteConfigManager.
				sm.StopVirtualServiceComponent(oukey,
							       vsc.Data.
							       ComponentID);
			} finally {
				((IDisposable) imp) ?.Dispose ( );
			}
		}

		//resume component, users and start component
		//dont save in process
		public void Resume(VirtualServiceComponentKey vscompkey)
		{
			PluginImpersonation imp = new PluginImpersonation();
			try {
				IVirtualServiceComponent vsc =
					FindComponent(vscompkey);
				// The component starts before its users are resumed. Each user is logged after
				// resuming, whereas Suspend logs before.
				vsc.Start();
				UserInfoList uilist = cm.ListUsers(null,
								   false,
								   siteinfo.Site.OUID,
								   true);
				foreach (UserInfo uinfo in uilist.users) {
					if (uinfo.User.Enabled) {
						int uid = uinfo.User.UserID.ID;
						int vscid = vscompkey.ID;
						UserManager um = cm.LoadUser(uinfo.User.UserID, this);
						VirtualServiceUserInfo[] vuinfos = uinfo.Services;
						foreach (VirtualServiceUserInfo vuinfo in vuinfos) {
							VirtualServiceComponentUserData[] vcuinfos = vuinfo.Components;
							foreach (VirtualServiceComponentUserData vcuinfo in vcuinfos) {
								if (vcuinfo.UserID.ID == uid && vcuinfo.VirtualServiceComponentID.ID == vscid) {
									um.Resume(vcuinfo.VirtualServiceComponentUserID);
									ActionLog.Info(_("MSGID_2FF080D3"),
										       uinfo.User.UserName);
								}
							}
						}
					}
				}
				SiteConfigManager sm =
					cm as SiteConfigManager;
				sm.StartVirtualServiceComponent(oukey,
								vsc.Data.
								ComponentID);
			} finally {
				((IDisposable) imp) ?.Dispose ( );
			}
		}

		public void Move(VirtualServiceInfo newVSI)
		{
			int vsID = newVSI.VirtualService.VirtualServiceID.ID;
			// Both maps are repointed at the new service before any move steps run.
			IVirtualService oldVS =
				(IVirtualService) virtualServices[vsID];
			IVirtualService newVS =
				SvcManager.GetVirtualService(newVSI,
							     siteinfo.Site,
							     this);

			virtualServices[vsID] = newVS;
			virtualServiceInfos[vsID] = newVSI;

			PluginImpersonation imp = new PluginImpersonation();
			try {
				// The prepare steps and the data copy share one impersonation.
				newVS.PrepareMoveIn(null);
				oldVS.PrepareMoveOut(null);
				newVS.MoveDataFrom(oldVS);
			} finally {
				((IDisposable) imp) ?.Dispose ( );
			}
			
			// The new info is written into siteinfo and saved (which commits) before the old
			// service finishes moving out.
			SyncServices();
			Save();

			imp = new PluginImpersonation();
			try {
				oldVS.FinishMoveOut();
			} finally {
				((IDisposable) imp) ?.Dispose ( );
			}
		}

		internal void Save()
		{
			Save(null, null);
		}

		/// <summary>
		///  Commits the current transaction.
		/// </summary>
		public void Commit()
		{
			// Outside a transaction only the queue is flushed. In either case inTxn ends up false.
			if (inTxn) {
				cm.CommitTransaction();
				if (rm != null) {
					rm.CommitTransaction(true);
				}
			} else {
				cm.FlushQueue();
			}
			inTxn = false;
		}

		// Internals

		protected override bool CanAddServices
		{
			get
			{
				// Services can only be added in Create or Edit mode.
				return mode == UpdateMode.Create ||
					mode == UpdateMode.Edit;
			}
		}

		protected override void SyncServices()
		{
			ArrayList vsinfos = new ArrayList(virtualServiceInfos.Values);
			// The order follows the values of virtualServiceInfos, not the original Services
			// array.
			siteinfo.Services = (VirtualServiceInfo[])
				vsinfos.ToArray(typeof (VirtualServiceInfo));
		}

		/// <summary>
		///  Find the VS which owns a service component with the
		///  specified key.
		/// </summary>
		/// <param name="key"> The key of the service component. </param>
		/// <returns>
		///  The virtual service component manager for the service
		///  component with the given key or <code>null</code> if no
		///  such service component exists in the site.
		/// </returns>
		public IVirtualServiceComponent FindComponent(VirtualServiceComponentKey key)
		{
			return (IVirtualServiceComponent) base.FindComponent(key);
		}
		
		public IVirtualService FindService(VirtualServiceKey key)
		{
			// Linear search by numeric ID. It throws instead of returning null when nothing
			// matches.
			foreach (IVirtualService vs2 in virtualServices.Values)
			{
				if (vs2.Data.VirtualServiceID.ID == key.ID) {
					return vs2;
				}
			}

			throw new InternalErrorException("Service " + key +
							 " does not exist in site");
		}
	
		public void Dispose()
		{
			// Rolls back cm and then rm if Commit or Save did not run.
			if (inTxn) {
				cm.RollbackTransaction();
				if (rm != null) {
					rm.RollbackTransaction(true);
				}
				inTxn = false;
			}
		}

	}
}
