/*
 * Provisioning-engine operations for reseller plans and sites: adding, changing, reading and
 * deleting reseller plans, listing and deleting sites, suspending and resuming a site's services,
 * and adding, editing, removing and moving a site's virtual services. Several public methods get a
 * config manager through AsResellerConfigManager or AsISPConfigManager, set an action-log
 * description, and then delegate to that manager or to a SiteManager loaded from it. Each
 * SiteManager is disposed through a using block or a finally block. DeleteSite runs a fixed
 * sequence: pre-delete trigger, service access check, service teardown, removal of the login, site
 * entry and role, commit, post-delete trigger, notification and custom script. MoveVirtualService
 * reuses AllocateServiceResources, which maps quotas through the service's backend plugin,
 * allocates capacity and gives each component an instance built from the matching allocation.
 */
namespace Minonex.ProvEngine
{
	using System;
    using System.Collections;
	using System.Xml.Serialization;
    using System.ServiceProcess;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Http;
    using System.Runtime.Serialization.Formatters.Soap;
    using System.Security.Principal;
    using System.Resources; //resource strings
    using System.Web.Services.Protocols;
    using System.Net.Sockets;
	using Minonex.Lib;
    using Minonex.Lib.WVH;
	using Minonex.ResourceManager;
	using Minonex.Lib.Backend;
	using Minonex.Lib.DataBase;
    using Minonex.WVH;
    using ServiceBackendPlugin = Minonex.WVH.ServiceBackendPlugin;

#region MinonexProvengine

    /// <summary>
    /// A WVH provisioning engine
    /// </summary>
    public partial class MinonexProvengine : IProvEngine, IProvEngineInvoker, IDisposable
	{
////-------------------------------------------------------------------

		// AddResellerTemplate --------------------------------------------------------------
		// using AsResellerConfigManager().AddResellerPlan();
		// the main function of this function is to add a Reseller Plan into the database.
		// however, a reseller configuration manager is required. 
		//  therefore it is called first to obtain this cm.
		// Any mandatory checkings of the info is also done here.
        [ActionLogAttribute("MSGID_2A4A9FFB")]
        public PlanDefKey AddResellerTemplate(ResellerPlanInfo info)
		{
            // Validation runs first, so a rejected info never reaches the log description that
            // reads info.Plan.Name or the AddResellerPlan call.
            Validator.Validate(info);
            ActionLog.ResetMainActionDescription(_("MSGID_2B78D6CF"), new String[] { info.Plan.Name } );
            ResellerConfigManager cm = AsResellerConfigManager();
            // The PlanDefKey returned by AddResellerPlan is handed back to the caller unchanged.
            return cm.AddResellerPlan(info);
        }

		// DeleteResellerTemplate -----------------------------------------------------------
		// using cm.RemovePlan()
		// the main function of this function is to delete the reseller plan given.
        [ActionLogAttribute("MSGID_2116D82F")]
        public void DeleteResellerTemplate(PlanDefKey templateKey)
		{
            // Unlike the other plan methods, this one obtains no config manager and sets no main
            // action description; RemovePlan is called on the cm member as it stands.
            ActionLog.Info(_("MSGID_B3A0FBC"));
            cm.RemovePlan(templateKey);
        }

		//set ResellerTemplateInfo -------------------------------------------------
		// using cm.SetResellerPlan()
		// In this function, the main objective is to set a new information 
		// for that particular reseller plan.
        [ActionLogAttribute("MSGID_2FAAA76E")]
        public void SetResellerTemplateInfo(ResellerPlanInfo info)
		{
			// Unlike AddResellerTemplate, Validate receives an extra argument of 4 here alongside
			// info.
			Validator.Validate(info, 4);
            ActionLog.ResetMainActionDescription(_("MSGID_297913CD"), new String[] { info.Plan.Name });
            ResellerConfigManager cm = AsResellerConfigManager();
            cm.SetResellerPlan(info);
        }

