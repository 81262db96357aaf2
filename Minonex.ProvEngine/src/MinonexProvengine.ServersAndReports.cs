/*
 * Gathers usage reports and administers platform servers for the engine. Bandwidth is summed over
 * a reseller's own sites and, recursively, over every sub-reseller. Email templates and action-log
 * queries are limited to the working OU, and the action log also takes in the OUs above it up to
 * the real OU. Server resume, suspend, delete and reboot combine database changes with service
 * control run under the impersonated service account. Reseller and site CSV reports are built in
 * OUID-ordered pages of 100, then stored through cm so later calls can return the cached text.
 */
using System;
using System.Collections;
using System.Security.Principal;
using System.ComponentModel;

using Minonex;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Security.Cryptography;

using ServiceManager =  Minonex.Lib.Backend.ServiceManager;


namespace Minonex.ProvEngine
{
    /// <summary>
    /// Implementing all common methods of Minonex Provisioning Engine
    /// </summary>
    public partial class MinonexProvengine: IProvEngine, IProvEngineInvoker, IDisposable
    {		
        #region Reports

        #region Bandwidth
        /// <summary>
        /// Returns the bandwidth totals for one reseller's whole subtree; a null reseller means the
        /// current reseller. Each usage result is merged into retHT by _AggregateBandwidth, so the
        /// same table collects sites, components and child resellers.
        /// </summary>
        private Hashtable _GetResellerBandwidth(ResellerData r, DateTime fromDate, DateTime toDate)
        {
            ResellerConfigManager rscm = AsResellerConfigManager();
            ResellerData rs;
            if (r == null) {
                rs = rscm.getCurrentReseller();
            }
            else {
                rs = r;
            }

            Hashtable retHT = new Hashtable();

            //Sites that are it's immediate child
            SiteDataList sdl = rscm.ListSiteData(null, rs.OUID);
            foreach(SiteData sd in sdl.sites)
            {
                // The site manager is disposed in the finally block after each site, even when
                // reading one service's usage throws.
                SiteManager sm = rscm.LoadSite(sd.OUID);
                try {
                    foreach(IVirtualService vs in sm.virtualServices.Values)
                    {
                        // Both the service's own usage and each component's usage are merged, so a
                        // site contributes every level it reports.
                        _AggregateBandwidth(retHT, vs.GetBandwidthUsage(fromDate, toDate));
                        foreach(IVirtualServiceComponent vsc in vs.ComponentList(true))
                        {
                            _AggregateBandwidth(retHT, vsc.GetBandwidthUsage(fromDate, toDate));
                        }
                    }
                }
                finally {
                    if (sm != null) {
                        sm.Dispose();
                    }
                }
            }

            //ChildResellers
            SearchObject so2 = new SearchObject();
            // Direct child resellers are those whose ParentOUID is this reseller and whose Type is
            // Reseller.
            so2.AddComparison("ParentOUID", rs.OUID.ID);
            so2.AddComparison("Type", "Reseller");
            ResellerDataList rdl = rscm.ListSubResellers(so2);
            foreach(ResellerData crd in rdl.resellers)
            {
                // Recursion merges each child's full subtree, including its sites and its own
                // sub-resellers. The depth of the call chain therefore matches the depth of the
                // reseller hierarchy.
                _AggregateBandwidth(retHT, _GetResellerBandwidth(crd, fromDate, toDate));
            }
            return retHT;
        }


        /// <summary>
        /// Performs call to _GetResellerBandwidth and converts Hashtable to EDictionary.
        /// </summary>        
        [ActionLog("MSGID_E0A7081")]
        public EDictionary GetResellerBandwidthData(ResellerData r, DateTime fromDate, DateTime toDate)
        {
            // The Hashtable is wrapped in an EDictionary so callers get the engine's dictionary
            // type instead of the raw table.
            Hashtable retHT = _GetResellerBandwidth(r, fromDate, toDate);

            return(new EDictionary(retHT));
        }
        #endregion

