/*
 * Creates, updates, deletes, suspends and resumes resellers, and builds default plan templates for
 * them. Each change touches up to three stores: the login directory behind loginContext, the
 * resource manager rm (roles, quota groups), and the config manager returned by
 * AsResellerConfigManager. The methods order the transactions of these stores so that a failure
 * can be rolled back or undone. Creation and deletion fire pre and post trigger events through
 * TriggerManager and end by sending a template notification to the reseller's contacts.
 * DeleteReseller calls itself for sub-resellers, and it removes sites and sub-resellers before the
 * reseller itself.
 */
using System;
using System.Xml.Schema;
using System.Security.Principal;
 
using System.Collections;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

using Minonex.Lib.Backend;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;

using Minonex.WVH;

namespace Minonex.ProvEngine {
    public partial class MinonexProvengine : IProvEngine, IProvEngineInvoker, IDisposable
    {
    /// <summary>
    /// Updates a reseller's record and its service list. When data is null, the stored record is
    /// loaded and written back, so only the service changes take effect. Added services are
    /// attached to the reseller's role. For each removed service, every one of its quota groups is
    /// deleted from the role.
    /// </summary>
    internal void _setResellerInfo(OUKey reseller, ResellerData data,
                                   CreateResellerServiceInfo[] newServices, ResellerServiceKey[] removeServices,
                                   string description) {
      ResellerConfigManager cm = AsResellerConfigManager();
      Minonex.ResourceManager.RoleData rd = _getRole(reseller);
      if(data==null) {
        UpdateMode mode = UpdateMode.UseCommitTransactions;
        data = cm.GetReseller(reseller, false, out mode);
      }

      // When data was null, Name comes from the loaded record, so the description still names the
      // reseller.
      ActionLog.ResetMainActionDescription(description, new string[] { data.Name } );

      // Both transactions are opened before any change, and any exception up to the commits rolls
      // both back and rethrows.
      rm.BeginTransaction();
      cm.BeginTransaction();

      try {
        if((newServices!=null) && (newServices.Length>0)) {
          ActionLog.Info(_("MSGID_1755098E"));
          AddResellerServices(newServices,rd);
        } else {
          // Null or empty lists become empty arrays, so SetReseller always gets non-null arrays
          // for additions and removals.
          newServices = new CreateResellerServiceInfo[] {};
        }

        if((removeServices!=null) && (removeServices.Length > 0)) {
          ActionLog.Info(_("MSGID_35B2523"));
          // The top role is locked only when services are being removed, before any quota group
          // leaves the reseller's role.
          rm.LockTopRole();
          foreach(ResellerServiceKey resellerServiceKey in removeServices) {
            // The reseller-scoped key is mapped to a service key so that the service's quota
            // groups can be read.
            ServiceInfo serviceInfo = cm.GetService(cm.MapResellerServiceKey(resellerServiceKey));
            foreach(QuotaGroupDetails details in serviceInfo.QuotaGroups) {
              try {
                rm.DeleteRoleQuotaGroupItems(rd,details.quotaGroup);
              } catch(Minonex.ResourceManager.QuotaGroupNotRemovableFromPoolException e) {
                // A quota group that the resource manager refuses to remove aborts the whole
                // update, and the rollback below undoes the earlier changes.
                throw new UnableToRemoveResellerServiceOUHasQuotaException(serviceInfo.Service.Name, e);
              }
            }
          }
        } else {
          removeServices = new ResellerServiceKey[] {};
        }

        ActionLog.Info(_("MSGID_146144E1"));
        // The third argument is always empty here; only the added and removed service lists carry
        // changes.
        cm.SetReseller(reseller, data,
          new ResellerServiceInfo[] {},
          newServices,
          removeServices);

        ActionLog.Info(_("MSGID_11"));
        rm.CommitTransaction(true);
        cm.CommitTransaction();
      } catch {
        rm.RollbackTransaction(true);
        cm.RollbackTransaction();
        throw;
      }
    }