		//GetResellerTemplateInfo ---------------------------------------------------
		// A function retrived the particular info
		// This function provides simple functionalities of the information.
        [ActionLogVerboseAttribute("MSGID_FEDCBBF")]
        public ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey)
		{
            ResellerConfigManager cm = AsResellerConfigManager();
            // The plan is fetched before the description is set because the description needs the
            // plan's name, and the caller supplies only the key.
            ResellerPlanInfo ncb = cm.GetResellerPlan(templateKey);
            ActionLog.ResetMainActionDescription(_("MSGID_2D46C66D"), new String[] { ncb.Plan.Name });
            return ncb;
        }

        [ActionLogVerboseAttribute("MSGID_307802BA")]
        public SiteDataList GetSiteDataList(SearchObject search)
        {
            ResellerConfigManager cm = AsResellerConfigManager();
            // The search object is passed unchanged to ListSiteData, and its list is returned as
            // is.
            return cm.ListSiteData(search);
        }

        [ActionLogVerboseAttribute("MSGID_135152A7")]
        public SiteDataList GetGlobalSiteDataList(SearchObject search)
        {
            // Unlike GetSiteDataList, this goes through AsISPConfigManager and its
            // ListGlobalSiteData, not through the reseller manager.
            ISPConfigManager cm = AsISPConfigManager();
            return cm.ListGlobalSiteData(search);
        }

        [ActionLogVerboseAttribute("MSGID_A4FD576")]
        public SiteInfoList GetSiteInfoList(SearchObject search, bool fullDetails)
        {
            // The HiResTimer named ListSites covers the whole listing and is disposed when the
            // using block exits, on return and on exceptions alike.
            using (HiResTimer timer = new HiResTimer("ListSites"))
            {
                ResellerConfigManager cm = AsResellerConfigManager();
                return cm.ListSites(search, fullDetails);
            }
        }

