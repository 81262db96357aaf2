/*
 * Manages one user's virtual services and their components on top of the generic bundle manager.
 * Overrides turn bundle operations into ConfigManager calls: they add and re-read services and
 * components, clear keys to detach services, and save the user. Transactions, backup and saving
 * are also delegated to the SiteManager. Start, stop and password calls on plugins each run inside
 * their own PluginImpersonation scope.
 */
using System;
using System.Collections;

using Minonex.ProvEngine;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib;
using Minonex.Lib.Backend;



	
namespace Minonex.ProvEngine 
{	
	internal class UserManager : PluginBundleManager, VSCUInstantiator 
	{	
		private SiteManager siteMgr; 
		public  UserInfo userInfo;
		/// <summary>
		/// Captured once at construction; AddService stamps it onto every new service, so later
		/// changes to userInfo do not affect it.
		/// </summary>
		private UserKey  userId;
		private ConfigManager cm;

		public UserManager(UserInfo userInfo, SiteManager siteMgr, 
			UpdateMode mode, ConfigManager cm) : base(mode)
			{
				this.siteMgr = siteMgr;
				this.userInfo = userInfo;
				userId = userInfo.User.UserID;
				this.cm= cm;
				// Fields are assigned before Initialise so that any override it reaches already
				// has siteMgr and cm.
				Initialise(userInfo);
			}

		IVirtualServiceComponentUser VSCUInstantiator.GetComponent(VirtualServiceComponentUserData data,
			IVirtualServiceComponent comp, IVirtualService service, IVirtualServiceUser vsu)
		{
			return SvcManager.GetVirtualServiceComponentUser(data, comp, service, vsu, userInfo.User);
		}

		IVirtualServiceUser VSCUInstantiator.GetService(string name)
		{
			// The cast throws if the container found for this name is not an IVirtualServiceUser.
			return (IVirtualServiceUser) GetContainer(name);
		}

		protected override IComponentContainer GetContainer(ComponentBundle cb)
		{
			VirtualServiceUserInfo bundle = (VirtualServiceUserInfo) cb;
			IVirtualService service = siteMgr.FindService(bundle.User.VirtualServiceID);
			return SvcManager.GetVirtualServiceUser(bundle,service,userInfo.User,this);
		}

		protected override ComponentBundle AddService(ComponentBundle bundle)
		{
			VirtualServiceUserInfo info =  (VirtualServiceUserInfo) bundle;
			// Overwrites any user ID the bundle carried, then re-reads the stored record by its
			// new key, so the caller gets the persisted form rather than the input object.
			info.User.UserID = userId;
			VirtualServiceUserKey k = cm.AddVirtualServiceUser(info);
			ComponentBundle cbundle = cm.GetVirtualServiceUserInfo(k);
			return cbundle;
		}

		protected override ComponentData AddComponent(ComponentData component, ComponentBundle service)
		{
			VirtualServiceComponentUserData data = (VirtualServiceComponentUserData) component;
			VirtualServiceUserInfo bundle = (VirtualServiceUserInfo) service;
			// Links the component to its parent service's IDs before storing it, then returns the
			// stored copy read back by key.
			data.VirtualServiceUserID = bundle.User.VirtualServiceUserID;
			data.VirtualServiceID = bundle.User.VirtualServiceID;
			VirtualServiceComponentUserKey k = cm.AddVirtualServiceComponentUser(data);
			return cm.GetVirtualServiceComponentUser(k);
		}

		protected override bool CanAddServices
		{
			get
			{
				// Services cannot be added while restoring.
				return mode != UpdateMode.RESTORE;
			}
		}


		protected override void Save(ArrayList deadServices, ArrayList deadComponents)
		{
			// The user's configuration is saved before the site's.
			cm.SaveUser(userInfo, deadServices, deadComponents);
			siteMgr.Save();
		}

		public override bool IsInTxn()
		{
			return siteMgr.IsInTxn();
		}

		public override void RestartTxn()
		{
			siteMgr.RestartTxn();
		}	

		protected override void DetachServices(ICollection svc_keys)
		{
			foreach(Key svc_key in svc_keys)
			{
				LocalLog.Info("Detaching service: " + svc_key);
				// Other key types are logged but left attached.
				if(svc_key is VirtualServiceUserKey)
				{
					VirtualServiceUserKey vsuk = svc_key as VirtualServiceUserKey;
					// Detaching sets the stored primary key field to null; the service is not
					// stopped here.
					cm.setSingleField(vsuk,UserData.PRIMARY_KEY,null);
				}
			}
		}

