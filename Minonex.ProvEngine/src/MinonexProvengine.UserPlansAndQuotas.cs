/*
 * Exposes the provisioning engine's operations for resuming a user, managing user plans, invoking
 * plugin methods at server, site, service, component and user level, and reading or changing
 * pools, quota groups and capacities. Most methods first obtain a configuration manager through
 * AsSiteConfigManager or AsResellerConfigManager, then delegate to cm, rm or SvcManager and report
 * progress through ActionLog. Site-scoped calls follow a fixed order: RequestID on the key,
 * LoadSite inside a using block, a status check, VerifyAccessible under PluginImpersonation, the
 * plugin invocation, then Save or Commit before the manager is disposed. Capacity methods turn
 * flat QuotaData rows from rm into per-service views by matching quota group and type ids without
 * regard to case.
 */
using System;
using System.Collections;
using System.Xml.Schema;
using System.Xml.Serialization;

using Minonex.ResourceManager;
using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;

using Minonex.WVH;
using ServiceBackendPlugin = Minonex.WVH.ServiceBackendPlugin;


namespace Minonex.ProvEngine
{
    public partial class MinonexProvengine
        : IProvEngine, IProvEngineInvoker, IDisposable
    {
        #region Service Methods

        #region ResumeUser

        /// <summary>
        /// Resumes a user. It loads the site and the user and refuses when the site manager is in
        /// Delete mode. It then resumes the user in both the user manager and cm and commits the
        /// site. Only after the commit are the user's login principals resumed, so a commit that
        /// throws leaves loginContext untouched.
        /// </summary>
        [ActionLog("MSGID_25EB2CD9")]
        public void ResumeUser(UserKey userKey)
        {
            // RequestID is called on the key before the site is loaded; every site-scoped method
            // below keeps this same order.
            cm.RequestID(userKey);
            // Only the call itself matters here; the returned manager is not kept, and the user is
            // loaded through cm instead.
            AsSiteConfigManager();

            // The using block disposes the site manager on every exit, including the exception
            // thrown for Delete mode.
            using (SiteManager sm
                = cm.LoadSite(new OUKey(userKey)))
            {
                UserManager um = cm.LoadUser(userKey, sm);
                ActionLog.ResetMainActionDescription(_("MSGID_A468546"),
                                                     um.userInfo.User.UserName);

                // Nothing has been changed yet when this exception is thrown, so a refused resume
                // needs no rollback.
                if (sm.mode == UpdateMode.Delete)
                {
                    throw new UserSuspendResumeForbiddenException();
                }

                // Resume
                um.Resume();
                cm.ResumeUser(userKey);

                // Save
                ActionLog.Info(_("MSGID_22415557"));
                // Commit persists the state changed by both um.Resume and cm.ResumeUser before the
                // principals are resumed.
                sm.Commit();

                // Resume users' principals
                ActionLog.Info(_("MSGID_2AA5E500"));
                loginContext.ResumeUser(um.userInfo.User);
            }
        }

        #endregion

        #region UserPlan Methods

        /// <summary>
        /// Passes the search straight to the site configuration manager and returns its plan list
        /// unchanged.
        /// </summary>
        [ActionLogVerbose("MSGID_18BF5262")]
        public UserPlanInfoList GetUserTemplateInfoList(SearchObject search)
        {
            SiteConfigManager sm = AsSiteConfigManager();
            return sm.ListUserPlans(search);
        }

        /// <summary>
        /// Validation runs before any manager call, so invalid input fails without touching
        /// configuration; the key of the newly added plan is returned.
        /// </summary>
        [ActionLog("MSGID_2C787CB6")]
        public PlanDefKey AddUserTemplate(UserPlanInfo info)
        {
            Validator.Validate(info);
            SiteConfigManager sm = AsSiteConfigManager();

            ActionLog.ResetMainActionDescription(_("MSGID_272B15A1"),
                                                 info.Plan.Name);
            return sm.AddUserPlan(info);
        }

        /// <summary>
        /// Removal goes through cm.RemovePlan rather than the site manager, and the key is not
        /// validated here; AsSiteConfigManager is still called first, as in the other plan methods.
        /// </summary>
        [ActionLog("MSGID_BD07855")]
        public void DeleteUserTemplate(PlanDefKey templateKey)
        {
            AsSiteConfigManager();
            ActionLog.Info(_("MSGID_AFF635D"));
            cm.RemovePlan(templateKey);
        }

        /// <summary>
        /// Validation runs in Modify mode, unlike the default mode used by AddUserTemplate.
        /// </summary>
        [ActionLog("MSGID_276727A1")]
        public void SetUserTemplateInfo(UserPlanInfo info)
        {
            Validator.Validate(info, UpdateMode.Modify);
            SiteConfigManager sm = AsSiteConfigManager();

            ActionLog.ResetMainActionDescription(_("MSGID_2C2EE9A4"),
                                                 info.Plan.Name);
            sm.SetUserPlan(info);
        }

        [ActionLogVerbose("Retrieving User Template")]
        public UserPlanInfo GetUserTemplateInfo(PlanDefKey plan)
        {
            SiteConfigManager sm = AsSiteConfigManager();
            return sm.GetUserPlan(plan);
        }

        #endregion

        #region Other Methods

        #region Invoke Methods

        /// <summary>
        /// Call a method for a service component located on a target server
        /// </summary>
        [ActionLog("MSGID_32DDC092")]
        public object InvokeSvcMethodOnServer(ResourceData resource,
                                              ServiceComponentKey scKey,
                                              string method,
                                              object[] args)
        {
            // Obtained before the branch because both the single-server path and the all-servers
            // path need it.
            ResellerConfigManager rcm = AsResellerConfigManager();

            // With a resource given, one instance key is built from the resource's root id and the
            // component's numeric id, and the plugin's return value is passed back to the caller.
            if (resource != null)
            {
                int metaID = _getRootResourceID(resource);
                ServiceComponentInstanceKey scik
                    = new ServiceComponentInstanceKey(metaID,
                                                      rcm.getID(scKey));

                return InvokeSvcMethodOnOneServer(scik, method, args);
            }

            // else invoke on all the leaves
            ServiceComponentInstanceData[] list
                = rcm.ListServiceComponentInstances(scKey);
            // Each instance is invoked inside its own log action; an exception from one server is
            // only logged, the loop moves on to the next, and the caller sees no error.
            foreach (ServiceComponentInstanceData scidata in list)
            {
                ActionLog.BeginAction(LogLevel.Info,
                                      _("MSGID_34D6FEA6"),
                                      scidata.ServerName);
                try
                {

                    InvokeSvcMethodOnOneServer(scidata.ServiceComponentInstanceID,
                                               method, args);
                }
                catch (Exception e)
                {
                    ActionLog.Err(_("MSGID_B3EB7D3"), e.Message);

                    // get the next server
                }
                finally
                {
                    // EndAction sits in finally so every BeginAction stays paired with an
                    // EndAction whether or not the invocation throws.
                    ActionLog.EndAction();
                }
            }

            // no return value for "all"
            return null;
        }


        /// <summary>
        /// Call a method for a service component located on a site
        /// </summary>
        [ActionLog("MSGID_36B805D9")]
        public object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc,
                                                        string method,
                                                        object[] args)
        {
            // The owning site is found by converting the component key to its virtual service key
            // and then to an OUKey.
            cm.RequestID(vsc);
            using (SiteManager sm
                = cm.LoadSite(new OUKey(new VirtualServiceKey(vsc))))
            {
                // The found component is cast to the virtual component interface; a component of
                // another type makes this cast throw InvalidCastException.
                ServiceBackendPlugin.IVirtualServiceComponent vscomp
                    = (ServiceBackendPlugin.IVirtualServiceComponent)(sm.FindComponent(vsc));
                // A disabled component is rejected before any access check or invocation takes
                // place.
                if (!vscomp.Data.CurrentStatus)
                {
                    throw new ServiceComponentDisabledException(vscomp.Data.DisplayName);
                }

                // The impersonation scope ends as soon as VerifyAccessible returns, so the
                // invocation below runs outside it.
                using (new PluginImpersonation())
                {
                    vscomp.VerifyAccessible();
                }

                ActionLog.ResetMainActionDescription(_("MSGID_35DE8F1C"),
                                                     method, vscomp.Name);
                // The site manager's mode is passed to the plugin, whereas the service and service
                // component calls pass UpdateMode.None.
                object value
                    = SvcManager.InvokeSvcMethod(vscomp, method, sm.mode, args);

                // Save runs only after a successful invocation; if the plugin throws, nothing is
                // saved and the using block still disposes the manager.
                sm.Save();

                return value;
            }
        }