        [ActionLogAttribute("MSGID_43A3263")]
        public void DeleteSite(OUKey siteKey, bool forced)
        {
            // EnsureListeners is called before any site work, so it runs ahead of both trigger
            // invocations below.
            EnsureListeners();

            ResellerConfigManager cm = AsResellerConfigManager();
            SiteManager site;

            LocalLog.Info("Deleting Site:" + siteKey + " forced = " + forced);

            string siteName = "";
            string sDemandEmail = "";
            // The main admin's data is read before the site is deleted because the custom script
            // at the very end still needs its user name and password.
            UserData d = cm.GetMainAdminData( siteKey );
            
            // LoadSite is called outside the try, so a failure here skips the finally; once it
            // returns, every exit from the try disposes the site.
            site = cm.LoadSite(siteKey, rm);
            try
            {
                // External contact emails are gathered while the site still exists and are later
                // appended to the notification recipients.
                sDemandEmail = GetExternalContactEmails(site.siteinfo.Site.OUID);
                siteName = site.siteinfo.Site.ShortName;

                ActionLog.ResetMainActionDescription( _("MSGID_233037B4"), new String[] { siteName } );
                ActionLog.Info("PreDeleteOrgEvent");
                // The pre-delete trigger runs under a PluginImpersonation that is disposed right
                // after invoke. A missing trigger only logs a warning; any other exception is
                // rethrown and ends the delete before anything has been removed.
                try
                {
                    using(PluginImpersonation pim = new PluginImpersonation())
                    {
                        ITriggerManager triggerMgr = TriggerManager.getInstance();
                        triggerMgr.invoke(new TriggerEvent("PreDeleteOrgEvent"), this, new TriggerEventArgs(site.siteinfo.Site));
                    }
                }
                catch(TriggerNotFoundException e)
                {
                    ActionLog.Warn(e.ToString());
                }
                catch(System.Exception)
                {
                    throw;
                }


                // Without forced, inaccessible services stop the delete here; with forced, the
                // check is skipped and deletion proceeds.
                if (!forced && !site.VerifyServicesAccessible()) {
					throw new CannotAccessServicesException();
				}

				/*
				 * Now, lets actively delete all the services, since the
				 * backend plugin maybe responsible for doing all kinds of
				 * things associated with the virtualservice. Remember that
				 * our destructor for site manager is called till after this
				 * method is exited, assuming application GC doesn't happen
				 * in between.
				*/
                RoleData rd = _getRole(siteKey);

                // rd is captured before Destroy and RemoveSite and is used for DeleteRole after
                // them.
                ActionLog.Info(_("MSGID_19EE77A1"));
                try
                {
                    // If Destroy fails, the delete stops with a CannotAccessServicesException
                    // built from the cause unless forced is set; with forced, the error is
                    // swallowed and deletion continues.
                    site.Destroy(true);
                }
                catch (System.Exception e)
                {
                    if (!forced)
                        throw new CannotAccessServicesException(e);
                }

                // delete the admin and the site entry.
                if (Constants.UNIFY_MODE)
                {
                    // In UNIFY_MODE only an extra log entry is written; the steps that follow are
                    // the same in either mode.
                    ActionLog.Info(_("MSGID_8B2CAD2"));
                }
                try
                {
                    // Removal from loginContext is best effort: any exception becomes a warning
                    // holding the site name and error text, and the delete continues.
                    loginContext.RemoveSite(siteName);
                }
                catch (Exception e)
                {
                    ActionLog.Warn(_("MSGID_91"),
                                   new String[] { siteName, e.ToString() });
                }

                ActionLog.Info(_("MSGID_13CE95F4"));
                // RemoveSite, DeleteRole and Commit have no catch of their own, so a failure in
                // any of them propagates after the finally has disposed the site.
                cm.RemoveSite(siteKey);

                // delete the role
                rm.DeleteRole(rd);

                site.Commit();

                // The notification fields come from site data still held in memory. Example: with
                // ContactEmail A and demand emails B, To is A;B; with an empty ContactEmail, To is
                // just B; with no demand emails, To is ContactEmail alone.
                Hashtable h = new Hashtable();
                SiteData s = site.siteinfo.Site;
                String toList = s.ContactEmail;
                if (sDemandEmail != "")
                {
                    if (toList != "")
                        toList += ";";
                    toList += sDemandEmail;
                }

                // The parent OU supplies the CC address and the MyOrg text, formatted as
                // DisplayName(Name); its OUID ID is also passed to TemplateLib.Notify.
                OUData parentBranding = cm.GetOU(s.ParentOUID);

                h.Add("To", toList);
                h.Add("CC", parentBranding.ContactEmail);
                h.Add("OrgName", s.DisplayName);
                h.Add("MyOrg", parentBranding.DisplayName + "(" + parentBranding.Name + ")");

                ActionLog.Info("PostDeleteOrgEvent");
                // This trigger follows the same pattern as the pre-delete one but runs after
                // Commit. An exception other than TriggerNotFoundException therefore propagates
                // after the site is already removed and skips the notification and the custom
                // script.
                try
                {
                    using(PluginImpersonation pim = new PluginImpersonation())
                    {
                        ITriggerManager triggerMgr = TriggerManager.getInstance();
                        triggerMgr.invoke(new TriggerEvent("PostDeleteOrgEvent"), this, new TriggerEventArgs(site.siteinfo.Site));
                    }
                }
                catch(TriggerNotFoundException e)
                {
                    ActionLog.Warn(e.ToString());
                }
                catch(System.Exception)
                {
                    throw;
                }


                ActionLog.Info(_("MSGID_73F31CF"), new String[] { s.ContactEmail });
                // The notification uses the delete_org name and the hashtable fields, while the
                // log line above records only ContactEmail, not the full To list.
                TemplateLib.Notify(cm, parentBranding.OUID.ID, "delete_org", h);

                // The script receives the site's Name, whereas the log description and
                // loginContext used ShortName.
                ExecuteCustomScript("customdeletesite.vbs", site.siteinfo.Site.Name, d.UserName, d.Password);
            }
            finally
            {
                // Disposal happens both on success and on any exception raised inside the try.
                if (site != null)
                    site.Dispose();
            }
        }

