/*
 * Provisions new hosting sites and manages site plans, services, service components and their
 * per-resource instances by coordinating three stores: the directory through loginContext, the
 * resource manager rm, and a configuration manager obtained from AsResellerConfigManager or
 * AsISPConfigManager. AddSite works through a fixed sequence: the directory entry, then a role
 * with resource allocation in an rm transaction, then configuration records in a separate rcm
 * transaction, then provisioning. Each completed stage sets a flag, so a failure undoes only what
 * was done. Several setters open a config transaction, push the change to the service plugin under
 * PluginImpersonation, write the database and commit, and roll back and rethrow on any exception.
 * A missing trigger or a failed notification mail is only logged as a warning.
 */
namespace Minonex.ProvEngine
{
	using System;
	using System.Collections;
	using System.DirectoryServices;
	using System.Security.Principal;
	using Minonex;
	using Minonex.Lib.Backend;
	using Minonex.Lib.WVH;
	using Minonex.Lib.DataBase;

	using Minonex.ResourceManager;
	using Minonex.WVH;
	using Minonex.WVH.ServiceBackendPlugin;
	using log = Minonex.Lib.Backend.ActionLog;

	/// <summary>A web hosting provisioning engine built on Microsoft directory services.
	/// It uses thread-static variables for per-thread state and the using() statement
	/// for impersonation; exceptions are logged using the ActionLog.
	/// </summary>
	public partial class MinonexProvengine : IProvEngine, IProvEngineInvoker, IDisposable
	{
		#region AddSite
		[ActionLog(MsgId.ADD_ORG)]
		public void AddSite( SiteInfo siteInfo, UserData adminInfo )
		{
			_ensure_user_fullname(adminInfo);
			// Each flag marks a completed stage, and the outer catch reads them to undo stages in
			// reverse order. Validation, listener setup and the rcm lookup run before the try, so
			// a failure there leaves nothing to roll back.
			bool addedAD = false;
			bool startedRMTransaction = false;
			bool startedCMTransaction = false;
			bool createdOrgRole = false;
			bool createdSiteInCM = false;
			bool provisionedSite = false;
			SiteManager newSiteManager = null;
			RoleData orgRole = null;
			Validator.Validate(siteInfo);
			Validator.Validate(adminInfo);
			EnsureListeners();
			ResellerConfigManager rcm = AsResellerConfigManager();

			try
			{
			// Outside appliance mode ShortName is overwritten with Name, so the directory entry,
			// the role and the rollback lookups by ShortName all use Name. In appliance mode the
			// supplied ShortName is kept and _isOrgallowance runs instead.
			if (!Constants.APPLIANCE_MODE)
			{
				siteInfo.Site.ShortName = siteInfo.Site.Name;
			}
			if (Constants.APPLIANCE_MODE)
			{
				_isOrgallowance();
			}

			string name = siteInfo.Site.ShortName;
			log.ResetMainActionDescription(MsgId.ADD_ORG_TO_EVENT_LOG_PARAM,name);

			// Start of Pre-Provision-Org-Event
			log.Info(MsgId.START_OF_PREPROVISION_SITE_EVENT);
			try
			{
				using(PluginImpersonation impersonate = new PluginImpersonation())
				{
					// Only TriggerNotFoundException is absorbed. Any other exception from a
					// handler reaches the outer catch before anything has been created, so nothing
					// is rolled back.
					TriggerManager.getInstance().invoke( new TriggerEvent("PreProvisionOrgEvent"),
						this, new TriggerEventArgs(new object[] { siteInfo.Site }));
				}
			}
			catch(TriggerNotFoundException t)
			{
				log.Warn(t.ToString());
			}
			// End of Pre-Provision-Org-Event

			adminInfo.IsAdmin = true;
			// EPassword receives an encrypted copy before the directory call. Password itself
			// stays as given and is reused later for the notification mail and the custom script.
			adminInfo.IsPersistent = true;
			adminInfo.EPassword = Util.SimpleEncrypt(adminInfo.Password, Util.USERPWD_KEY);

			try
			{
				// addedAD is passed by ref so it shows whether the directory entry was created
				// even when AddSite throws. The outer rollback relies on it to decide whether to
				// remove the entry.
				siteInfo.Site.ADPath = loginContext.AddSite(name, adminInfo, ref addedAD);
			}
			catch(ObjectAlreadyExistsException)
			{
				// If the object already existed and this call added nothing, the error is reported
				// as an existing org. If the call had set addedAD, the original exception is
				// rethrown, and the outer catch then removes the entry.
				if(!addedAD)
					throw new OrgAlreadyExistsException(name);
				throw;
			}
			catch(System.Runtime.InteropServices.COMException cex)
			{
				int hresult = cex.ErrorCode;
				bool useraddfailure = false;
				// The HRESULT must have high word 0x8007 and one of three low-word codes. For
				// example, 0x80070056 masks to 0x80070000 and its low word 0x56 is 86, so it
				// matches. Only these codes lead to an immediate RemoveSite, whose own failure is
				// swallowed so the COM exception is what propagates.
				if(   ( ( hresult & 0xFFFF0000 ) == 0x80070000 ) 
					&& ( ( ( hresult & 0x0000FFFF ) == 86 ) ||
						 ( ( hresult & 0x0000FFFF ) == 1326 ) ||
						 ( ( hresult & 0x0000FFFF ) == 2245 ) ) ) 
					useraddfailure = true;
				if(useraddfailure)
				{
					try
					{
						loginContext.RemoveSite(name);
					}
					catch{}
				}
				throw cex;
			}

			log.Info(MsgId.LOG_SITE_CREATED);

			Canonicalise(siteInfo);
			rcm.FlushQueue();
			// startedRMTransaction is set right after the begin, so any failure before the commit
			// leads to RollbackTransaction. The top role is locked before the "ou" role is added,
			// so the role and the resource allocation for every service in siteInfo.Services
			// commit together.
			rm.BeginTransaction();
			startedRMTransaction = true;

			log.Info(MsgId.BEGIN_RM_TRANSACTION);
			rm.LockTopRole();
			log.Info(MsgId.LOG_RM_LOCK);

			RoleData roleData = new RoleData();
			roleData.name = name;
			roleData.roleTypeData = rm.GetRoleTypeByName("ou");
			orgRole = rm.AddRole(roleData);
			// The new role id is stored on the site before rcm.AddSite, so the configuration
			// record carries it.
			siteInfo.Site.RoleID = orgRole.id;
			rm.SetupSystemCapacityForRole(orgRole);

			foreach(VirtualServiceInfo vsvcInfo in siteInfo.Services)
			{
				AllocateServiceResources( vsvcInfo, orgRole, true, 0, null );
			}
			log.Info( MsgId.ALLOCATION_OF_RESOURCES_FOR_SITE_COMPLETED );
			rm.CommitTransaction( true );
			// From here the role is committed, so rollback must delete it with DeleteRole instead
			// of rolling back the transaction.
			createdOrgRole = true;

			rcm.BeginTransaction();
			startedCMTransaction = true;

			try
			{
				newSiteManager = rcm.AddSite(siteInfo,null);
			}
			catch(DBDuplicateKeyException dke)
			{
				// The duplicate-key error is rethrown as DuplicateOrgException. The outer catch
				// still rolls back the open CM transaction, deletes the role and removes the
				// directory entry, then wraps it in AddOrgErrorException.
				throw new DuplicateOrgException(siteInfo.Site.Name, dke);
			}

			log.Info( MsgId.LOG_USER_ADD, adminInfo.UserName );
			// The admin user name is set on the caller's SiteInfo, on the manager's copy and in
			// the database, so all three agree before Save.
			rcm.AddUser(siteInfo.Site.OUID, new UserInfo(adminInfo));
			siteInfo.Site.AdminUserName = adminInfo.UserName;
			newSiteManager.siteinfo.Site.AdminUserName = adminInfo.UserName;
			rcm.SetSiteAdminUserName(siteInfo.Site.OUID,adminInfo.UserName);

			newSiteManager.siteinfo.Site.ObjectTimestamp = null;

			// cross-reference the AD and Configuration databases
			log.Info(MsgId.LOG_XREF_AD);
			log.Info(MsgId.LOG_SITE_SAVE);
			// The key is captured before Save and commit, so the committed site can be reloaded.
			// The reloaded manager replaces the in-memory one and is the one provisioned.
			OUKey key = newSiteManager.siteinfo.Site.OUID;
			newSiteManager.Save();
			rcm.CommitTransaction();
			createdSiteInCM = true;

			// now the true CM site is back..
			newSiteManager = rcm.LoadSite(key,false);

			log.Info( MsgId.LOG_SITE_PROVISION );
			// Provision runs after the CM commit, and its result is saved again. provisionedSite
			// is set only after both succeed, so if Provision throws, rollback removes the CM
			// records but does not call Destroy.
			newSiteManager.Provision();
			newSiteManager.Save();
			provisionedSite = true;

			// If this fails, that is OK.
			if (Constants.APPLIANCE_MODE)
			{
				// A default user plan failure is only a warning and does not roll back the site.
				try
				{
					UserPlanInfo newUserPlan = (UserPlanInfo)_PrepareDefaultUserPlanDefInfo(siteInfo, rcm);
					rcm.AddUserPlan(newUserPlan); 
					log.Info(MsgId.DEFAULT_USER_PLAN_ADDED);
				}
				catch(Exception ex)
				{
					log.Warn(MsgId.DEFAULT_USER_PLAN_ADD_FAILED, ex.Message);			
				}
			}

			// try to store the necessary keys
			log.Info(MsgId.STORE_ALERT_EMAIL);
			// The contact email is stored under "alerts" in the Settings section. Unlike the plan
			// and notification steps, a failure here rolls back the whole site.
			Hashtable keyval = new Hashtable();
			keyval.Add("alerts",siteInfo.Site.ContactEmail);
			rcm.SetConfigData(siteInfo.Site.OUID,"Settings","None",keyval);

			try
			{
				// Notify the user that the site has been provisioned.
				Hashtable ht = new Hashtable();
				OUData reseller = rcm.getCurrentOU();

				// To: Reseller + Admin Email ids
				string toEmail = siteInfo.Site.ContactEmail;
				if (adminInfo.Email != "")
				{
					if (toEmail != "")
						toEmail += ";";
					toEmail += adminInfo.Email;
				}
				ht.Add("To", toEmail);
				ht.Add("CC", reseller.ContactEmail);
				ht.Add("Subject", "New Site Activated");
				ht.Add("Login", adminInfo.UserName);
				ht.Add("Password", adminInfo.Password);
				ht.Add("NewSiteName", siteInfo.Site.DisplayName);
				ht.Add("NewSiteDomainName", siteInfo.Site.Name);
				ht.Add("MyOrg", reseller.DisplayName + "(" + reseller.Name + ")");
				// Appliance mode lists one server built from GetCPServerFQDN. Otherwise
				// TemplateLib builds the list from rcm, with entries separated by CRLF.
				if (Constants.APPLIANCE_MODE)
				{
					ht.Add("CPServers", "http://"+GetCPServerFQDN()+"\r\n");
				}
				else
				{
					ht.Add("CPServers", TemplateLib.CPServersList(rcm,"\r\n"));
				}

				// Any exception while building or sending the mail is swallowed with a warning, so
				// notification problems do not undo the site.
				TemplateLib.Notify(rcm,reseller.OUID.ID,"add_org", ht);
			}
			catch
			{
				log.Warn( MsgId.SEND_CREATE_SITE_NOTIFICATION_FAILED );
			}

			log.Info(MsgId.POST_TRIGGER_SITE_EVENT);
			try
			{
				// Start of Post-Provision-Org-Event
				using(PluginImpersonation impersonate = new PluginImpersonation())
				{
					// The post trigger receives the reloaded, provisioned site. A handler
					// exception other than TriggerNotFoundException rolls back everything,
					// including Destroy.
					TriggerManager.getInstance().invoke( new TriggerEvent("PostProvisionOrgEvent"),
						this, new TriggerEventArgs(new object[] { newSiteManager.siteinfo.Site }));
				}
				// End of Post-Provision-Org-Event
			}
			catch(TriggerNotFoundException t)
			{
				log.Warn(t.ToString());
			}

			} // try
			catch( Exception outer )
			{
				// Stages are undone in reverse order of creation: provisioned site, configuration
				// records, RM role, directory entry. A failing undo step is logged and attached as
				// a warning on the wrapped exception, and the remaining steps still run.
				SDPException ret = SDPException.Wrap(outer);
				log.Info( MsgId.BEGIN_ROLLBACK_NEW_SITE );

				// destroy the site
				if( provisionedSite )
				{
					try
					{
						newSiteManager.Destroy(true);
					}
					catch( Exception inner )
					{
						log.Err( MsgId.ADD_SITE_DESTROY_FAILED );
						ret.AddWarning( inner );
					}
				}

				// remove entries from the configuration DB
				if( startedCMTransaction )
				{
					// Once the CM transaction has committed, the site is removed by its ShortName
					// key. Before the commit, the open transaction is just rolled back.
					if( createdSiteInCM )
					{
						try
						{
							rcm.RemoveSite(new OUKey(siteInfo.Site.ShortName));
						}
						catch( Exception inner )
						{
							log.Err( MsgId.ADD_SITE_CM_FAILED );
							ret.AddWarning( inner );
						}
					}
					else
					{
						try
						{
							rcm.RollbackTransaction();
						}
						catch( Exception inner )
						{
							log.Err( MsgId.ADD_SITE_CM_TRANSACTION_FAILED );
							ret.AddWarning( inner );
						}
					}
				}

				// rollback RM
				if( startedRMTransaction )
				{
					// A committed role is deleted outright. Otherwise the still-open RM
					// transaction is rolled back.
					if(createdOrgRole)
					{
						try
						{
							rm.DeleteRole(orgRole);
						}
						catch( Exception inner )
						{
							log.Err( MsgId.ADD_SITE_RM_FAILED );
							ret.AddWarning( inner );
						}
					}
					else // new role not created yet
					{
						try
						{
							rm.RollbackTransaction( true );
						}
						catch( Exception inner )
						{
							log.Err( MsgId.ADD_SITE_RM_TRANSACTION_FAILED );
							ret.AddWarning( inner );
						}
					}
				}

				if( addedAD )
				{
					try
					{
						// removing the site from AD will purge the subtree causing
						// any added objects to get purged as well.
						loginContext.RemoveSite(siteInfo.Site.ShortName);
					}
					catch( Exception inner )
					{
						log.Err( MsgId.ADD_SITE_AD_FAILED );
						ret.AddWarning( inner );
					}
				}
				string orgName = "(UNKNOWN)";
				// Reading the name is guarded so a failure here cannot replace the wrapped error
				// with a different exception.
				try
				{
					orgName = siteInfo.Site.Name;
				}
				catch {}
				throw new AddOrgErrorException(orgName, ret);
			}

			// The custom script runs only when the try completes. The outer catch always throws,
			// so a failed add skips it.
			ExecuteCustomScript("customaddsite.vbs", siteInfo.Site.Name, adminInfo.UserName, adminInfo.Password);
		}
		#endregion AddSite