        /// <summary>
        /// Creates a reseller in stages: a login via loginContext, then a role and services in rm,
        /// then the reseller record and admin user in cm. It returns the new key. gotLogin,
        /// gotSQLConfig and gotConfig mark a stage as begun, and gotResellerAction and gotReseller
        /// mark its transaction as committed. The final catch uses these flags to undo exactly the
        /// stages that ran.
        /// </summary>
        [ActionLog("MSGID_1DC9341D")]
        public OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo) {
          ResellerConfigManager cm;
          bool gotLogin = false;
          bool gotConfig = false;
          bool gotSQLConfig = false, gotResellerAction = false, gotReseller = false;
          string resellerName;
          OUKey resellerKey;


          _ensure_user_fullname(userInfo);

          EnsureListeners();
          Validator.Validate(resellerInfo);
          Validator.Validate(userInfo);
 

      // Outside appliance mode, ShortName is forced to equal Name. The role, login and cleanup all
      // key on ShortName.
      if(!Constants.APPLIANCE_MODE) {
        resellerInfo.Reseller.ShortName = resellerInfo.Reseller.Name;
      }

      resellerName = resellerInfo.Reseller.ShortName;


          cm = AsResellerConfigManager();

          // The role is only built here. The catch below deletes whatever this variable holds once
          // AddRole has replaced it with the stored role.
          Minonex.ResourceManager.RoleData role = new Minonex.ResourceManager.RoleData();
          role.name = resellerName;
          role.roleTypeData = rm.GetRoleTypeByName("reseller");

          ActionLog.ResetMainActionDescription(_("MSGID_7E409E5"), resellerName );

          ActionLog.Info(_("MSGID_15B26867"));
      // A missing pre-provision trigger only logs a warning. Any other trigger failure escapes
      // before anything is created, outside the cleanup try.
      try {
        using (PluginImpersonation pi = new PluginImpersonation()) {
          ITriggerManager tm = TriggerManager.getInstance();
          tm.invoke(new TriggerEvent("PreProvisionResellerEvent"),
            this, new TriggerEventArgs(new Object[] {resellerInfo}));
        }
      }catch (TriggerNotFoundException te) {
        ActionLog.Warn(te.ToString());
      }catch (Exception) {
        throw;
      }

        try {
          try {
            if(Constants.UNIFY_MODE) {
              ActionLog.Info(_("MSGID_330212E5"));
            }
            // gotLogin is passed by ref so loginContext can report that it created the login even
            // if it then throws. The outer catch removes the login in that case.
            resellerInfo.Reseller.ADPath = loginContext.AddReseller(
              resellerName,
              userInfo,
              ref gotLogin
            );
          } catch (ObjectAlreadyExistsException) {
            if (gotLogin) {
              throw new ResellerAlreadyExistsException(resellerName);
            } else {
              throw new ResellerAlreadyExistsException(resellerName);
            }

          } catch (System.Runtime.InteropServices.COMException ex) {
            // The mask 0xffff0000 is a uint, so the & is computed as long. A negative HRESULT
            // still compares correctly against 0x80070000.
            int errCode = ex.ErrorCode;
            bool cleanLogin = false;
            // Example: ErrorCode 0x80070056 keeps 0x80070000 after masking, and its low word 0x56
            // is 86, so the half-made login is removed.
            if ((errCode & 0xffff0000) == 0x80070000) {
              long code = (errCode & 0xffff);
              if (code == 86) {
                cleanLogin = true;
              }
              if (code == 2245) {
                cleanLogin = true;
              }
            }
            if (cleanLogin) {
              // Removal is best effort; its own failure is ignored and the COM error is rethrown.
              try {
                loginContext.RemoveReseller(resellerName);
              } catch {
              }
            }
            throw ex;
          }

          // Role work runs in its own rm transaction and commits before cm is touched. After that
          // commit, the role can only be undone with DeleteRole.
          rm.BeginTransaction();
          gotSQLConfig = true;
          rm.LockTopRole();
          role = rm.AddRole(role);
          rm.SetupSystemCapacityForRole(role);
          // The new role's id goes into the record that cm.AddReseller stores next.
          resellerInfo.Reseller.RoleID = (int) role.id;

          ActionLog.Info(_("MSGID_2F2A21AB"));
          AddResellerServices( resellerInfo.Services, role);
          rm.CommitTransaction(true);
          gotResellerAction = true;

          cm.BeginTransaction();
          // gotConfig is set right after BeginTransaction, so a failure before the commit rolls
          // back this cm transaction.
          gotConfig = true;

          ActionLog.Info(_("MSGID_3B73AC6B"));
          try {
            resellerKey = cm.AddReseller(resellerInfo);
          } catch(DBDuplicateKeyException e) {
            // The flag is cleared because the transaction is rolled back right here; the outer
            // catch must not roll it back again. That catch still deletes the role and the login.
            gotConfig = false;
            cm.RollbackTransaction();
            throw new DuplicateResellerException(resellerInfo.Reseller.Name,e);
          }

          // The initial user becomes a persistent admin of the reseller. EPassword holds
          // Util.SimpleEncrypt of the password with USERPWD_KEY, while Password stays set for the
          // notification below.
          userInfo.IsAdmin = true;
          userInfo.IsPersistent = true;
          userInfo.EPassword = Util.SimpleEncrypt(userInfo.Password, Util.USERPWD_KEY);

          ActionLog.Info(_("MSGID_32C7DDBC"));
          cm.AddUser(resellerInfo.Reseller.OUID, new UserInfo(userInfo));

          cm.CommitTransaction();

          // From here on the record is committed, so cleanup must call RemoveReseller instead of
          // rolling back.
          gotReseller = true;

          ActionLog.Info(_("MSGID_31D02264"));

          ActionLog.Info(_("MSGID_3247CF2E"));
          // The reseller's contact email is saved as the "alerts" entry of its Settings config.
          Hashtable eData = new Hashtable();
          eData.Add("alerts", resellerInfo.Reseller.ContactEmail);
          cm.SetConfigData(resellerInfo.Reseller.OUID, "Settings", "None", eData);

          ActionLog.Info(_("MSGID_261D7774"));

          // A failure while building or adding the default site plan only logs a warning; the
          // reseller is still created.
          if(Constants.APPLIANCE_MODE) {
            try {
              PlanDefInfo pdi = _PrepareDefaultSitePlanDefInfo(resellerInfo, cm);
              cm.AddSitePlan((SitePlanInfo)pdi);

              ActionLog.Info(_("MSGID_112CC61C"));
            } catch(Exception e) {
              ActionLog.Warn(_("MSGID_3264AE28"), new string[] {e.Message});
            }
          }

          ActionLog.Info(_("MSGID_C1C5F73"), new string[] {userInfo.Email });

          //send email to the conctacts
          Hashtable hash = new Hashtable();
          OUData myOU = cm.getCurrentOU();

          // Recipients are joined with ";". With ContactEmail "a" and user email "b", To is "a;b".
          // With an empty ContactEmail, To is just "b".
          string To = resellerInfo.Reseller.ContactEmail;
          if(userInfo.Email != "") {
            if(To != "") {
              To += ";";
            }
            To += userInfo.Email;
          }

          hash.Add ("To", To);
          hash.Add ("CC", myOU.ContactEmail);
          hash.Add ("Subject", "New Reseller Account");
          hash.Add ("Login", userInfo.UserName);
          hash.Add ("Password", userInfo.Password);
          hash.Add ("NewResellerName", resellerInfo.Reseller.DisplayName);
          hash.Add ("MyOrg", myOU.DisplayName + "(" + myOU.Name + ")");

          ActionLog.Info(_("MSGID_258D93C8"));

          if (Constants.APPLIANCE_MODE)
          {
            // Appliance mode lists a single http URL built from the registry FQDN. Otherwise
            // TemplateLib builds the server list.
            hash.Add ("CPServers", "http://" + GetCPServerFQDN() + "\r\n");
          } else
          {
            hash.Add ("CPServers", TemplateLib.CPServersList(cm,"\r\n"));
          }

          // Any post-provision trigger failure other than a missing trigger reaches the outer
          // catch, which undoes the already committed reseller.
          try {
            using (PluginImpersonation pi = new PluginImpersonation()) {
              ITriggerManager tm = TriggerManager.getInstance();
              tm.invoke(new TriggerEvent("PostProvisionResellerEvent"),
                this, new TriggerEventArgs(new Object[] {resellerInfo}));
            }
          }catch (TriggerNotFoundException te) {
            ActionLog.Warn(te.ToString());
          }catch (Exception) {
            throw;
          }
          ActionLog.Info(_("MSGID_375A12AE"),
                                  new string[] {userInfo.Email });
              // The "add_reseller" template is sent under the current OU's id, with the hash
              // entries as its fields.
              TemplateLib.Notify(cm, myOU.OUID.ID, "add_reseller", hash);

              return resellerKey;
        } catch (Exception e) {
          // Cleanup undoes each stage in creation order: role, then config, then login. A failing
          // step is recorded with AddWarning on the wrapper from SDPException.Wrap, and the
          // remaining steps still run.
          ActionLog.Err(_("MSGID_B487F39"));
          SDPException exception = SDPException.Wrap(e);
          try{
            if(gotSQLConfig) {
              try{
                // A committed role must be deleted, while an uncommitted one is discarded by
                // rolling back the open rm transaction.
                if(gotResellerAction) {
                  rm.DeleteRole(role);
                } else {
                  rm.RollbackTransaction(true);
                }
              }catch(Exception f) {
                exception.AddWarning(f);
              }
            }

            if(gotConfig) {
              try{
                if(gotReseller) {
                  // The reseller is removed by its ShortName, the same name that the login was
                  // created under.
                  cm.RemoveReseller(new OUKey(resellerInfo.Reseller.ShortName));
                } else {
                  cm.RollbackTransaction();
                }
              }catch(Exception f) {
                exception.AddWarning(f);
              }
            }

            if(gotLogin) {
              try{
                loginContext.RemoveReseller(resellerInfo.Reseller.ShortName);
              }catch(Exception f) {
                exception.AddWarning(f);
              }
            }
          }catch {
          }

          // The exception caught by this handler is rethrown, not the wrapper.
          throw;
        }
      }