        #region EmailTemplate
        [ActionLogVerbose("Retrieving the Template Types")]              
        public TemplateTypeDataList ListTemplateTypes(SearchObject search)
        {
            // A null search is replaced, so callers may pass null to list every template type of
            // this engine type.
            if(search == null) 
            {
                search = new SearchObject();
            }
            // Restricts results to template types whose Type matches this object's runtime type.
            search.AddComparison(new Minonex.Lib.DataBase.Comparison("Type", this.GetType()));
            return this.AsSiteConfigManager().ListTemplateTypes(search);
        }
       
        [ActionLogVerbose("Retrieving the Email Templates")]              
        public EmailTemplateList GetEmailTemplates(SearchObject search)
        {
            if(search == null) 
            {
                search = new SearchObject();
            }

            // Make sure the email template is a relevant one
            // meaning that the OU owns it
            search.AddComparison("OUID", getOUID());

            // The OUID condition added above means templates owned by other OUs are never
            // returned, whatever the caller's filter.
            return this.AsSiteConfigManager().ListEmailTemplates(search, false);
        }

        [ActionLog("MSGID_349EA65")]        
        public void SetEmailTemplateData(int templateID, string fromAddress, string subject, string data)
        {
            #region Implementation

            // Matching on both the current OUID and the template ID means only a template owned by
            // this OU can be changed.
            SearchObject search = new SearchObject();
            search.AddComparison("OUID", getOUID());
            search.AddComparison("EmailTemplateID",templateID.ToString());
            SiteConfigManager scm = this.AsSiteConfigManager();

            try 
            {
                scm.BeginTransaction();
                
                ActionLog.Info(_("MSGID_2C2AB8C2"));

                // Update the given record
                EmailTemplateList templates = scm.ListEmailTemplates(search, true);

                // With zero matches or more than one, nothing is updated, yet the transaction is
                // still committed and no error is raised.
                if(templates.totalCount == 1)
                {
                    EmailTemplateData template = templates.entries[0];
                    template.FromAddress = fromAddress;
                    template.Subject = subject;
                    template.Data = data;

                    #region reset description

                    // The logged action is renamed to include the template's name once the
                    // template is known.
                    ActionLog.ResetMainActionDescription(
                        _("MSGID_BD6860E"), template.Name);
                    #endregion

                    ActionLog.Info(_("MSGID_2D510507"));

                    // Finally write it to the DB
                    scm.UpdateEmailTemplate(template);
                }

                scm.CommitTransaction();
            }
            catch 
            {
                // Any failure is logged and the transaction rolled back; the bare throw then
                // rethrows the original exception with its stack.
                ActionLog.Err(_("MSGID_33A673C6"));
                scm.RollbackTransaction();
                
                throw;
            }
            #endregion
        }
        #endregion

        #region ActionLog
        [ActionLogVerbose("Retrieving the ActionLog")]              
        public Minonex.WVH.ActionLogList GetActionLogList(SearchObject search)
        {
            // search is dereferenced without a null check, so callers must pass one, unlike the
            // template methods.
            SiteConfigManager scm = this.AsSiteConfigManager();

            search.AddComparison(new Minonex.Lib.DataBase.Comparison("WorkingOUID", getOUID()));
            int realOUID = getRealOUID();
            int workingOUID = getOUID();
            ArrayList matchOUID = new ArrayList();
            matchOUID.Add(new Comparison("OUID", workingOUID));
            int OUID = workingOUID;
            // Climbs from the working OU through parent OUs until it reaches the real OU,
            // collecting each OUID on the way. Example: working 42 with parent 7, whose parent is
            // real OU 3, matches OUIDs 42, 7 and 3. The loop ends only on reaching realOUID, so
            // the working OU is expected to sit at or below the real OU.
            while (realOUID != OUID)
            {
                OUData OU = scm.GetOU(new OUKey(OUID));
                OUID = OU.ParentOUID.ID;
                matchOUID.Add(new Comparison("OUID", OUID));
            }
            // The collected OUIDs are OR-ed, so an entry from any OU on that chain matches, as
            // long as the WorkingOUID condition also holds.
            search.AddComparison(new CompositeComparison((Comparison[]) matchOUID.ToArray(typeof(Comparison)), CompositeComparison.ComparisonType.OR));

            return scm.ListActionLog(search);
        }
        #endregion