        /// <summary>
        /// Invokes a plugin method on a whole service outside any site, so UpdateMode.None is
        /// passed and no site manager is saved.
        /// </summary>
        [ActionLog("MSGID_368CB762")]
        public object InvokeSvcMethodOnService(
            ServiceKey sKey, string method, object[] args)
        {
            ResellerConfigManager rcm = AsResellerConfigManager();

            ServiceInfo sInfo = rcm.GetService(sKey);

            // Test for disabled
            if (!sInfo.Service.ServiceStatus)
            {
                throw new ServiceDisabledException(sInfo.Service.DisplayName);
            }

            ActionLog.ResetMainActionDescription(_("MSGID_1FCCB0CC"),
                                                 method, sInfo.Name);

            ServiceBackendPlugin.IService service
                = SvcManager.GetService(sInfo);

            using (new PluginImpersonation())
            {
                service.VerifyAccessible();
            }

            // invoke the method on this service
            object value
                = SvcManager.InvokeSvcMethod(service, method,
                                             UpdateMode.None, args);

            // Only an admin identity writes the config object held in sInfo back through
            // SetServiceConfig; for any other role the call leaves stored configuration as it was.
            if (loginContext.Identity.role == LoginRole.Admin)
            {
                SetServiceConfig(sKey, sInfo.Service.config);
            }

            return value;
        }