        #region  Disable/enable an org
        [ActionLogAttribute("MSGID_20A78D2")]
        public void SuspendSiteServices(OUKey siteKey)
        {
            ResellerConfigManager cm = AsResellerConfigManager();
            
            // Save runs only after SuspendServices succeeds, and the using block disposes the
            // SiteManager even if either call throws.
            using (SiteManager site = cm.LoadSite(siteKey))
            {
                String siteName = site.siteinfo.Site.Name;
                ActionLog.ResetMainActionDescription(_("MSGID_1CF6424E"), new String[] { siteName } );

                site.SuspendServices();
                site.Save();
            }
        }

        [ActionLogAttribute("MSGID_35EFC9DA")]
        public void ResumeSiteServices(OUKey siteKey)
        {
            ResellerConfigManager cm = AsResellerConfigManager();
            
            using (SiteManager site = cm.LoadSite(siteKey))
            {
                String siteName = site.siteinfo.Site.Name;
                ActionLog.ResetMainActionDescription(_("MSGID_A2B8323"), new String[] { siteName } );

                // This mirrors SuspendSiteServices: ResumeServices runs, then Save, and the
                // SiteManager is disposed on exit.
                site.ResumeServices();
                site.Save();
            }
		}

		#endregion
////-------------------------------------------------------------------
		
		// here are the 
		// functions which are in use
		// for retriving site info

        [ActionLogVerboseAttribute("MSGID_12C9598A")]
        public SiteInfo GetSiteInfo(OUKey siteKey)
		{
            // mode starts at the zero value of UpdateMode and is overwritten by LoadSiteInfo
            // through the out parameter.
            UpdateMode mode = 0;
            SiteInfo info = cm.LoadSiteInfo(siteKey, out mode);
            // The info is returned only when the reported mode is Queued, Scheduled, InProgress or
            // Canceling; any other mode throws OrgAccessForbiddenException and the loaded info is
            // dropped.
            if (mode != UpdateMode.Queued && mode != UpdateMode.Scheduled &&
                mode != UpdateMode.InProgress && mode != UpdateMode.Canceling)
            {
                throw new OrgAccessForbiddenException();
            }
            return info;
        }
			
//-------------------------------------------------------------------
		// SiteAddServices, SiteUpdateServices and SiteRemoveServices
		// wrap any failure into an UpdateOrgErrorException
        public void SiteAddServices(OUKey site, VirtualServiceInfo[] newServices)
        {
            // siteName stays null until the site is loaded, so the catch can tell that no name was
            // known yet and substitute (UNKNOWN).
            string siteName = null;
            try
            {
                // Canonicalise runs before the site is loaded, so an exception from it is also
                // wrapped, with the name (UNKNOWN).
                Canonicalise(newServices);
                using (SiteManager siteMgr = cm.LoadSite(site, this.rm))
                {
                    siteMgr.pe = this;
                    siteName = siteMgr.siteinfo.Site.Name;
                    ActionLog.ResetMainActionDescription(_("MSGID_2015CCA8"), new String[] { siteName } );
                    siteMgr.UpdateAddServices(newServices);
                }
            }
            catch (Exception e)
            {
                if (siteName == null)
                    siteName = "(UNKNOWN)";
                // Any exception inside the try, including one from disposal, leaves as
                // UpdateOrgErrorException carrying the site name and the original exception.
                throw new UpdateOrgErrorException(siteName, e);
            }
        }