    /// <summary>
    /// Builds the "Default Template" site plan for a new reseller, with one service config per
    /// requested service. Each config copies the service-component data of every component except
    /// those named "powertools" and "ignite".
    /// </summary>
    private PlanDefInfo _PrepareDefaultSitePlanDefInfo(CreateResellerInfo resellerInfo, ResellerConfigManager cm) {
      PlanDefInfo pdi = Activator.CreateInstance(typeof(SitePlanInfo)) as PlanDefInfo;
      pdi.Plan.OUID = resellerInfo.Reseller.OUID;
      pdi.Plan.Name = "Default Template";
      pdi.Plan.Description = "This is a default template.";
      pdi.Plan.Enabled = true;
      int j=0;

      // The outer index j and this array are sized by the number of requested services.
      pdi.ServicePlanConfigs = new ServicePlanConfigInfo[resellerInfo.Services.Length];
      foreach(CreateResellerServiceInfo si in resellerInfo.Services) {
        int i=0;
        ServicePlanConfigInfo spci = new ServicePlanConfigInfo();
        spci.ServicePlanConfig.ServiceID = si.Service;
        spci.ServicePlanConfig.config = new EDictionary();

        // The first pass only detects whether any component of this service is named "ignite".
        bool noMailstyleXPowertools = false;
        foreach(CreateResellerServiceComponentInfo servCompType in si.ServiceComponents) {
          ServiceComponentData serviceComponentData =
            cm.GetServiceComponent(servCompType.ServiceComponent);

          if(serviceComponentData.ComponentName == "ignite") {
            noMailstyleXPowertools = true;
          }
        }

        ServiceComponentPlanConfigData[] sps;
        // The array size assumes each service has exactly one "powertools" component and at most
        // one "ignite". Example: 5 components including both gives 3 slots; 4 components with only
        // "powertools" gives 3 slots.
        if(noMailstyleXPowertools) {
          sps = new ServiceComponentPlanConfigData[si.ServiceComponents.Length - 2];
        } else {
          sps = new ServiceComponentPlanConfigData[si.ServiceComponents.Length - 1];
        }

        foreach(CreateResellerServiceComponentInfo servCompType in si.ServiceComponents) {
          ServiceComponentData serviceComponentData =
            cm.GetServiceComponent(servCompType.ServiceComponent);
          // Skipped components take no slot, so the sizing above must match the number skipped.
          if(serviceComponentData.ComponentName == "powertools" || serviceComponentData.ComponentName == "ignite")
            continue;

          ServiceComponentPlanConfigData spc = new ServiceComponentPlanConfigData();


          spc.ServiceComponentID = serviceComponentData.ComponentID;
          spc.Name = serviceComponentData.ComponentName;
          spc.Version = serviceComponentData.ComponentVersion;
          spc.PlanName = "Default Template";
          // This overwrites the ComponentID assigned above, so ServiceComponentID ends up holding
          // serviceComponentData.ServiceComponentID.
          spc.ServiceComponentID = serviceComponentData.ServiceComponentID;
          spc.ServiceID = serviceComponentData.ServiceID;
          spc.ServiceName = serviceComponentData.ServiceName;
          spc.ServiceVersion = serviceComponentData.ServiceVersion;
          spc.config = serviceComponentData.config;

          // i restarts at 0 for each service, so slots fill from the start of each service's own
          // array.
          sps[i++] = spc;
        }

        spci.ServiceComponentPlanConfigs = sps;
        pdi.ServiceList[j++] = spci;
      }

      return pdi;
    }