        /// <summary>
        /// The component's parent service is looked up from scData.ServiceID so its status can be
        /// checked and its plugin passed when the component plugin is built.
        /// </summary>
        [ActionLog("MSGID_8BA3E2B")]
        public object InvokeSvcMethodOnServiceComponent(
            ServiceComponentKey scKey, string method, object[] args)
        {
            ResellerConfigManager rcm = AsResellerConfigManager();

            ServiceComponentData scData = rcm.GetServiceComponent(scKey);
            ServiceInfo sInfo = rcm.GetService(scData.ServiceID);

            // Test for disabled
            if (!sInfo.Service.ServiceStatus)
            {
                throw new ServiceDisabledException(sInfo.Service.DisplayName);
            }

            ActionLog.ResetMainActionDescription(_("MSGID_27E37C82"),
                                                 sInfo.Name, scData.Name);

            ServiceBackendPlugin.IServiceComponent svcComponent
                = SvcManager.GetServiceComponent(scData,
                                                 SvcManager.GetService(sInfo));

            using (new PluginImpersonation())
            {
                svcComponent.VerifyAccessible();
            }

            // invoke the method on this service component
            object value
                = SvcManager.InvokeSvcMethod(svcComponent, method,
                                             UpdateMode.None, args);


            // Unlike InvokeSvcMethodOnService, the component configuration is written back for
            // every caller, not only admins.
            SetServiceComponentConfig(scKey, scData.config);

            return value;
        }