        #region Platform Servers
        [ActionLogVerbose("Retrieving list of Platform Servers")]
        public SystemServerList GetSystemServerList(SearchObject search)
        {
            // The list, get and set server calls below all pass straight through to the ISP config
            // manager.
            ISPConfigManager scm = this.AsISPConfigManager();
            return scm.GetSystemServerList(search);
        }

        [ActionLogVerbose("Retrieving Platform Server")]
        public SystemServerData GetSystemServer(SystemServerKey server)
        {
            ISPConfigManager scm = this.AsISPConfigManager();
            return scm.GetSystemServer(server);
        }

        [ActionLog("MSGID_16D660A1")]
        public void SetSystemServerData(SystemServerData server)
        {
            ISPConfigManager scm = this.AsISPConfigManager();
            scm.SetSystemServerInfo(server);
        }

        /// <summary>
        /// Enables the server in the database first, then starts its service. The commit happens
        /// only after the service start succeeds, so a failure there rolls back the database
        /// enable.
        /// </summary>
        [ActionLog("MSGID_1DE16AFF")]
        public void ResumeSystemServer(SystemServerKey server)
        {
            ISPConfigManager scm = AsISPConfigManager();
            scm.BeginTransaction();

            try 
            {
                SystemServerData serverData = scm.GetSystemServer(server);
                ActionLog.ResetMainActionDescription(
                    _("MSGID_5370D08"), serverData.Name);

                // enable in db
                scm.EnableSystemServer(server);

                // The consistency check runs after the server is enabled, inside the same
                // transaction.
                SystemServerManager.PerformSystemConsistencyCheck(scm);

                // Enable resume
                WindowsImpersonationContext ctx = ImpersonateServiceAcct();
                try 
                {
                    // CP servers get their w3svc instance started and PE servers get the
                    // provisioning engine enabled. Any other type only changes the database.
                    if (serverData.Type.Equals("CP")) 
                    {
                        // Enable CP server
                        MetabaseManager.StartStopServiceInstance(
                            serverData.Name, "w3svc", 1, true, 5);
                    } 
                    else if (serverData.Type.Equals("PE")) 
                    {
                        // Enable PE
                        MPFManager.EnableProvisioningEngine(serverData.Name);
                    } 
                }
                finally 
                {
                    if (ctx != null) 
                    {
                        // Undo in the finally block returns the thread to its own identity even
                        // when starting the service throws.
                        ctx.Undo();
                    }
                }

                ActionLog.Log(
                    LogLevel.INFO, 
                    "Updating database to enable {0} server {1}", 
                    serverData.Type, 
                    serverData.Name);

                scm.CommitTransaction();
            } 
            catch 
            {
                scm.RollbackTransaction();
                throw;
            }
        }

        [ActionLog("MSGID_38D34234")]
        public void SuspendSystemServer(SystemServerKey server)
        {
            // Outside UNIFY_MODE the call returns silently and changes nothing.
            if (!Constants.UNIFY_MODE) {
                return;
            }

            ISPConfigManager cm = AsISPConfigManager();
            SystemServerData serverData = cm.GetSystemServer(server);

            ActionLog.ResetMainActionDescription(
                _("MSGID_73BEF58"), serverData.Name);

            WindowsImpersonationContext ctx = ImpersonateServiceAcct();
            try 
            {
                SearchObject so = new SearchObject();
                so.AddComparison("Type", serverData.Type);
                so.AddComparison("IsEnabled", (int)1);
                // Counts the enabled servers of the same type, including this one if it is
                // enabled. Example: two enabled PE servers gives a count of 2, so it proceeds;
                // with one it throws, so the last server of a type is never stopped.
                if (GetSystemServerList(so).totalCount <= 1) 
                {
                    throw new UnableToDisableLastServerException(serverData.Name, serverData.Type);
                }

                // The service is stopped before the database is touched, and there is no
                // transaction. If stopping throws, the record stays enabled.
                if (serverData.Type.Equals("CP")) 
                {
                    // disable iis
                    MetabaseManager.StartStopServiceInstance(serverData.Name, "w3svc", 1, false, 5);
                }
                else if (serverData.Type.Equals("PE"))
                {
                    // disable PE
                    MPFManager.DisableProvisioningEngine(serverData.Name);
                }					
            }
            finally 
            {
                if (ctx != null) 
                {
                    ctx.Undo();
                }
            }

            ActionLog.Log(
                LogLevel.INFO, 
                "Updating database to disable {0} server {1}", 
                serverData.Type, 
                serverData.Name);
            // disable in db
            cm.DisableSystemServer(server);
        }
        