    /// <summary>
    /// Builds a "Default user template" plan from a site's virtual services. Each virtual service
    /// component is copied from its service-component data, with no components excluded.
    /// </summary>
    private PlanDefInfo _PrepareDefaultUserPlanDefInfo(SiteInfo siteInfo, ResellerConfigManager cm) {
      PlanDefInfo pdi = Activator.CreateInstance(typeof(UserPlanInfo)) as PlanDefInfo;
      pdi.Plan.OUID = siteInfo.Site.OUID;
      pdi.Plan.Name = "Default user template";
      pdi.Plan.Description = "This is a default user template.";
      pdi.Plan.Enabled = true;
      int j=0;

      pdi.ServicePlanConfigs = new ServicePlanConfigInfo[siteInfo.Services.Length];
      foreach(VirtualServiceInfo vsi in siteInfo.Services) {
        int i=0;
        ServicePlanConfigInfo spci = new ServicePlanConfigInfo();
        spci.ServicePlanConfig.ServiceID = vsi.VirtualService.ServiceID;

        // Sized to the full component count, because this loop skips nothing.
        ServiceComponentPlanConfigData[] sps = new ServiceComponentPlanConfigData[vsi.VirtualServiceComponents.Length];
        foreach(VirtualServiceComponentData vscd in vsi.VirtualServiceComponents) {
          ServiceComponentData serviceComponentData =
            cm.GetServiceComponent(vscd.ServiceComponentID);

          ServiceComponentPlanConfigData spc = new ServiceComponentPlanConfigData();
          spc.ServiceComponentID = serviceComponentData.ComponentID;
          spc.Name = serviceComponentData.ComponentName;
          spc.Version = serviceComponentData.ComponentVersion;
          spc.PlanName = "Default user template";
          spc.ServiceComponentID = serviceComponentData.ServiceComponentID;
          spc.ServiceID = serviceComponentData.ServiceID;
          spc.ServiceName = serviceComponentData.ServiceName;
          spc.ServiceVersion = serviceComponentData.ServiceVersion;
          spc.config = serviceComponentData.config;

          sps[i++] = spc;
        }

        spci.ServiceComponentPlanConfigs = sps;
        pdi.ServiceList[j++] = spci;
      }

      return pdi;
    }