		#region Site templates
		[ActionLogVerboseAttribute(MsgId.GET_ORG_TEMPLATE_INFO_LIST)]
		public SitePlanInfoList GetSiteTemplateInfoList( SearchObject search  )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.ListSitePlans(search);
		}

		[ActionLog(MsgId.ADD_ORG_TEMPLATE)]
		public PlanDefKey AddSiteTemplate( SitePlanInfo info )
		{
			Validator.Validate(info);
			log.ResetMainActionDescription(MsgId.ADD_ORG_TEMPLATE_TO_EVENT_LOG_PARAM, info.SitePlan.Name);
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.AddSitePlan(info);
		}

		[ActionLog(MsgId.DELETE_ORG_TEMPLATE)]
		public void DeleteSiteTemplate( PlanDefKey templateKey )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			// The plan is loaded only to get its name for the event log. If the lookup fails,
			// RemovePlan is not reached.
			SitePlanInfo plan = rcm.GetSitePlan(templateKey);
			log.ResetMainActionDescription(MsgId.DELETE_ORG_TEMPLATE_TO_EVENT_LOG_PARAM,plan.SitePlan.Name);
			cm.RemovePlan(templateKey);
		}

		[ActionLog(MsgId.SET_ORG_TEMPLATE_INFO)]
		public void SetSiteTemplateInfo( SitePlanInfo info )
		{
			Validator.Validate( info, Minonex.DirtyLevel.Dirty );
			ResellerConfigManager rcm = AsResellerConfigManager();
			log.ResetMainActionDescription(MsgId.SET_ORG_TEMPLATE_INFO_TO_EVENT_LOG_PARAM,info.SitePlan.Name);
			rcm.SetSitePlan(info);
		}

		[ActionLogVerboseAttribute(MsgId.GET_ORG_TEMPLATE_INFO)]
		public SitePlanInfo GetSiteTemplateInfo( PlanDefKey templateKey )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.GetSitePlan(templateKey);
		}
		#endregion // Site templates

		/// <summary>
		/// Each quota type entry, in both component lists and quota groups, is replaced in place
		/// with rm.GetQuotaType's result. The passed ServiceInfo is mutated and nothing is
		/// returned.
		/// </summary>
		internal void FillinQuotaTypes(ServiceInfo svc)
		{
			foreach(ServiceComponentData comp in svc.ServiceComponents)
			{
				for( int i = 0; i < comp.QuotaTypes.Length; i++ )
				{
					comp.QuotaTypes[i] = rm.GetQuotaType(comp.QuotaTypes[i]);
				}
			}
			foreach(QuotaGroupDetails grp in svc.QuotaGroups)
			{
				for( int i = 0; i < grp.quotaTypes.Length; i++ )
				{
					grp.quotaTypes[i] = rm.GetQuotaType(grp.quotaTypes[i]);
				}
			}
		}

		#region Services
		[ActionLogVerboseAttribute(MsgId.GET_SERVICE_INFO)]
		public ServiceInfo GetServiceInfo( ServiceKey serviceKey )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			ServiceInfo svc = rcm.GetService(serviceKey);
			log.ResetMainActionDescription(MsgId.GET_SERVICE_INFO_TO_EVENT_LOG_PARAM,((ComponentBundle)svc).Name);
			// The service is completed with resolved quota types before it is returned.
			FillinQuotaTypes(svc);
			return svc;
		}

		[ActionLog(MsgId.SET_SERVICE_CONFIG)]
		public void SetServiceConfig( ServiceKey service, EDictionary config )
		{
			Validator.Validate( service, Minonex.DirtyLevel.Dirty );
			ISPConfigManager cm = AsISPConfigManager();
			cm.BeginTransaction();
			try
			{
				ServiceInfo info = cm.GetService(service);
				log.ResetMainActionDescription(MsgId.SET_SERVICE_CONFIG_TO_EVENT_LOG_PARAM,((ComponentBundle)info).Name);
				IService iface = SvcManager.GetService(info);
				((ComponentBundle)info).Data.config = config;
				UpdateInfo updateInfo = new UpdateInfo();
				updateInfo.data = ((ComponentBundle)info).Data;
				using(PluginImpersonation impersonate = new PluginImpersonation())
				{
					// The plugin is updated twice: first with every mode except SetAdminPassword,
					// then with WriteConfig. The database write and commit follow, so if either
					// plugin call throws, the config is not stored and the transaction rolls back.
					iface.Update(updateInfo, UpdateMode.All & ~UpdateMode.SetAdminPassword, null);
					iface.Update(updateInfo, UpdateMode.WriteConfig, null);
				}
				log.Info( MsgId.LOG_DB );
				cm.SetServiceConfig(service, config);
				cm.CommitTransaction();
			}
			catch
			{
				log.Err( MsgId.COMMON_ERROR );
				cm.RollbackTransaction();
				throw;
			}
		}
		
		[ActionLog(MsgId.GET_RESELLER_SERVICE_CONFIG)]
		public EDictionary GetResellerServiceConfig(ServiceKey service)
		{
			return cm.GetResellerServiceConfig(service);
		}
		
		[ActionLog(MsgId.SET_RESELLER_SERVICE_CONFIG)]
		public void SetResellerServiceConfig(ServiceKey service, EDictionary config)
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			rcm.SetResellerServiceConfig(service, config);
		}

		[ActionLog(MsgId.SUSPEND_SERVICE)]
		public void SuspendService( ServiceKey key )
		{
			ServiceInfo info = AsISPConfigManager().GetService(key);

			log.ResetMainActionDescription(MsgId.SUSPEND_SERVICE_TO_EVENT_LOG_PARAM, info.Service.DisplayName);

			// The disable is written before Stop and outside any transaction. If Stop throws, the
			// stored state stays disabled.
			AsISPConfigManager().EnableDisableService(key, false);

			IService iface = SvcManager.GetService(info);
			iface.Stop();
		}

		[ActionLog(MsgId.RESUME_SERVICE)]
		public void ResumeService( ServiceKey key )
		{
			ISPConfigManager cm = AsISPConfigManager();
			cm.BeginTransaction();
			try
			{
				ServiceInfo info = cm.GetService(key);
				log.ResetMainActionDescription(MsgId.RESUME_SERVICE_TO_EVENT_LOG_PARAM, info.Service.DisplayName);

				// Enable and Start share one transaction, so a Start failure rolls back the stored
				// enable.
				cm.EnableDisableService(key, true);
				IService iface = SvcManager.GetService(info);
				iface.Start();

				cm.CommitTransaction();
			}
			catch
			{
				cm.RollbackTransaction();
				throw;
			}
		}
		
		[ActionLog(MsgId.SET_SERVICE_COMPONENT_CONFIG)]
		public void SetServiceComponentConfig( ServiceComponentKey serviceComponent, EDictionary config )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			Validator.Validate( serviceComponent, Minonex.DirtyLevel.Dirty );
			ServiceComponentData comp = rcm.GetServiceComponent(serviceComponent);
			ServiceInfo info = rcm.GetService(new ServiceKey(comp.ServiceID));
			// bLog is not local. The event-log description is reset only while it is true, and
			// then it is cleared, so later calls on the same object keep the earlier description.
			if(bLog)
			{
				log.ResetMainActionDescription(MsgId.SET_SERVICE_COMPONENT_CONFIG_TO_EVENT_LOG_PARAM, comp.Name, ((ComponentBundle)info).Name);
				bLog=false;
			}
			IService iface = SvcManager.GetService(info);
			IServiceComponent iComponent = SvcManager.GetServiceComponent(comp, iface);
			// The new config is set on the loaded component before the two plugin update passes.
			// The database write follows with no transaction, so a plugin failure leaves the
			// stored config unchanged.
			comp.config = config;

			using(PluginImpersonation impersonate = new PluginImpersonation())
			{
				iComponent.Update(comp, null, UpdateMode.All & ~UpdateMode.SetAdminPassword, null);
				iComponent.Update(comp, null, UpdateMode.WriteConfig, null);
			}
			log.Info( MsgId.LOG_DB );
			rcm.SetServiceComponentConfig( serviceComponent, config );
		}

		[ActionLog(MsgId.GET_SERVICE_COMPONENT_CONFIG)]
		public ServiceComponentData GetServiceComponentConfig( ServiceComponentKey serviceComponent )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.GetServiceComponent( serviceComponent );
		}

		[ActionLogVerboseAttribute(MsgId.GET_SERVICE_INFO_LIST)]
		public ServiceInfo[] GetServiceInfoList()
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			ServiceInfo[] services = rcm.ListServices();
			// Each service in the returned array has its quota types resolved in place.
			foreach (ServiceInfo service in services)
			{
				FillinQuotaTypes(service);
			}
			return services;
		}
		#endregion // Services

		#region Service component instances
		[ActionLogVerboseAttribute(MsgId.GET_SERVICE_COMPONENT_INSTANCE)]
		public ServiceComponentInstanceData GetServiceComponentInstance( ResourceData resource, ServiceComponentKey scKey )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			rm.GetResource(resource);
			return rcm.GetServiceComponentInstance(_getRootResourceID(resource), scKey, false );
		}

		[ActionLog(MsgId.ADD_SERVICE_COMPONENT_INSTANCE)]
		public void AddServiceComponentInstance( ResourceData resource, ServiceComponentKey scKey, 
			EDictionary config )
		{
			Validator.Validate( resource );
			Validator.Validate( scKey );
			ISPConfigManager cm = AsISPConfigManager();
			// resource is replaced by the stored record before the transaction, so the id and name
			// used below come from rm.
			resource = rm.GetResource( resource );
			cm.BeginTransaction();
			WindowsImpersonationContext impersonationContext = null;
			try
			{
				// The instance row is created first to obtain its id, then reloaded. The instance
				// is checked with VerifyAccessible, registered, and given metric monitors. A
				// failure at any step rolls back the row.
				int _id = cm.AddServiceComponentInstance( resource.id, scKey, config );
				ServiceComponentInstanceKey key = new ServiceComponentInstanceKey( _id );
				ServiceComponentInstanceData sci = cm.GetServiceComponentInstance( key, false );
				log.ResetMainActionDescription(MsgId.ADD_SERVICE_COMPONENT_INSTANCE_TO_EVENT_LOG_PARAM,resource.name);
				IServiceComponentInstance iface = SvcManager.GetServiceComponentInstance(sci);
				using(PluginImpersonation impersonate = new PluginImpersonation())
				{
					iface.VerifyAccessible();
					iface.Register();
				}

				Monitor metricsMonitor = new Monitor(cm);
				metricsMonitor.CreateMonitorInstances(scKey, _id);

				cm.CommitTransaction();
			}
			catch
			{
				log.Err( MsgId.COMMON_ERROR );
				cm.RollbackTransaction();
				throw;
			}
			finally
			{
				if( impersonationContext != null )
					impersonationContext.Undo();
			}
		}

		[ActionLog(MsgId.SET_SERVICE_COMPONENT_INSTANCE)]
		public void SetServiceComponentInstance( ResourceData resource, 
			ServiceComponentKey scKey, EDictionary config )
		{
			Validator.Validate(resource, Minonex.DirtyLevel.Dirty);
			Validator.Validate(scKey, Minonex.DirtyLevel.Dirty);
			ResellerConfigManager rcm = AsResellerConfigManager();
			// A non-null resource updates the single instance for its root resource and this
			// component. Null applies the config to every instance of the component, each in its
			// own transaction, so a failure partway leaves earlier instances updated.
			if( resource != null )
			{
				ServiceComponentInstanceKey key = 
					new ServiceComponentInstanceKey(_getRootResourceID(resource), rcm.getID(scKey));
				SetOneServiceComponentInstance(key, config);
			}
			else
			{
				ServiceComponentInstanceData[] instanceList = rcm.ListServiceComponentInstances(scKey);
				foreach(ServiceComponentInstanceData instance in instanceList)
				{
					SetOneServiceComponentInstance(instance.ServiceComponentInstanceID, config);
				}
			}
		}

		private void SetOneServiceComponentInstance( ServiceComponentInstanceKey key, EDictionary config )
		{
			Validator.Validate( key, Minonex.DirtyLevel.Dirty );
			ResellerConfigManager rcm = AsResellerConfigManager();
			rcm.BeginTransaction();
			try
			{
				// updated is a clone carrying the new config. It gets the same two plugin update
				// passes as SetServiceConfig, and the stored config is written in the same
				// transaction.
				ServiceComponentInstanceData original = 
					rcm.GetServiceComponentInstance( key, true );
				IServiceComponentInstance iface = SvcManager.GetServiceComponentInstance(original);
				ServiceComponentInstanceData updated = 
					(ServiceComponentInstanceData) original.Clone();
				updated.config = config;

				using(PluginImpersonation impersonate = new PluginImpersonation())
				{
					iface.Update(updated, null, UpdateMode.All & ~UpdateMode.SetAdminPassword, null);
					iface.Update(updated, null, UpdateMode.WriteConfig, null);
				}
				rcm.SetServiceComponentInstance(updated.ServiceComponentInstanceID, 
					config);
				rcm.CommitTransaction();
			}
			catch
			{
				rcm.RollbackTransaction();
				throw;
			}
		}

		[ActionLogVerboseAttribute(MsgId.GET_SERVICE_COMPONENT_INSTANCE_LIST)]
		public ServiceComponentInstanceData[] GetServiceComponentInstanceList( ResourceData resource )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.ListServiceComponentInstances(new int[] { _getRootResourceID(resource) });
		}

		/// <summary>
		/// Selects the plugin call made by StartStopServiceComponentInstance and the running flag
		/// it stores.
		/// </summary>
		enum StartStopMode { Stop, Start, Restart };

		private void StartStopServiceComponentInstance( ResourceData resource, 
			ServiceComponentKey scKey, StartStopMode mode )
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			int resid = _getRootResourceID(resource);
			rcm.BeginTransaction();
			try
			{
				ServiceComponentInstanceData info = 
					rcm.GetServiceComponentInstance(resid, scKey, true);
				IServiceComponentInstance iface = SvcManager.GetServiceComponentInstance(info);

				using(PluginImpersonation impersonate = new PluginImpersonation())
				{
					// The plugin call runs first. The stored running flag is true for Start and
					// Restart and false for Stop, and the log description treats Restart as a
					// start.
					switch(mode)
					{
					case StartStopMode.Stop: iface.Stop(); break;
					case StartStopMode.Start: iface.Start(); break;
					case StartStopMode.Restart: iface.Restart(); break;
					}
				}

				rcm.StartStopServiceComponentInstance( info.ServiceComponentInstanceID, 
					mode != StartStopMode.Stop );

				if(mode==StartStopMode.Stop)
				{
					log.ResetMainActionDescription(MsgId.STOP_SERVICE_COMPONENT_INSTANCE_TO_EVENT_LOG_PARAM,info.DisplayName);
				}
				else
				{
					log.ResetMainActionDescription(MsgId.START_SERVICE_COMPONENT_INSTANCE_TO_EVENT_LOG_PARAM,info.DisplayName);
				}
				// The commit comes last, so a plugin failure, a failed flag write or a failed log
				// reset rolls back the stored state.
				rcm.CommitTransaction();
			}
			catch
			{
				rcm.RollbackTransaction();
				throw;
			}
		}

		[ActionLog(MsgId.START_SERVICE_COMPONENT_INSTANCE)]
		public void StartServiceComponentInstance( ResourceData resource, ServiceComponentKey scKey )
		{
			StartStopServiceComponentInstance(resource, scKey,StartStopMode.Start);
		}

		[ActionLog(MsgId.STOP_SERVICE_COMPONENT_INSTANCE)]
		public void StopServiceComponentInstance( ResourceData resource, ServiceComponentKey scKey )
		{
			StartStopServiceComponentInstance(resource, scKey,StartStopMode.Stop);
		}
		#endregion
	}
}