        [ActionLog("MSGID_1435F66A")]
        public void DeleteSystemServer(SystemServerKey server)
        {
            // Outside UNIFY_MODE deletion is a silent no-op.
            if(!Constants.UNIFY_MODE) 
            {
                return;
            }
            ISPConfigManager cm = AsISPConfigManager();
            cm.BeginTransaction();
            
            try 
            {   
                SystemServerData serverData = cm.GetSystemServer(server);

                ActionLog.ResetMainActionDescription(
                    _("MSGID_12DFB396"), serverData.Name);
                
                // Only a disabled server can be removed, so SuspendSystemServer must run first.
                // The exception goes through the catch, which rolls back the transaction.
                if (serverData.IsEnabled) 
                {
                    throw new UnableToDeleteEnabledServerException(serverData.Name);
                }

                ActionLog.Log(
                    LogLevel.INFO, 
                    "Updating database to delete {0} server {1}", 
                    serverData.Type, 
                    serverData.Name);
                // remove from db
                cm.RemoveSystemServer(server);

                cm.CommitTransaction();
            } 
            catch 
            {
                cm.RollbackTransaction();
                throw;
            }

        }

        [ActionLog("MSGID_39E422D9")]
        public void RebootSystemServer(SystemServerKey server)
        {
            ISPConfigManager cm = AsISPConfigManager();
            SystemServerData serverData = cm.GetSystemServer(server);
            ActionLog.ResetMainActionDescription(
                _("MSGID_127E60D8"), serverData.Name);

            // In UNIFY_MODE an enabled server must be suspended before rebooting. Outside that
            // mode, any server may be rebooted.
            if (Constants.UNIFY_MODE && serverData.IsEnabled) {
                throw new UnableToRebootEnabledServerException(serverData.Name);
            }

            WindowsImpersonationContext ctx = ImpersonateServiceAcct();
            try 
            {
                ActionLog.Info(_("MSGID_288D73E6"), serverData.Name);
                // On an appliance the whole appliance is rebooted: the CP server's FQDN is cut to
                // its first label, e.g. "node1.lan" becomes "node1".
                if (Constants.APPLIANCE_MODE) {
                    // since this is the case of cp server on appliance
                    // the reboot server needs to reboot the appliance
                    string name = GetCPServerFQDN();
                    ServerManager.RebootServer(name.Split(new char[]{'.'})[0]);
                } else {
                    ServerManager.RebootServer(serverData.Name);
                }
            }
            finally 
            {
                if (ctx != null) 
                {
                    ctx.Undo();
                }
            }
        }

        [ActionLogVerbose("Retrieving Platform Server Plugin List")]
        public SystemServerPluginData[] GetSystemServerPluginList(
            SystemServerKey server)
        {
            // The plugin list and plugin update below delegate directly to the ISP config manager.
            ISPConfigManager scm = this.AsISPConfigManager();
            return scm.GetSystemServerPluginList(server);
        }

        [ActionLog("MSGID_99DF383")]
        public void SetSystemServerPluginData(SystemServerPluginData plugin)
        {
            ISPConfigManager scm = this.AsISPConfigManager();
            scm.SetSystemServerPluginInfo(plugin);
        }


        #endregion