		public override void Suspend()
		{
			foreach(IVirtualServiceUser service in ServiceList(false))
			{
                Suspend(service.Data.VirtualServiceUserID);
			}
		}

		public override void Resume()
		{
			// Passing true makes the private Resume start only services whose Data.Status is true.
			foreach(IVirtualServiceUser service in ServiceList(true))
			{
                Resume(service.Data.VirtualServiceUserID, true);
			}
		}

		public void ChangePassword(string newPassword)
		{
			// The first failing service aborts the loop, and services already updated keep the new
			// password.
			foreach(int sk in virtualServices.Keys)
			{
				IVirtualServiceUser serv = (IVirtualServiceUser)	virtualServices[sk];
				try
				{
					ActionLog.Log(LogLevel.INFO, "Updating password for service {0}", serv.Name);
					// The component list is taken before the service password changes, and each
					// component is then updated in its own impersonation scope.
					IComponent[] comps = serv.ComponentList(true);
				
					using(PluginImpersonation impersonation = new PluginImpersonation()) 
						serv.ChangePassword(newPassword);

					
					foreach(IVirtualServiceComponentUser comp in comps)
					{
						using(PluginImpersonation impersonation = new PluginImpersonation()) 
							comp.ChangePassword(newPassword);
					}
				}
				catch(Exception ex)
				{
					// Wraps any failure with the service name so the caller knows which service
					// failed.
					throw new ServiceChangePasswordException(serv.Name, ex);
				}
			}
		}

		public void Suspend(VirtualServiceUserKey vsukey)
		{
            using (PluginImpersonation impersonation = new PluginImpersonation()) 
            {
                // FindService throws InternalErrorException if no service has this key.
                IVirtualServiceUser serv = FindService(vsukey);
                serv.Stop();
            }
		}

		public void Resume(VirtualServiceUserKey vsukey)
		{
            // Reactivation path: starts the service whatever its Status flag says.
            Resume(vsukey, false);
		}

        // private method used for both Resume() and Reactivation.
        // if Chekifactive = true, then its Resume else its reactivation.
        private void Resume(VirtualServiceUserKey vsukey, bool checkifactive)
        {
            using (PluginImpersonation impersonation = new PluginImpersonation()) 
            {
                IVirtualServiceUser serv = FindService(vsukey);
                // With checkifactive true, a service with Status false stays stopped; with false,
                // it is always started.
                if(checkifactive)
                {
                    if( serv.Data.Status )
                    {
                        serv.Start();
                    }
                }
                else
                {
                    serv.Start();
                }
            }
        }

		public void Suspend(VirtualServiceComponentUserKey vscompkey)
		{
			using(PluginImpersonation impersonation = new PluginImpersonation()) 
			{
				IVirtualServiceComponentUser comp = FindComponent(vscompkey);
				comp.Stop();
			}
		}

		public void Resume(VirtualServiceComponentUserKey vscompkey)
		{
			using(PluginImpersonation impersonation = new PluginImpersonation()) 
			{
				IVirtualServiceComponentUser comp = FindComponent(vscompkey);
				comp.Start();
			}
		}

		internal void Save()
		{
			// No dead services or components are passed to the full save.
			Save(null,null);
		}

		public override Object  BackupConfig()
		{
			// The backup is a two-element array, site backup at index 0 and a clone of userInfo at
			// index 1, which is the layout RestoreConfig expects.
			Object[] b = new Object[2];
			b[0] = siteMgr.BackupConfig();
			b[1] = userInfo.Clone();
			return b;
		}

		public override void RestoreConfig(Object backup)
		{
			Object[] b = (Object[]) backup;
			siteMgr.RestoreConfig(b[0]);
			// Replaces only the userInfo reference; userId keeps the value from construction.
			userInfo = (UserInfo)b[1];
		}

		protected override void SyncServices()
		{
			ArrayList x = new ArrayList(virtualServiceInfos.Values);
			// Rebuilds userInfo.Services from the current service infos, in the dictionary's
			// enumeration order.
			userInfo.Services = (VirtualServiceUserInfo[]) x.ToArray(typeof(VirtualServiceUserInfo));
		}
		
		public IVirtualServiceUser FindService(VirtualServiceUserKey key)
		{
			foreach(IVirtualServiceUser serv in virtualServices.Values)
			{
				// Linear scan matching on the key's ID value.
				if(serv.Data.VirtualServiceUserID.ID == key.ID)
					return serv;
			}		
			throw new InternalErrorException("Service " + key + " does not exist for user");
		}		

		public IVirtualServiceComponentUser FindComponent(VirtualServiceComponentUserKey key)
		{
			return (IVirtualServiceComponentUser)base.FindComponent(key);
		}

	}
}