        /// <summary>
        /// Call a method on a VirtualService
        /// </summary>
        [ActionLog("MSGID_26E8F5E9")]
        public object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey,
                                                      string method,
                                                      object[] args)
        {
            cm.RequestID(vsKey);
            using (SiteManager sm
                = cm.LoadSite(new OUKey(vsKey)))
            {
                // The virtual service is found in the loaded site; its CurrentStatus gates the
                // invocation exactly as in InvokeSvcMethodOnSite.
                ServiceBackendPlugin.IVirtualService vs = sm.FindService(vsKey);

                // Check that the service is enabled
                if (!vs.Data.CurrentStatus)
                {
                    throw new ServiceDisabledException(vs.Data.ServiceDisplayName);
                }

                using (new PluginImpersonation())
                {
                    vs.VerifyAccessible();
                }

                object value = SvcManager.InvokeSvcMethod(vs, method,
                                                          sm.mode, args);

                // Saving only after a successful invocation means a throwing plugin leaves the
                // site unsaved.
                sm.Save();

                return value;
            }
        }

        [ActionLog("MSGID_28BFBE81")]
        public object InvokeSvcMethodOnVirtualServiceComponentUser(
            VirtualServiceComponentUserKey vscuKey, string method, object[] args)
        {
            // The user component key is narrowed step by step: to its component, then its virtual
            // service to find the site, and separately to the virtual service user to load the
            // user.
            cm.RequestID(vscuKey);
            OUKey ok = new OUKey(
                new VirtualServiceKey(new VirtualServiceComponentKey(vscuKey)));

            using (SiteManager sm
                = cm.LoadSite(ok))
            {
                UserManager um = cm.LoadUser(
                    new UserKey(new VirtualServiceUserKey(vscuKey)), sm);
                // The component is looked up on the user manager, not the site manager, and cast
                // to the user component interface; a component of another type makes the cast
                // throw.
                ServiceBackendPlugin.IVirtualServiceComponentUser vscu
                    = (ServiceBackendPlugin.IVirtualServiceComponentUser)um.FindComponent(vscuKey);

                // Check that the component is enabled
                if (!vscu.Data.Status)
                {
                    throw new ServiceComponentDisabledException(vscu.Data.DisplayName);
                }

                using (new PluginImpersonation())
                {
                    vscu.VerifyAccessible();
                }

                object value = SvcManager.InvokeSvcMethod(vscu, method,
                                                          um.mode, args);

                // The user manager is saved, not the site manager, because the component was found
                // and invoked through the user.
                um.Save();

                return value;
            }
        }

        #endregion

        #region ResourceManager Methods

        #region QuotaManagement

        /// <summary>
        /// The return value of rm.GetResource is ignored, and the ids are read from the passed
        /// object afterwards. The root id is returned when set, otherwise the resource's own id.
        /// For example, id 12 with rootId 4 yields 4, and id 12 with a null rootId yields 12.
        /// </summary>
        private int _getRootResourceID(ResourceData resource)
        {
            rm.GetResource(resource);
            if (resource.rootId == null)
            {
                return (int)resource.id;
            }
            return (int)resource.rootId;
        }


        /// <summary>
        /// Builds a role whose only field set is its name, taken from the OU's ShortName.
        /// </summary>
        private RoleData _getRole(OUKey ou)
        {
            RoleData role = new RoleData();
            role.name = cm.GetOU(ou).ShortName;

            return role;
        }


        /// <summary>
        /// Keeps the requests whose quota group id equals qg's id, ignoring case, in their original
        /// order; an empty input or no match gives an empty array.
        /// </summary>
        private QuotaRequest[] _filterRequests(QuotaRequest[] quotaRequests,
                                               QuotaGroupData qg)
        {
            IList lst = new ArrayList();
            string qgID = rm.GetQuotaGroupId(qg);
            foreach (QuotaRequest qr in quotaRequests)
            {
                if (string.Compare(rm.GetQuotaGroupId(qr.quotaGroup), qgID, true)
                    == 0)
                {
                    lst.Add(qr);
                }
            }

            // The list was typed as IList, so it is cast back to ArrayList to use ToArray with the
            // element type.
            return (QuotaRequest[])((ArrayList)lst).ToArray(typeof(QuotaRequest));
        }

        /// <summary>
        /// Retrieve Allocatable Resources for a given Reseller and Service
        /// </summary>
        [ActionLogVerbose("Listing allocatable resources")]
        public ResourceDetails[] ListAllocatableResources(
            SearchObject so,
            PoolData pool,
            VirtualServiceInfo vsi)
        {
            ResellerConfigManager rcm = AsResellerConfigManager();

            ActionLog.Info(_("MSGID_2340FB3D"));
            ServiceInfo sinfo = rcm.GetService(vsi.VirtualService.ServiceID);
            ServiceBackendPlugin.IService serv = SvcManager.GetService(sinfo);

            // The service plugin maps the virtual service to the quota amounts it needs; these
            // amounts decide which resources rm returns as allocatable.
            ResourceQuotaData[] allocs = serv.MapQuota(vsi, true);

            ActionLog.Info(_("MSGID_298EF6A3"));
            ResourceNQuotas[] list
                = rm.ListAllocatableResources(null as SearchObject, pool, allocs);

            // check if all the serverIds in vsi's virtualServiceComponents
            // are present in the ResourceDetails[] we have got, do some filtering
            ResourceDetails[] result = new ResourceDetails[list.Length];

            // The result always has as many entries as rm returned. An entry becomes null when any
            // of its component instances matches a component of vsi by name and version,
            // case-sensitively, and has a false status. For example, a resource hosting a disabled
            // instance of a needed component and version yields null at its index, so callers must
            // expect null entries.
            for (int i = 0; i < list.Length; i++)
            {
                result[i] = GetResourceDetails(list[i].resource, list[i].quotas);
                foreach (ServiceComponentInstanceData rscid in result[i].ServiceComponents)
                {
                    for (int j = 0; j < vsi.VirtualServiceComponents.Length; j++)
                    {
                        string name
                            = vsi.VirtualServiceComponents[j].ComponentName;
                        string version
                            = vsi.VirtualServiceComponents[j].ComponentVersion;

                        if (rscid.Name.Equals(name)
                            && rscid.Version.Equals(version)
                            && !rscid.Status)
                        {
                            result[i] = null;
                        }
                    }
                }
            }


            return result;
        }


        /// <summary>
        /// Returns the isp resources that can be sold to resellers for a pool
        /// </summary>
        [ActionLogVerbose("Retrieving a list of Servers that can be sold")]
        public ResourceDataList ListDelegatableResources(SearchObject so,
                                                         QuotaGroupData qg,
                                                         PoolData pool)
        {
            return rm.ListDelegatableResources(so, qg, pool);
        }

        /// <summary>
        /// Gets a QuotaGroup based on the ID
        /// </summary>
        [ActionLogVerbose("Retrieving QuotaGroup information")]
        public QuotaGroupData GetQuotaGroup(QuotaGroupData qg)
        {
            return rm.GetQuotaGroup(qg);
        }

        /// <summary>
        /// Gets the QuotaGroups matching a search
        /// </summary>
        [ActionLogVerbose("Retrieving QuotaGroup list")]
        public QuotaGroupData[] ListQuotaGroups(SearchObject search)
        {
            return rm.ListQuotaGroups(search);
        }

        ///<summary>
        /// Gets all the QuotaTypes belonging to a certain QuotaGroup
        ///</summary>
        [ActionLogVerbose("Retrieving QuotaGroupQuotaType list")]
        public QuotaTypeData[] GetQuotaGroupQuotaTypes(QuotaGroupData quotaGroup)
        {
            return rm.GetQuotaGroupQuotaTypes(quotaGroup);
        }

        ///<summary>
        /// Gets a QuotaType given its shortName (id)
        ///</summary>
        [ActionLogVerbose("Retrieving QuotaType")]
        public QuotaTypeData GetQuotaType(QuotaTypeData qt)
        {
            return rm.GetQuotaType(qt);
        }

        ///<summary>
        /// Gets the QuotaTypes matching a search
        ///</summary>
        [ActionLogVerbose("Retrieving QuotaType list")]
        public QuotaTypeData[] ListQuotaTypes(SearchObject search)
        {
            return rm.ListQuotaTypes(search);
        }

        #endregion

        #region Capacity Information Methods

        [ActionLogVerbose("Retrieving RoleType list")]
        public Minonex.ResourceManager.RoleTypeData[] ListRoleTypes()
        {
            return rm.ListRoleTypes();
        }

        /// <summary>
        /// Distributes flat quota rows over the reseller's services in two passes. First it builds
        /// maps from each service id and each component id to the rows whose group and type match
        /// that service's quota groups or that component's quota types. Then it attaches those
        /// arrays to the reseller's service entries and drops any service where neither the service
        /// nor any of its components received quotas.
        /// </summary>
        internal ResellerServiceInfo[] GetResellerInfofromQuotas(QuotaData[] quotaDataList)
        {
            ResellerConfigManager rcm = AsResellerConfigManager();
            ServiceInfo[] services = rcm.ListServices();
            Hashtable serviceMap = new Hashtable();
            Hashtable serviceComponentMap = new Hashtable();

            foreach (ServiceInfo service in services)
            {
                ArrayList quotaList = new ArrayList();
                foreach (QuotaGroupDetails quotaGroup in service.QuotaGroups)
                {
                    foreach (QuotaTypeData quotaType in quotaGroup.quotaTypes)
                    {
                        foreach (QuotaData q in quotaDataList)
                        {
                            // Ids are compared without regard to case, and the break keeps only
                            // the first matching row for each quota type, so a duplicate row for
                            // the same group and type is ignored.
                            if (string.Compare(quotaGroup.quotaGroup.id, q.quotaGroupId, true) == 0 &&
                                string.Compare(quotaType.id, q.quotaTypeId, true) == 0)
                            {
                                quotaList.Add(q);
                                break;
                            }
                        }
                    }
                }
                if (quotaList.Count > 0)
                {
                    // Each array is sorted with QuotaDataComparer(true) before storing; when
                    // nothing matched, no entry is stored, so a later lookup for that id gets
                    // null.
                    quotaList.Sort(new QuotaDataComparer(true));
                    serviceMap[((Key)service.ServiceID).ID] = (QuotaData[])quotaList.ToArray(typeof(QuotaData));
                }

                foreach (ServiceComponentData serviceComp in service.ServiceComponents)
                {
                    ArrayList qList = new ArrayList();
                    foreach (QuotaTypeData qType in serviceComp.QuotaTypes)
                    {
                        foreach (QuotaData q in quotaDataList)
                        {
                            // Component rows are matched against the component's own QuotaGroupID
                            // rather than the service's groups.
                            if (string.Compare(serviceComp.QuotaGroupID, q.quotaGroupId, true) == 0 &&
                                string.Compare(qType.id, q.quotaTypeId, true) == 0)
                            {
                                qList.Add(q);
                                break;
                            }
                        }
                    }
                    if (qList.Count > 0)
                    {
                        qList.Sort(new QuotaDataComparer(true));
                        serviceComponentMap[((Key)serviceComp.ServiceComponentID).ID] = (QuotaData[])qList.ToArray(typeof(QuotaData));
                    }
                }
            }

            // The reseller's service entries are returned directly, with Quotas overwritten on
            // each entry and its components, set to null where no rows matched.
            ResellerInfo rInfo = rcm.GetExtendedReseller(null);

            ArrayList reslServices = new ArrayList();
            bool remove;
            foreach (ResellerServiceInfo rsInfo in rInfo.Services)
            {
                // A service is kept when it or at least one of its components got quotas. For
                // example, a service with no matching rows of its own but one component with two
                // matching rows is still returned.
                remove = true;
                rsInfo.Quotas = (QuotaData[])serviceMap[((Key)rsInfo.ServiceID).ID];
                if (rsInfo.Quotas != null)
                {
                    remove = false;
                }
                foreach (ResellerServiceComponentData rscInfo in rsInfo.ServiceComponents)
                {
                    rscInfo.Quotas = (QuotaData[])serviceComponentMap[((Key)rscInfo.ServiceComponentID).ID];
                    if (rscInfo.Quotas != null)
                    {
                        remove = false;
                    }
                }

                if (!remove)
                {
                    reslServices.Add(rsInfo);
                }
            }

            return (ResellerServiceInfo[])reslServices.ToArray(typeof(ResellerServiceInfo));
        }

        [ActionLogVerbose("Retrieving Capacity for the ISP or Reseller")]
        public ResellerServiceInfo[]
            GetResellerCapacity(OUKey ou, PoolData srcPool)
        {
            RoleData role;
            // A null ou passes a null role to rm; otherwise the role is built from the OU's
            // RoleID.
            if (ou == null)
            {
                role = null;
            }
            else
            {
                OUData data = cm.GetOU(ou);
                role = new RoleData(data.RoleID);
            }

            // Capacity for srcPool is read with the third argument false and then regrouped per
            // service by GetResellerInfofromQuotas.
            QuotaData[] quotas = rm.GetRoleCapacity(role, srcPool, false);

            return GetResellerInfofromQuotas(quotas);
        }

        /// <summary>
        /// Lists capacities for the role and pool and expands each into details. It keeps only the
        /// non-instance quotas whose group and type pair is among those declared by the site's
        /// services. A capacity left with no quota is dropped from the result.
        /// </summary>
        [ActionLogVerbose("Retrieving Capacity for the Organization")]
        public CapacityDetails[]
            GetSiteCapacity(OUKey ou, PoolData srcPool)
        {
            SiteConfigManager scm = AsSiteConfigManager();

            RoleData role;
            if (ou == null)
            {
                role = null;
            }
            else
            {
                OUData data = scm.GetOU(ou);
                role = new RoleData(data.RoleID);
            }

            CapacityData[] caps;

            // The list result is cast to CapacityDataList to read its items, and null is passed as
            // the first argument.
            caps = ((CapacityDataList)rm.ListCapacities(null,
                                                        role, srcPool)).items;

            CapacityDetails[] details = new CapacityDetails[caps.Length];

            for (int i = 0; i < details.Length; i++)
            {
                details[i] = GetCapacity(caps[i], true);
            }

            // collect the service quota types
            ServiceInfo[] sis = scm.ListServices();
            IDictionary serviceQuotaTypeMap = new Hashtable();

            foreach (ServiceInfo si in sis)
            {
                string qgshort = "";

                // the service level quotas
                foreach (QuotaGroupDetails qg in si.QuotaGroups)
                {
                    qgshort = qg.quotaGroup.id.ToString();
                    foreach (QuotaTypeData qt in qg.quotaTypes)
                    {
                        // Keys have the form group:type in lower case, so the later lookup ignores
                        // case; for group G1 and type QT the key is g1:qt. The map's values are
                        // only markers, because only Contains is ever used on it.
                        string qgqtkey = string.Format("{0}:{1}", qgshort,
                                                       qt.id).ToLower();
                        serviceQuotaTypeMap[qgqtkey] = true;
                    }
                }


                // the service instance level quotas
                foreach (ServiceComponentData si_sc in si.ServiceComponents)
                {
                    foreach (QuotaTypeData qt in si_sc.QuotaTypes)
                    {
                        string qgqtkey = string.Format("{0}:{1}",
                                                       qgshort,
                                                       qt.id).ToLower();
                        serviceQuotaTypeMap[qgqtkey] = true;
                    }
                }
            }

            ArrayList resultLst = new ArrayList();

            foreach (CapacityDetails cd in details)
            {
                ArrayList lst = new ArrayList();

                foreach (QuotaExtData ced in cd.CapacityQuotas)
                {
                    string qgqtkey = string.Format("{0}:{1}",
                                                   ced.QuotaData.quotaGroupId,
                                                   ced.QuotaData.quotaTypeId).ToLower();

                    // Instance quotas are always dropped, whatever their key.
                    if (!ced.IsInstanceQuota
                        && serviceQuotaTypeMap.Contains(qgqtkey))
                    {
                        lst.Add(ced);
                    }
                }

                // The details object is changed in place: its CapacityQuotas is replaced by the
                // filtered array before it is added to the result.
                if (lst.Count > 0)
                {
                    cd.CapacityQuotas = (QuotaExtData[])lst.ToArray(typeof(QuotaExtData));
                    resultLst.Add(cd);
                }
            }

            return (CapacityDetails[])resultLst.ToArray(typeof(CapacityDetails));
        }

        /// <summary>
        /// Same rm call as GetResellerUsageSummary: no pool, and the third argument true.
        /// </summary>
        private QuotaData[] GetRoleSystemCapacity(RoleData role)
        {
            return rm.GetRoleCapacity(role, null, true);
        }

        /// <summary>
        /// Copies the usage of two quota types, compared by lowercased id, into the "sites" and
        /// "resellers" entries. A key is absent when no row matches, and a later matching row
        /// overwrites an earlier one.
        /// </summary>
        [ActionLogVerbose("Retrieving summary usage information for a reseller")]
        public EDictionary GetResellerUsageSummary(OUKey ou)
        {
            RoleData role;

            if (ou == null)
            {
                role = null;
            }
            else
            {
                OUData data = cm.GetOU(ou);
                role = new RoleData(data.RoleID);
            }

            Hashtable usage = new Hashtable();

            QuotaData[] ql = rm.GetRoleCapacity(role, null, true);
            for (int i = 0; i < ql.Length; i++)
            {
                if (String.Equals(ql[i].quotaTypeId.ToLower(),
                                  "EE492E95-1EC9-4a90-8190-AD1069C303D1".ToLower()))
                {
                    // Usage is parsed from its string form, so a value that is not an integer, or
                    // one outside the Int32 range, throws.
                    usage["sites"] = Int32.Parse(ql[i].usage.ToString());
                }
                if (String.Equals(ql[i].quotaTypeId.ToLower(),
                                  "874F61AD-6CE0-4773-932D-01F50B0838BC".ToLower()))
                {
                    usage["resellers"] = Int32.Parse(ql[i].usage.ToString());
                }
            }

            return new EDictionary(usage);
        }

        [ActionLogVerbose("Retrieving Capacity for a Pool")]
        public ResellerServiceInfo[] GetPoolCapacity(PoolData pool)
        {
            // Sorting first means that, among duplicate rows for one group and type,
            // GetResellerInfofromQuotas keeps the one that comes first in comparer order.
            QuotaData[] quotas = rm.GetPoolCapacity(pool);
            Array.Sort(quotas, new QuotaDataComparer(true));
            return GetResellerInfofromQuotas(quotas);
        }

        #endregion

        #region Resource Management

        [ActionLogVerbose("Retrieving Resource Type list")]
        public ResourceTypeData[] ListResourceTypes()
        {
            return rm.ListResourceTypes();
        }

        [ActionLogVerbose("Retrieving Pool Information")]
        public PoolData GetPool(PoolData pool)
        {
            return rm.GetPool(pool);
        }

        [ActionLogVerbose("Retrieving a list of Pools")]
        public PoolDataList ListPools(SearchObject search)
        {
            return rm.ListPools(search);
        }

        /// <summary>
        /// Validation runs before logging and before rm is called, so an invalid pool fails without
        /// being added.
        /// </summary>
        [ActionLog("MSGID_4068228")]
        public PoolData AddPool(PoolData pool)
        {
            Validator.Validate(pool);

            ActionLog.ResetMainActionDescription(_("MSGID_148A3F4C"),
                                                 pool.name);

            return rm.AddPool(pool);
        }

        /// <summary>
        /// The stored pool is read first so the log shows its current name, which can differ from
        /// the name carried in the update.
        /// </summary>
        [ActionLog("MSGID_242FDD9B")]
        public PoolData UpdatePool(PoolData pool)
        {
            Validator.Validate(pool, UpdateMode.Modify);
            PoolData poolData = rm.GetPool(pool);

            ActionLog.ResetMainActionDescription(_("MSGID_17FE89BD"),
                                                 poolData.name);

            return rm.UpdatePool(pool);
        }

        /// <summary>
        /// The pool is fetched before deletion only to log its name; no validation is done.
        /// </summary>
        [ActionLog("MSGID_328DA89")]
        public void DeletePool(PoolData pool)
        {
            PoolData poolData = rm.GetPool(pool);

            ActionLog.ResetMainActionDescription(_("MSGID_2C44554"),
                                                 poolData.name);

            rm.DeletePool(pool);
        }

        #endregion

        #endregion


        #endregion

        #endregion
    }
}