        #region CSV reports
        /// <summary>
        /// return a reseller and related data in CSV format
        /// </summary>
        /// <returns></returns>
        [ActionLogVerbose("Retrieving CSV Report")]
        public string GetCSVReport(ReportType type)
        {
            // Public callers always accept a cached copy first; the flag lets internal code force
            // a fresh build.
            return _GetCSVReport(type, true);
        }

        private string _GetCSVReport(ReportType type, bool tryCachedCopyFirst)
        {
            switch (type) 
            {
                case ReportType.ResellerStats :
                    return getResellersCSVReport(tryCachedCopyFirst);
                case ReportType.SiteStats :
                    return getSitesCSVReport(tryCachedCopyFirst);
                // Report types other than ResellerStats and SiteStats yield null rather than an
                // error.
                default :
                    return(null);
            }
        }

        /// <summary>
        /// Builds the reseller CSV by keyset paging in OUID order, appending one ReportManager
        /// chunk per page, then stores the full text as the new cached copy.
        /// </summary>
        private string getResellersCSVReport(bool tryCachedCopyFirst)
        {
            string ret = "";

            if (tryCachedCopyFirst) {
                // A stored copy is returned as-is; null means none exists, or a duplicate copy was
                // just cleared.
                ret = ReadReportDataFromDB("ResellersUsageStatistics");
                if (ret != null) {
                    return ret;
                }
            }

            int MAX_LIMIT = 100; // maximum limit
            RoleData roleLink;

            SearchObject searchData = new SearchObject();            
            searchData.Limit = MAX_LIMIT; //Limit on the resellers
            // Ascending OUID order is what makes the later "ouid greater than last seen" query
            // continue exactly where the previous page ended.
            System.Collections.ArrayList orderBy = new System.Collections.ArrayList(new SearchOrder[] { new SearchOrder("ouid", true) }); //ordered by the ouid ASC
            searchData.OrderBy = orderBy;
                
            ResellerDataList rl = GetResellerDataList(searchData);                
            int totalCount = rl.totalCount;
            // Each page's array is sized to that page's row count, because BatchSize is used as
            // the write index into it.
            ReportData[] rep = new ReportData[rl.resellers.Length];

            ReportData repData;
            int BatchSize = 0;
            int ouidWeAreLookingFor = 0;
            bool isFirstRun = true;

            //While we have more resellers refresh to collect all entries one by one
            do
            {
                // Example: 250 resellers in pages of 100. The first page is written with
                // isFirstRun true, leaving 150; then pages of 100 and 50 are written with
                // isFirstRun false, and totalCount reaches 0. An empty page also ends the loop,
                // through BatchSize 0.
                if (BatchSize > 0)
                {                        
                    // Check for next run, if the Query is to be cleaned up or appended             
                    if (isFirstRun)
                        isFirstRun = false;

                    // The search list is replaced rather than appended, so each page carries only
                    // the single OUID condition.
                    searchData.Search = new System.Collections.ArrayList(new Minonex.Lib.DataBase.Comparison[] { new Comparison("ouid", CompareType.Greater, ouidWeAreLookingFor) });                           
                    rl = GetResellerDataList(searchData);                            
                    rep = new ReportData[rl.resellers.Length];
                    BatchSize = 0;
                }
                
                foreach (ResellerData r in rl.resellers)
                {
                    repData = new ReportData();
                    repData.role_id = r.RoleID;
                    repData.displayname = EncodeCommas(r.DisplayName);
                    repData.domainname = r.Name;

                    roleLink = new RoleData(r.RoleID);
                    // Each row carries the reseller's own capacity and the system capacity of its
                    // role.
                    repData.rsinfoList = GetResellerCapacity(r.OUID, null);
                    repData.centralQuotas = GetRoleSystemCapacity(roleLink);
                    rep[BatchSize] = repData;
                        
                    // Save last entry
                    ouidWeAreLookingFor = r.OUID.ID;
                    BatchSize ++;
                }
                    
                ret += ReportManager.INSTANCE.GetResellersCSVReport(rep, isFirstRun);                
                totalCount -= BatchSize;
            } while (totalCount > 0 && BatchSize > 0);

            // The fresh text overwrites the cached report, so later calls with tryCachedCopyFirst
            // return it.
            cm.SetReportData("ResellersUsageStatistics", "CSV", ret);
            return ret;
        }