        public void SiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices)
        {
            string siteName = null;
            // userData is declared outside the try because the custom script after the try needs
            // it; that script runs only if nothing inside the try threw.
            UserData userData = null;
            try
            {
                Canonicalise(existingServices);
                userData = cm.GetMainAdminData(site);
                using (SiteManager siteMgr = cm.LoadSite(site, this.rm))
                {
                    siteMgr.pe = this;
                    siteName = siteMgr.siteinfo.Site.Name;
                    ActionLog.ResetMainActionDescription(_("MSGID_3B50BFB9"), new String[] { siteName } );
                    siteMgr.UpdateEditServices(existingServices, _workingOUIsReseller());

                    // The cleanup runs in its own transaction after the services are edited. A
                    // failure rolls it back and is only logged at Info level, so the edit still
                    // counts as successful and the custom script still runs.
                    try
                    {
                        cm.BeginTransaction();
                        // The cleanup is skipped when the user list is null or its totalcount is
                        // zero.
                        UserInfoList userInfoList = 
                            cm.ListUsers(null, false, siteMgr.siteinfo.Site.OUID, true);
                        if (userInfoList != null && userInfoList.totalcount > 0)
                        {
                            UserInfo[] users = userInfoList.users;
                            // One list is reused for every user and cleared after each deletion
                            // call, so IDs never carry over to the next user.
                            ArrayList scheduledVSUserToBeDeleted = new ArrayList();

                            foreach (UserInfo user in users)
                            {

                                VirtualServiceUserInfo[] vsUsers = user.Services;
                                if (vsUsers != null && vsUsers.Length > 0)
                                {
                                    foreach (VirtualServiceUserInfo vsu in vsUsers)
                                    {
                                        // A virtual service user whose Components is null or empty
                                        // is scheduled for deletion. Example: a user with two
                                        // service entries, one of them with zero components,
                                        // yields one ID and one UpdateDeleteServices call.
                                        if (vsu.Components == null || vsu.Components.Length == 0)
                                            scheduledVSUserToBeDeleted.Add(vsu.User.VirtualServiceUserID.ID);
                                    }
                                    if (scheduledVSUserToBeDeleted.Count > 0)
                                    {
                                        // A UserManager is loaded only for users with at least one
                                        // such entry; users whose services all have components
                                        // cause no load.
                                        UserManager um = cm.LoadUser(user.User.UserID, siteMgr);
                                        um.UpdateDeleteServices(scheduledVSUserToBeDeleted, true);

                                        scheduledVSUserToBeDeleted.Clear();
                                    }
                                }

                            }
                        }

                        // Commit happens only after every user is processed; an exception anywhere
                        // in the loop skips it and goes to the rollback.
                        cm.CommitTransaction();
                    }
                    catch (Exception e)
                    {
                        cm.RollbackTransaction();
                        ActionLog.Log(LogLevel.Info, "The services cleanup failed: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                if (siteName == null)
                    siteName = "(UNKNOWN)";
                throw new UpdateOrgErrorException(siteName, e);
            }
            // This runs outside the try, after the SiteManager is disposed, so an exception from
            // the script is not wrapped in UpdateOrgErrorException.
            ExecuteCustomScript("customeditsite.vbs", siteName, userData.UserName, userData.Password);
        }

        public void SiteRemoveServices(OUKey site, VirtualServiceKey[] deadServices, bool forced)
        {
            string siteName = null;
            try
            {
                using (SiteManager siteMgr = cm.LoadSite(site, this.rm))
                {
                    siteMgr.pe = this;
                    siteName = siteMgr.siteinfo.Site.Name;
                    ActionLog.ResetMainActionDescription(_("MSGID_23CE13A7"), new String[] { siteName } );
                    ArrayList deadIDs = new ArrayList();

                    // Services are detached from plans after their ids are requested and before they are deleted.
                    foreach (VirtualServiceKey key in deadServices)
                    {
                        // The loop stops at the first key whose RequestID throws, and that failure
                        // is wrapped like any other. deadIDs keeps the IDs in input order,
                        // including duplicates.
                        cm.RequestID(key, false);
                        deadIDs.Add(key.ID);
                    }

                    // Detaching uses the original key array, while the deletion that follows uses
                    // the collected integer IDs and the caller's forced flag.
                    cm.DetachServiceFromPlans(site, deadServices);
                    siteMgr.UpdateDeleteServices(deadIDs, forced);
                }
            }
            catch (Exception e)
            {
                if (siteName == null)
                    siteName = "(UNKNOWN)";
                throw new UpdateOrgErrorException(siteName, e);
            }
        }
//-------------------------------------------------------------------

		/** 
		  force the server information to be refreshed.
		  \param key - The key to be refreshed
		*/
        [ActionLogAttribute("MSGID_2410AA95")]
		public void RefreshSiteInfo(OUKey key)
		{
            // The return value of AsISPConfigManager is discarded; LoadSite is then called on the
            // cm member.
            AsISPConfigManager();
            using (SiteManager siteMgr = cm.LoadSite(key))
            {
                ActionLog.ResetMainActionDescription(_("MSGID_3B003084"), new String[] { siteMgr.siteinfo.Site.Name });
                ActionLog.Info(_("MSGID_12011D8C"));
                // Refresh runs before Save, so the refreshed state is what gets saved, and the
                // SiteManager is disposed after Save.
                siteMgr.Refresh();
                ActionLog.Info(_("MSGID_80A390F"));
                siteMgr.Save();
            }
		}

		///////////////// Move Virtual Service /////////////////////

        [ActionLogAttribute("MSGID_36502E2D")]
		public void MoveVirtualService(VirtualServiceKey key, int newServerId)
		{
            ResellerConfigManager cm = AsResellerConfigManager();
			cm.RequestID(key);
			
			// The site is loaded from an OUKey built from the same virtual service key whose ID
			// was just requested.
			using(SiteManager siteMgr = cm.LoadSite(new OUKey(key), rm))
			{
				ServiceBackendPlugin.IVirtualService curService = siteMgr.FindService(key);
				VirtualServiceInfo vsInfo = curService.Info;

                // The old name is read from element 0 before allocation, so the service must have
                // at least one component.
                String oldServerName = vsInfo.VirtualServiceComponents[0].ServerName;

				// reset resource ids
				foreach(VirtualServiceComponentData vscd in vsInfo.VirtualServiceComponents)
				{
					// Every component's ResourceID is set to 0 before allocation, and the
					// allocation then assigns each component a new ServiceComponentInstanceID.
					vscd.ResourceID = 0;
				}
				
                // The role is built from the site's RoleID alone and passed to the allocation.
                RoleData roleData = new RoleData(siteMgr.siteinfo.Site.RoleID);
				
                ActionLog.Info(_("MSGID_C15634F"));
				// validate is false and there are no dead components. Because newServerId is above
				// zero, the allocation first releases the role's capacity for the first quota
				// group and then prefers the target server only.
				this.AllocateServiceResources(vsInfo, roleData, false, newServerId, null);

                ActionLog.Info(_("MSGID_A873F5E"));
                // vsInfo is replaced with the value returned by MoveVirtualService, which supplies
                // the new server name and the data passed to siteMgr.Move.
                vsInfo = cm.MoveVirtualService(vsInfo);

                String value = siteMgr.siteinfo.Site.Name; // break this block down to stop getting false LC errors
                String value2 = _("MSGID_235CEBCC");
                ActionLog.ResetMainActionDescription(value2,
                    new String[] { value, vsInfo.VirtualService.ServiceDisplayName, oldServerName, vsInfo.VirtualServiceComponents[0].ServerName });
                ActionLog.Info(_("MSGID_CE512A7"));
                // Move is the last step, after the config data has been updated; the SiteManager
                // is disposed when the using block ends.
                siteMgr.Move(vsInfo);
			}
		}


////-------------------------------------------------------------------

        /// <summary>
        /// Finds a service component instance object on the machine assigned for this
        /// service component. Note, that new ServiceComponentInstance key is returned
        /// each time.
        /// </summary>
        /// <param name="cm">Config manager</param>
        /// <param name="capacityAllocations">Results of the resource allocation</param>
        /// <param name="sc">Reference to the service component</param>
        private static ServiceComponentInstanceKey FindServiceComponentInstance(
            ResellerConfigManager cm, CapacityData[] capacityAllocations, 
            ServiceComponentKey sc, Minonex.ResourceManager.ResourceManager rm)
        {
            // The component's quota group is read first. The first allocation whose quotaGroupId
            // matches it, compared case-insensitively, decides the instance; for example, group
            // WEB matches an allocation with group web.
            ServiceComponentData scd = cm.GetServiceComponent(sc);
            String quotaGroup = scd.QuotaGroupID;
            // A null or empty allocation array throws an internal error, after the component
            // lookup has already run.
            if (capacityAllocations == null || capacityAllocations.Length == 0)
            {
                throw new InternalErrorException("Invalid parameter for function");
            }
            foreach (CapacityData cd in capacityAllocations)
            {
                if (String.Compare(cd.quotaGroupId, quotaGroup, true) == 0)
                {
                    // The key pairs the real resource id of the matched capacity, cast to int,
                    // with the component's ID.
                    ServiceComponentInstanceKey res = new ServiceComponentInstanceKey(
                        (int)rm.GetRealResource(cd).id, scd.ServiceComponentID.ID);
                    return res;
                }
            }
            // Reaching the end of the array without a match is also an internal error.
            throw new InternalErrorException("Could not find resource in capacity allocation");
        }

        /// <summary>
        /// For each dead ID, the code finds the virtual service component, then its service
        /// component. Every quota whose type and group match that component's quota types and
        /// group, compared via ToLower, is reset in place. Example: a dead component in group G
        /// with quota type T turns quota (T, G) into a finite limit of 0 with usage 0.
        /// </summary>
        private void updateQuotasWithDeadComponents(Minonex.ResourceManager.ResourceQuotaData[] quotaData, ServiceInfo si, VirtualServiceInfo vs, ArrayList deadComponents)
        {
            // Each entry is unboxed to int by the foreach, so an element of any other type throws
            // InvalidCastException.
            foreach (int componentID in deadComponents)
            {
                ServiceComponentData scData = null;
                bool found = false;
                VirtualServiceComponentData vscData = null;
                // first check if VS really has this component
                foreach (VirtualServiceComponentData searchVSC in vs.VirtualServiceComponents)
                {
                    if (searchVSC.VirtualServiceComponentID.ID == componentID)
                    {
                        found = true;
                        vscData = searchVSC;
                        break;
                    }
                }
                // An ID that is not in the virtual service stops the whole update; quotas already
                // reset for earlier IDs stay reset.
                if (!found)
                    throw new ArgumentException("Virtual Service doesn't contain the service component being deleted");
                // now locate service component that contains quota type info we are going to reset
                found = false;
                foreach (ServiceComponentData searchSC in si.ServiceComponents)
                {
                    if (searchSC.ServiceComponentID.ID == vscData.ServiceComponentID.ID)
                    {
                        found = true;
                        scData = searchSC;
                        break;
                    }
                }
                if (!found)
                    throw new ArgumentException("Service Info doesn't contain the service component data being deleted");
                // mark all associated quota types as being used 0 times
                foreach (Minonex.ResourceManager.QuotaTypeData quotaType in scData.QuotaTypes)
                {
                    foreach (Minonex.ResourceManager.ResourceQuotaData quota in quotaData)
                    {
                        if (quotaType.id.ToLower() == quota.quotaTypeId.ToLower() && scData.QuotaGroupID.ToLower() == quota.quotaGroupId.ToLower())
                        {
                            // Changes are made in the caller's array, so AllocateServiceResources
                            // allocates against these reset entries.
                            quota.limit = 0;
                            quota.isFinite = true;
                            quota.usage = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// moveToServer above zero moves the service to that server. Zero lets the plugin pick
        /// resources when SelectResource is true. A negative value still maps quotas and may pick
        /// resources, but allocates nothing and sets no instance IDs.
        /// </summary>
        internal void AllocateServiceResources(VirtualServiceInfo vs, RoleData role, bool validate, int moveToServer, ArrayList deadComponents)
		{
			ResellerConfigManager cm = AsResellerConfigManager();
			
			ServiceInfo svcInfo = cm.GetService(vs.VirtualService.ServiceID);
			
			//Get the backend plugin handler for this service.
			ServiceBackendPlugin.IService svcPlugin = SvcManager.GetService(svcInfo);

			ResourceQuotaData[] quotaData;
			// MapQuota runs under the service account, and disposing the context undoes the
			// impersonation before the later steps run.
			using(WindowsImpersonationContext serviceAct = ImpersonateServiceAcct())
			{
				quotaData = svcPlugin.MapQuota(vs, validate);
			}
            if (deadComponents != null)
                updateQuotasWithDeadComponents(quotaData, svcInfo, vs, deadComponents);
			Minonex.ResourceManager.Pool pool = new Minonex.ResourceManager.Pool(vs.VirtualService.PoolID);
			int[] preferredList = null;

            // Only the quota group of quotaData[0] is unallocated, so the mapped quota array must
            // not be empty on this path.
            if (moveToServer > 0)
            {
                // when moving a service, unallocate the resources already allocated
                // before trying to allocate the capacity from the requested server
                rm.UnallocateCapacity(role, new QuotaGroupData(quotaData[0].quotaGroupId));

                preferredList = new int[] { moveToServer };
            }
			// pick the resource for the service
			else if(svcPlugin.SelectResource == true)
			{
				// Every allocatable resource in the pool is turned into ResourceDetails and
				// offered to the plugin. The ids it returns, in its order, become the preferred
				// list; when SelectResource is false, preferredList stays null.
				Minonex.ResourceManager.ResourceNQuotas[] resNQuotas =
					rm.ListAllocatableResources(null, pool, quotaData);
				ResourceDetails[] resrcs = new ResourceDetails[resNQuotas.Length];
				for(int i=0; i<resNQuotas.Length; i++)
				{
					resrcs[i] = this.GetResourceDetails(resNQuotas[i].resource,
														resNQuotas[i].quotas);
				}

				ResourceDetails[] returnedResrcs = svcPlugin.PickResource(resrcs);

				preferredList = new int[returnedResrcs.Length];
				for(int i=0; i<returnedResrcs.Length; i++)	
				{
					preferredList[i] = (int)returnedResrcs[i].Resource.id;
				}
			}

			// Allocate the resources/capacities from those available in
			// the pool: create capacity entries as a result.
			if(moveToServer >= 0)
			{
				// get a list of components which should not get a new instance passed to resource manager
				ArrayList idleResources = new ArrayList();
				foreach(ServiceComponentData scd in svcInfo.ServiceComponents)
				{
					// isFound stays true when no quota matches the component's InstanceQuotaTypeID
					// and turns false on a match. A matching finite quota with limit 0 leaves
					// isExtra false; any other match sets that quota's usage to 1.
					bool isExtra = true;
                    bool isFound = true;
					foreach(Minonex.ResourceManager.ResourceQuotaData quota in quotaData)
					{
						if (String.Compare(quota.quotaTypeId, scd.InstanceQuotaTypeID, true) == 0)
                        {
                            isFound = false;
                            if (quota.isFinite && quota.limit.Equals(0))
                            {
                                isExtra = false;
                                break;
                            }
                            quota.usage = 1;
                            break;
                        }
					}
                    if (!isFound)
                    {
                        // Outside APPLIANCE_MODE, a matched component without a finite zero limit
                        // has its Status 0 instances listed. Their resource IDs, without
                        // duplicates, become the idle list; for example, instances on resources 5,
                        // 5 and 7 give [5, 7].
                        if (isExtra && !Constants.APPLIANCE_MODE)
                        {
                            SearchObject so = new SearchObject();
                            so.AddComparison("ServiceComponentID", scd.ServiceComponentID.ID);
                            so.AddComparison("Status", 0);
                            ServiceComponentInstanceData[] sciArr = cm.ListServiceComponentInstances(so);
                            foreach (ServiceComponentInstanceData sci in sciArr)
                            {
                                if (!idleResources.Contains(sci.ResourceID))
                                    idleResources.Add(sci.ResourceID);
                            }
                        }
                    }
				}
				// preferredList may be null here, and the idle IDs are converted to int[] through
				// ToArray(typeof(int)).
				CapacityData[] capacityAllocations =
					rm.AllocateCapacities(pool, role, quotaData, preferredList, (int[])idleResources.ToArray(typeof(int)));

                // finally, locate service component instances object for each service component
                foreach (VirtualServiceComponentData vscd in vs.VirtualServiceComponents)
                    vscd.ServiceComponentInstanceID = 
                        FindServiceComponentInstance(cm, capacityAllocations, vscd.ServiceComponentID, rm);
			}
		}
	}
#endregion

}