    /** 
     * Get the FQDN of the control panel server.
     */
    private string GetCPServerFQDN() {
      // Reads ServerFQDN under HKLM from the product's registry key.
      string retValue = RegistryManager.GetValue(
            Microsoft.Win32.Registry.LocalMachine,
            @"SOFTWARE\Minonex\WEBppliance\", "ServerFQDN");

      // Trim drops double-quote characters at both ends, so a value stored in quotes comes back
      // bare.
      char[] charsToTrim = { '"' };
      return retValue.Trim(charsToTrim);
    }

    /// <summary>
    /// Joins the emails of the OU's listed users with ";". For users with "a" and "b", it returns
    /// "a;b".
    /// </summary>
    private string GetExternalContactEmails(OUKey ou) {
      string retvalue = "";
      // Any exception ends the listing and returns the addresses collected so far, possibly "".
      try {
        ResellerConfigManager cm = AsResellerConfigManager();
        UserInfoList results = cm.ListUsers(null, true, ou, false);
        foreach( UserInfo ui  in results.users ) {
          if (retvalue != "")
          {
            retvalue += ";";
          }
          retvalue += ui.User.Email;
        }
      } catch {
      }
      return retvalue;
    }

        /// <summary>
        /// Deletes a reseller in a fixed order. First its sites are deleted under the reseller's
        /// role, then each direct sub-reseller recursively. Only then are its login, config record
        /// and role removed in one transaction, followed by the notification. forced is passed down
        /// to every nested DeleteSite and DeleteReseller.
        /// </summary>
        [ActionLog("MSGID_26EE8C6C")]
        public void DeleteReseller(OUKey resellerKey, bool forced) {

            EnsureListeners();

            LocalLog.Info("Deleting reseller: "+resellerKey+" forced = "+forced);

            ResellerConfigManager cm = AsResellerConfigManager();

            bool transActive = false;
            bool success = false;

            SearchObject so = new SearchObject();
            ResellerInfo  si = GetResellerInfo(resellerKey);

            string  sExternalContactEmails = "";
            // Contact addresses are gathered before any deletion starts, for the final
            // notification.
            sExternalContactEmails = GetExternalContactEmails(si.Reseller.OUID);

            ActionLog.ResetMainActionDescription(_("MSGID_1FE73BBA"), new string[] { si.Reseller.Name });

    // Only direct children of type Reseller match. Deeper levels are handled by the recursive
    // calls below.
    so.AddComparison("ParentOUID",si.Reseller.OUID.ID);
            so.AddComparison("Type", "Reseller");
      
            ActionLog.Info(_("MSGID_11B08E57"));
            ResellerDataList sdl = cm.ListSubResellers(so);

            ResellerData[] sds = sdl.resellers;

            SiteDataList siList = cm.ListSiteData(null,resellerKey);

            bool bSiteSubReseller = true;
            string errorMessage = "";

            //delete all sites. 
            ActionLog.BeginAction(LogLevel.Verbose, _("MSGID_21A898B1"));
            // The current role is switched to the reseller's role while its sites are deleted,
            // then set back at tmpRole after both loops.
            Role tmpRole = rm.CurrentRole;
            try {

              rm.CurrentRole = new Role(si.Reseller.RoleID);

              foreach(SiteData site in siList.sites) {

                LogLevel logLvl = LogLevel.Verbose;
                ActionLog.BeginAction(logLvl, _("MSGID_2CCAE8C1"), new string[] {site.Name});
                try {
                  DeleteSite(site.OUID, forced);

                } catch (CannotAccessServicesException except) {
                  // A CannotAccessServicesException does not stop the loop. The site id and
                  // message are appended to errorMessage, and the other sites are still tried.
                  bSiteSubReseller = false;
                  errorMessage += " Can't access services for site ID=" + site.OUID.ID.ToString() + "\r\n" + except.Message;
                  ;
                }
                catch(Exception ex)
                {
                  // Any other failure is logged and stops the whole deletion before the reseller
                  // itself is touched.
                  LocalLog.Error(ex.ToString());
                  throw ;
                }
                finally {
                  ActionLog.EndAction();
                }

              }
            } finally {
              ActionLog.EndAction();
            }


            //delete all reseller. 
      
      ActionLog.BeginAction(LogLevel.Verbose, _("MSGID_2E3D1C23"));
      try {
        foreach(ResellerData rd in sds) {

        LocalLog.Info("Deleting subreseller: "+rd.OUID);

          LogLevel logLvl = LogLevel.Verbose;
          ActionLog.BeginAction(logLvl, _("MSGID_2E83E3F3"), new string[] {rd.Name});
          try {
            // The recursive call deletes the sub-reseller's own sites and sub-resellers before
            // removing it.
            DeleteReseller(rd.OUID, forced);

          } catch (CannotAccessServicesException except) {
            bSiteSubReseller = false;
            errorMessage += " Can't access services for reseller ID=" + rd.OUID.ID.ToString() + "\r\n" + except.Message;
            ;
          }
          catch(Exception ex)
          {
            LocalLog.Error(ex.ToString());
            throw ;
          }
          finally {
            ActionLog.EndAction();
          }
        }
      } finally {
        ActionLog.EndAction();
      }

      // Collected access failures are raised together, so the reseller itself is kept while any of
      // its children remain.
      if(bSiteSubReseller==false) {
        throw new CannotAccessServicesException(new Exception(errorMessage));
      }

      rm.CurrentRole = tmpRole;
      try {
        BeginTransaction();
        transActive = true;
        // The OU is locked inside the transaction before the reseller record is read for the
        // triggers.
        cm.LockOU();
        UpdateMode mode = UpdateMode.UseCommitTransactions;
        ResellerData rdata = cm.GetReseller(resellerKey, true, out mode);

        if(Constants.UNIFY_MODE) {
          ActionLog.Info(_("MSGID_2029D2A8"));
        }
        ActionLog.Info("PreDeleteResellerEvent");

        try {
          using (PluginImpersonation pi = new PluginImpersonation()) {
            ITriggerManager tm = TriggerManager.getInstance();
            tm.invoke(new TriggerEvent("PreDeleteResellerEvent"),
              this, new TriggerEventArgs(new Object[] {rdata}));
          }
        }catch (TriggerNotFoundException te) {
          ActionLog.Warn(te.ToString());
        }catch (Exception) {
          throw;
        }

        // The login is removed by ShortName, then the config record, then the role. All three are
        // inside the transaction that CommitTransaction closes.
        loginContext.RemoveReseller(rdata.ShortName);

        Minonex.ResourceManager.RoleData roleData = _getRole(resellerKey);
        ActionLog.Info(_("MSGID_196AAF67"));
        cm.RemoveReseller(resellerKey);

        rm.DeleteRole(roleData);

        ActionLog.Info(_("MSGID_261D7774"));

        CommitTransaction();
        // success is set right after the commit, so a failure in the trigger or notification steps
        // does not try to roll back committed work.
        success = true;
        //send email to the conctacts
        string To = si.Reseller.ContactEmail;
        if(sExternalContactEmails != "") {
          if(To != "") {
            To += ";";
          }
          To += sExternalContactEmails;
        }
        Hashtable hash = new Hashtable();
        OUData ou = cm.GetOU(si.Reseller.ParentOUID);

        hash.Add ("To", To);
        hash.Add ("CC", ou.ContactEmail);
        // The "delete_reseller" template goes to the parent OU, with the parent's contact email as
        // CC.
        hash.Add ("ResellerName", si.Reseller.DisplayName);
        hash.Add ("MyOrg", ou.DisplayName + "(" + ou.Name + ")");

        ActionLog.Info("PostDeleteResellerEvent");
        try {
          using (PluginImpersonation pi = new PluginImpersonation()) {
            ITriggerManager tm = TriggerManager.getInstance();
            tm.invoke(new TriggerEvent("PostDeleteResellerEvent"),
              this, new TriggerEventArgs(new Object[] {rdata}));
          }
        }catch (TriggerNotFoundException te) {
          ActionLog.Warn(te.ToString());
        }catch (Exception) {
          throw;
        }

        ActionLog.Info(_("MSGID_13224A84"), new string[] {si.Reseller.ContactEmail});
        TemplateLib.Notify(cm, ou.OUID.ID, "delete_reseller", hash);
            } catch {
                // A rollback happens only when the transaction was opened and not yet committed.
                if(transActive && !success) {
                    RollbackTransaction();
                }
                throw;
            }

      // Recursive calls for sub-resellers set the main description to their own names, so it is
      // set back to this reseller here.
      ActionLog.ResetMainActionDescription(_("MSGID_1FE73BBA"), new string[] { si.Reseller.Name });
        }

        /// <summary>
        /// Suspends the reseller by calling SuspendResumeReseller with true. It first loads the
        /// reseller's name for the log description.
        /// </summary>
        [ActionLog("MSGID_10323F83")]
        public void SuspendReseller(OUKey resellerKey) {
            string resellerName = GetResellerName(resellerKey);

            ActionLog.ResetMainActionDescription(_("MSGID_137E7DF4"), new string[] {resellerName});
            ResellerConfigManager cm = AsResellerConfigManager();
            cm.SuspendResumeReseller(resellerKey, true);

        }

        /// <summary>
        /// Resumes the reseller by calling SuspendResumeReseller with false, the same call that
        /// suspends it with true.
        /// </summary>
        [ActionLog("MSGID_2B425B52")]
        public void ResumeReseller(OUKey resellerKey) {
            string resellerName = GetResellerName(resellerKey);

            ActionLog.ResetMainActionDescription(_("MSGID_2836D6F9"), new string[] {resellerName});
            ResellerConfigManager cm = AsResellerConfigManager();
            cm.SuspendResumeReseller(resellerKey, false);
        }

    /// <summary>
    /// Loads the reseller record only to return its Name. The value assigned to mode is replaced by
    /// the out parameter.
    /// </summary>
    internal string GetResellerName(OUKey resellerKey) {
      ResellerConfigManager cm = AsResellerConfigManager();
      UpdateMode  mode = new UpdateMode();
      mode = UpdateMode.UseCommitTransactions;
      ResellerData data = cm.GetReseller(resellerKey, false, out mode);

      return(data.Name);
    }

        /// <summary>
        /// Returns the config manager's reseller plan list filtered by the given search.
        /// </summary>
        [ActionLogVerbose("MSGID_1198CEAA")]
        public ResellerPlanInfoList GetResellerTemplateInfoList(SearchObject search) {
    ResellerConfigManager cm = AsResellerConfigManager();
    return cm.ListResellerPlans(search);
        }
    }
}