        /// <summary>
        /// Because we use comma as a field separator this method encodes
        /// all commas in the strings with period.
        /// </summary>        
        private static string EncodeCommas(string txt)
        {
            // Example: "Smith, Jones" becomes "Smith. Jones", so the field cannot split the CSV
            // row.
            return txt.Replace(',', '.');
        }

        /// <summary>
        /// Uses the same paging and caching as the reseller report, but site rows get only a
        /// capacity list from their own OUID and no role quotas. It is cached under
        /// SitesUsageStatistics.
        /// </summary>
        private string getSitesCSVReport(bool tryCachedCopyFirst)
        {            
            string ret = "";

            if (tryCachedCopyFirst) 
            {
                ret = ReadReportDataFromDB("SitesUsageStatistics");
                if (ret != null) 
                {
                    return ret;
                }
            }                        

            int MAX_LIMIT = 100; // maximum limit
            SearchObject searchData = new SearchObject();
            System.Collections.ArrayList orderBy = new System.Collections.ArrayList(new SearchOrder[] { new SearchOrder("ouid", true) });
            searchData.OrderBy = orderBy;            
            searchData.Limit = MAX_LIMIT; //Limit on the sites
            
            SiteDataList rl = GetSiteDataList(searchData);
            int totalCount = rl.totalCount;
            ReportData[] rep = new ReportData[rl.sites.Length];
            ReportData repData;
            int BatchSize = 0;
            int ouidWeAreLookingFor = 0;
            bool isFirstRun = true;

            //While we have more sites refresh to collect all entries one by one
            do
            {
                if (BatchSize > 0)
                {                        
                    // Check for next run, if the Query is to be cleaned up or appended             
                    if (isFirstRun)
                        isFirstRun = false;

                    // Like the reseller report, each later page asks for OUIDs greater than the
                    // last site written.
                    searchData.Search = new System.Collections.ArrayList(new Minonex.Lib.DataBase.Comparison[] { new Comparison("ouid", CompareType.Greater, ouidWeAreLookingFor) });                           
                    rl = GetSiteDataList(searchData);                            
                    rep = new ReportData[rl.sites.Length];
                    BatchSize = 0;
                }
                
                foreach (SiteData r in rl.sites)
                {
                    //reset 
                    repData = new ReportData();

                    //fill out report entry
                    repData.role_id = r.RoleID;
                    repData.displayname = EncodeCommas(r.DisplayName);
                    repData.domainname = r.Name;
                    repData.rsinfoList = GetResellerCapacity(r.OUID, null);

                    //save entry to ReportData, and meanwhile save the last ouid
                    rep[BatchSize] = repData;                        
                    ouidWeAreLookingFor = r.OUID.ID;
                    BatchSize ++;
                }
                    
                ret += ReportManager.INSTANCE.GetSitesCSVReport(rep, isFirstRun);                
                totalCount -= BatchSize;
            } while (totalCount > 0 && BatchSize > 0);

            // The finished report replaces the cached site statistics.
            cm.SetReportData("SitesUsageStatistics", "CSV", ret);
            return ret;
        }

        /// <summary>
        /// Returns the cached CSV for a report type, or null when none can be used.
        /// </summary>
        private String ReadReportDataFromDB(string reporttype)
        {
            try 
            {
                string ret = cm.GetReportData(reporttype, "CSV");
                return ret;
            } 
            catch (DBNoMatchException) 
            {
            } 
            catch (DBAmbiguousMatchException) 
            {
                // Duplicate cached copies are all deleted and null is returned, so the caller
                // rebuilds the report and stores a single new copy.
                cm.DeleteReportData(reporttype, "CSV");
            }
            return(null);
        }
        #endregion
        #endregion
    }
}
