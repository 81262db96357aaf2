/*
 * Runs engine operations by name through reflection and builds CSV quota reports from reseller
 * service data. Around each engine call it shares the engine's managers through thread storage,
 * may impersonate the logged-in user, and opens an action-log block. InvokePEMethod finds a public
 * method on the engine, logs it according to its ActionLogAttribute and invokes it. It then
 * processes any exception, ends the log block, undoes impersonation and clears the exports, in
 * that order. SvcManager finds service plugin handler classes through registry entries under the
 * local machine hive, caches their assemblies by lower-cased service name, and creates handlers
 * under a PluginImpersonation scope, falling back to built-in default classes. InvokeSvcMethod
 * runs only plugin methods marked with SvcMethodAttribute whose required mode the caller's mode
 * reaches.
 */
using System;
using System.Collections;
using System.Security.Principal;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

using Minonex;
using Minonex.Lib.WVH;
using Minonex.Lib.Security;
using Minonex.Lib.Backend;
using Minonex.ResourceManager;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using ServiceBackendPlugin = Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServiceBackendPlugin;


namespace Minonex.ProvEngine
{
#region MinonexProvengine
    /// <summary>
    /// Contains all high level ProvEngine functionality.
    /// </summary>
    public partial class MinonexProvengine: IProvEngine, IProvEngineInvoker, IDisposable
    {
        /// <summary>
        /// Calls the public method named methodName on this engine with parameters and returns its
        /// result, with actionID passed to the log block. GetMethod matches by name only, so an
        /// overloaded name throws AmbiguousMatchException and an unknown name throws the not-found
        /// exception; in both cases the outer finally still clears the exports.
        /// </summary>
        public object InvokePEMethod(string methodName, object[] parameters, Guid actionID)
        {
            // The timer only prints progress markers, at entry and just before the call.
            HiResTimer hTimer = new HiResTimer();
            hTimer.Print("In InvokePEMethod()");
            // Export all known instances to the rest of the code
            ExportObject("IPManager", ipManager);
            ExportObject("ConfigManager", cm);
            ExportObject("StatisticManager", statisticManager);
            WindowsImpersonationContext userImpersonate = null;
            try
            {
            // The impersonation sits inside the outer try so that a failed logon still leads to
            // the exports being cleared.
            if (Constants.APPLIANCE_MODE)
            {
                // The service-account identity is exported before switching to the logged-in user,
                // so code that needs the engine's own account can still reach it while the thread
                // runs as the user.
                ExportObject(Constants.PESERVICEACCOUNT, new WindowsIdentity(systemToken));
                userImpersonate = Logon.ImpersonateUser(loginToken);
            }

            // Defaults apply when the method has no ActionLogAttribute: the description is the
            // method name, the nest level is -1 and the level is Verbose.
            int iNestLevel = -1;
            LogLevel iLogLevel = LogLevel.Verbose;
            LogLevel iExcludeLoggingLevel = LogLevel.Verbose;
            string sDescription = methodName;
            bool actionBlockStarted = false;
            MethodInfo info = GetType().GetMethod(methodName);
            if (info == null)
            {
                // Thrown before the inner try, so this error skips _processAndLogException, and no
                // log block is open yet.
                throw new Exception(String.Format(StringUtility.Message("Method [{0}] not found!"), methodName));
            }

            ActionLogAttribute[] attrs = (ActionLogAttribute[])info.GetCustomAttributes(typeof(ActionLogAttribute), false);

            //If action log available in the method then use them for logging other wise use default values.
            if (attrs.Length > 0)
            {
                sDescription = attrs[0].Description;
                iLogLevel = attrs[0].Level;
                iNestLevel = attrs[0].NestLevel;
            }
            // An action block opens only when the method's level is at or below the threshold;
            // with the defaults, Verbose against Verbose, an unattributed method is logged.
            if (iLogLevel <= iExcludeLoggingLevel)
            {
                actionBlockStarted = true;
                // The real identity, not the impersonated one, is recorded as the acting user.
                LoginInfo loginInfo = loginContext.RealIdentity;
                ActionLog.BeginMainAction(loginInfo.user, ((Key)cm.GetOUID()).ID, cm.RealOUID, actionID,
                                        iNestLevel, sDescription);

                //Add method parameters to logger if log level is set to 4
                if (iExcludeLoggingLevel == LogLevel.MostVerbose)
                {
                    int indexCount = 0;
                    string formattedParams = "";
                    foreach (ParameterInfo param in info.GetParameters())
                    {
                        // Arguments pair with declared parameters by position, and missing ones
                        // read "No value". Example: parameters name and size with the single
                        // argument "a" give "[name:a][size:No value]".
                        string paramValue = indexCount < parameters.Length ?
                                                parameters[indexCount].ToString() :
                                                "No value";
                        formattedParams += String.Format("[{0}:{1}]", param.Name, paramValue);
                        indexCount++;
                    }
                    ActionLog.SetMainActionField(StringUtility.Message("Params"), formattedParams);
                }
            }
            try
            {
                hTimer.Print("Calling method: "+ info.Name);
                // Invoke wraps any exception from the target in TargetInvocationException.
                // Argument count or type mismatches throw other exceptions, which fall to the
                // general catch below.
                return info.Invoke(this, parameters);
            }
            catch (TargetInvocationException ex)
            {
                Exception targetEx = ex;

                // Nested reflective calls can stack several wrappers. The loop stops at the first
                // non-wrapper or at a wrapper without an inner exception, so the caller sees the
                // innermost cause.
                while (targetEx is TargetInvocationException && targetEx.InnerException != null)
                {
                    targetEx = targetEx.InnerException;
                }

                // The processed exception replaces the original and is thrown anew, so its stack
                // trace starts here.
                targetEx = _processAndLogException(actionBlockStarted, targetEx);
                throw targetEx;
            }
            catch (Exception e)
            {
                // The same processing applies to exceptions not raised through the target, such as
                // parameter mismatches.
                SDPException newEx = _processAndLogException(actionBlockStarted, e);
                throw newEx;

            }
            finally
            {
                // Ends the log block only if it was begun. This happens before the outer finally
                // undoes impersonation and clears the exports.
                if (actionBlockStarted)
                {
                    ActionLog.EndMainAction();
                }
            }
            }
            finally
            {
                if (userImpersonate != null)
                {
                    // Reverts the thread to the identity it had before the appliance-mode logon.
                    userImpersonate.Undo();
                }

                // Remove exports
                ClearExports();
            }
        }

        /// <summary>
        /// Stores obj under name in ThreadStorage and records the name in _exportKeys. Exporting
        /// the same name twice records it twice, and ClearExports then simply nulls it twice.
        /// </summary>
        private void ExportObject(string name, object obj)
        {
            ThreadStorage.SetData(name, obj);
            _exportKeys.Add(name);
        }

        /// <summary>
        /// Sets each exported key to null rather than removing it, then forgets the keys, so the
        /// next call starts with an empty export list.
        /// </summary>
        private void ClearExports()
        {
            foreach (string key in _exportKeys)
            {
                ThreadStorage.SetData(key, null);
            }
            _exportKeys.Clear();
        }

        /// <summary>
        /// ThreadStatic gives each thread its own copy. The initializer runs only on the thread
        /// that first initializes the type; other threads start with false.
        /// </summary>
        [ThreadStatic] private static bool bLog = true;

        /// <summary>
        /// Static, so shared by all engine instances on all threads.
        /// </summary>
        private static bool _initialized = false;
        private static bool _listenersRegistered = false;


    }
#endregion

#region ReportManager
    /// <summary>
    /// The private constructor leaves INSTANCE as the only instance.
    /// </summary>
    public class ReportManager
    {
        public static ReportManager INSTANCE = new ReportManager();

        private ReportManager() {}

        /// <summary>
        /// Overload for rows without the leading name and domain columns; the empty strings make
        /// the longer overload skip both.
        /// </summary>
        private ArrayList RenderSingleComponentQuota(String service, String servicecomponent, QuotaData []qlist, bool isReseller)
        {
            return RenderSingleComponentQuota("", "", service, servicecomponent, qlist, isReseller);
        }
        
        /// <summary>
        /// Returns one CSV row per quota, or null when qlist is null or empty, so callers must
        /// check for null. Columns: name and domain when non-empty, service, component,
        /// description, units, total, available (non-appliance only), allocated (non-appliance, or
        /// reseller rows in appliance mode), usage. Example, non-appliance, finite limit 100,
        /// allocated 30, usage 10: "...,Disk,MB,100,70,30,10\r\n"; in appliance mode a site row
        /// gives "...,Disk,MB,100,10\r\n".
        /// </summary>
        private ArrayList RenderSingleComponentQuota(String name, String domain, String service, String servicecomponent, QuotaData []qlist, bool isReseller)
        {   
            ArrayList alist = new ArrayList();

            if (qlist == null || qlist.Length == 0)
                return null;

            foreach (QuotaData qdata in qlist)
            {
                String tmpstr = "";
                
                if(name != "")
                    tmpstr += name + ",";
                if (domain != "")
                    tmpstr += domain + ",";

                tmpstr += service + ","+ servicecomponent + ",";

                tmpstr = tmpstr + qdata.quotaTypeData.description + ",";

                tmpstr = tmpstr + qdata.quotaTypeData.units + ",";
                // A null limit, allocation or usage counts as 0.
                Double limit = (qdata.limit == null) ? 0 : (Double) qdata.limit;
                String limitstr;
                // An infinite quota prints "Unlimited" for the total and, outside appliance mode,
                // for available, while allocated and used still print numbers.
                if ((Boolean) qdata.isFinite)
                    limitstr = limit.ToString();
                else
                    limitstr = "Unlimited";
                tmpstr += limitstr + ",";

                Double allocated = 0;
                // Reseller rows use subAllocated, which the reseller header labels Sold; site rows
                // use allocated.
                if (isReseller)
                {
                    allocated = (qdata.subAllocated == null) ? 0 : (Double)qdata.subAllocated;
                }
                else
                {
                    allocated = (qdata.allocated == null) ? 0 : (Double)qdata.allocated;
                }
                
                String availablestr;
                
                if(!Constants.APPLIANCE_MODE)
                {
                    if ((Boolean)qdata.isFinite)
                    {
                        // Available is total minus allocated and goes negative when allocation
                        // exceeds the limit, e.g. 100 - 120 gives -20.
                        Double available = limit - allocated;
                        availablestr = available.ToString();
                    }
                    else
                    {
                        availablestr = "Unlimited";
                    }

                    tmpstr += availablestr + ",";
                }

                String allocatedstr = allocated.ToString();
                // In appliance mode only reseller rows keep this column. That matches the Sold
                // header GetResellersCSVReport writes in both modes and the Allocated header
                // GetSitesCSVReport drops in appliance mode.
                if (!Constants.APPLIANCE_MODE || isReseller)
                {
                    tmpstr += allocatedstr + ",";
                }
                

                Double usage = (qdata.usage == null) ? 0 : (Double)qdata.usage;
                String usagestr = usage.ToString();
                tmpstr += usagestr;

                // Each row carries its own CRLF, so callers append rows with no separator.
                tmpstr += "\r\n";
                alist.Add(tmpstr);
            }
            return alist;

        }

        /// <summary>
        /// Builds the site quota CSV: an optional header, then for each entry and each of its
        /// services, the service-level quota rows labeled "General for service", then each
        /// component's rows. An entry with no services adds nothing, and an empty input gives only
        /// the header or an empty string.
        /// </summary>
        internal String GetSitesCSVReport(ReportData []rpt_data_lst, bool includeHeader)
        {


            StringBuilder stbuff = new StringBuilder();

            //Form report headers. 
            if(includeHeader)
            {
                stbuff.Append("Name");
                stbuff.Append(",");
                stbuff.Append("Domain Name");
                stbuff.Append(",");
                stbuff.Append("Service");
                stbuff.Append(",");
                stbuff.Append("Service Component");
                stbuff.Append(",");

                stbuff.Append("Quota");
                stbuff.Append(",");
                stbuff.Append("Units");
                stbuff.Append(",");
                stbuff.Append("Total");
                stbuff.Append(",");
                // The header follows the row layout: 10 columns outside appliance mode, 8 in it,
                // where site rows drop available and allocated.
                if(!Constants.APPLIANCE_MODE)
                {
                    stbuff.Append("Available");
                    stbuff.Append(",");
                    stbuff.Append("Allocated");
                    stbuff.Append(",");
                }
                stbuff.Append("Used");
                stbuff.Append("\r\n");
            }


            //Get all resellers and domians for each report and iterate through that list and get for ResellerServiceInfo 
            foreach (ReportData data in rpt_data_lst)
            {
                
                ResellerServiceInfo[] rsinfolist = data.rsinfoList;

                String resname = data.displayname;
                String domname = data.domainname;

                for (int i = 0; i < rsinfolist.Length; i++)
                {
                    
                    ResellerServiceInfo svcinfo = rsinfolist[i];

                    //Form quota report for all service components
                    ArrayList rstring = RenderSingleComponentQuota(resname, domname, svcinfo.Service.ServiceDisplayName, 
                                    "General for service", svcinfo.Quotas, false);

                    // A null result means that quota list was empty, so the service contributes no
                    // general rows.
                    if (rstring != null)
                    {
                        foreach (String row in rstring)
                            stbuff.Append(row);
                    }
                    
                    // Component rows follow the service's general rows, keeping rows grouped by
                    // service.
                    foreach (ResellerServiceComponentData svccomponent in svcinfo.ServiceComponents)
                    {

                        rstring = RenderSingleComponentQuota(resname, domname, svcinfo.Service.ServiceDisplayName, 
                                    svccomponent.DisplayName, svccomponent.Quotas, false);

                        if (rstring != null)
                        {
                            foreach (String row in rstring)
                                stbuff.Append(row);
                        }
                    }// Inner most foreach
                }//for each service in rsinfolist
            }//for each row in data list

            return stbuff.ToString();
        }//GetSitesCSVReport

        /// <summary>
        /// Same layout as the site report, but rows show sub-allocated amounts under Sold, which
        /// stays in appliance mode: 10 columns outside it, 9 inside.
        /// </summary>
        internal String GetResellersCSVReport(ReportData []rpt_data_lst, bool includeHeader)
        {

            StringBuilder stbuff = new StringBuilder();

            //Form report headers. 
            if (includeHeader)
            {
                stbuff.Append("Name");
                stbuff.Append(",");
                stbuff.Append("Domain Name");
                stbuff.Append(",");
                stbuff.Append("Service");
                stbuff.Append(",");
                stbuff.Append("Service Component");
                stbuff.Append(",");

                stbuff.Append("Quota");
                stbuff.Append(",");
                stbuff.Append("Units");
                stbuff.Append(",");
                stbuff.Append("Total");
                stbuff.Append(",");
                // Only Available depends on the mode here; Sold matches the allocated column that
                // reseller rows keep in both modes.
                if (!Constants.APPLIANCE_MODE)
                {
                    stbuff.Append("Available");
                    stbuff.Append(",");
                }
                stbuff.Append("Sold");
                stbuff.Append(",");
                stbuff.Append("Used");
                stbuff.Append("\r\n");
            }

            //Get all resellers and domians for each report and iterate through that list and get for ResellerServiceInfo 
            foreach (ReportData data in rpt_data_lst)
            {

                ResellerServiceInfo[] rsinfolist = data.rsinfoList;

                String resname = data.displayname;
                String domname = data.domainname;

                for (int i = 0; i < rsinfolist.Length; i++)
                {

                    ResellerServiceInfo svcinfo = rsinfolist[i];

                    //Form quota report for all service components
                    ArrayList rstring = RenderSingleComponentQuota(resname, domname, svcinfo.Service.ServiceDisplayName, "General for service", 
                                svcinfo.Quotas, true);

                    if (rstring != null)
                    {
                        foreach (String row in rstring)
                            stbuff.Append(row);
                    }

                    foreach (ResellerServiceComponentData svccomponent in svcinfo.ServiceComponents)
                    {

                        rstring = RenderSingleComponentQuota(resname, domname, svcinfo.Service.ServiceDisplayName, 
                                    svccomponent.DisplayName, svccomponent.Quotas, true);

                        if (rstring != null)
                        {
                            foreach (String row in rstring)
                                stbuff.Append(row);
                        }
                    }// Inner most foreach
                }//for each service in rsinfolist
            }//for each row in data list

            return stbuff.ToString();

        }//GetResellersCSVReport

        /// <summary>
        /// Deletes the stored CSV data for both usage-statistics reports. A missing report raises
        /// DBNoMatchException, which is ignored so the other format is still cleared; any other
        /// exception stops the loop and propagates.
        /// </summary>
        internal void ClearReportsFromDatabase(ConfigManager cm)
        {
            String[] formatList = new String[] { "SitesUsageStatistics",
                                                 "ResellersUsageStatistics"};

            foreach (String format in formatList)
            {
                try
                {
                    cm.DeleteReportData(format, "CSV");
                }
                catch (DBNoMatchException)
                {
                    //Ignore if data not found.    
                }
            }

        }

    }
#endregion


#region PluginType
    /// <summary>
    /// Types of service plugins. Used to simplify management of service plugins.
    /// </summary>
    class PluginType
    {
        /// <summary>
        /// Suffix appended to the registry handler name to form the plugin class name.
        /// </summary>
        public string name;
        /// <summary>
        /// Child component kind. Non-null marks a service-level kind that uses SVCKEY and the
        /// service cache; null marks a component-level kind that uses SVCCOMPKEY and the component
        /// cache.
        /// </summary>
        public PluginType comps;
        public Type type;

        public PluginType(string name, Type type, PluginType comps)
        {
            this.name = name;
            this.type = type;
            this.comps = comps;
        }
        
        /// <summary>
        /// Static fields initialize in textual order, so each child is declared before the parent
        /// that links to it. If the order were reversed, the parent's comps would be null and it
        /// would move to the component key and cache.
        /// </summary>
        public static PluginType VSCU = new PluginType("VirtualServiceComponentUser", typeof(Minonex.WVH.ServiceBackendPlugin.IVirtualServiceComponentUser), null);
        public static PluginType VSU = new PluginType("VirtualServiceUser", typeof(Minonex.WVH.ServiceBackendPlugin.IVirtualServiceUser), VSCU);
        public static PluginType VSC = new PluginType("VirtualServiceComponent", typeof(Minonex.WVH.ServiceBackendPlugin.IVirtualServiceComponent), null);
        public static PluginType VS = new PluginType("VirtualService", typeof(Minonex.WVH.ServiceBackendPlugin.IVirtualService), VSC);
        public static PluginType SCI = new PluginType("ServiceComponentInstance", typeof(Minonex.WVH.ServiceBackendPlugin.IServiceComponentInstance), null);
        public static PluginType SC = new PluginType("ServiceComponent", typeof(Minonex.WVH.ServiceBackendPlugin.IServiceComponent), null);
        public static PluginType S = new PluginType("Service", typeof(Minonex.WVH.ServiceBackendPlugin.IService), SC);
    }
#endregion



#region SvcManager
	/// <summary>
	/// Both caches are static, map lower-cased service names to loaded assemblies, and are shared
	/// by all threads.
	/// </summary>
	public class SvcManager
	{
		private static Hashtable svcAssemblies = new Hashtable();
		private static Hashtable componentAssemblies = new Hashtable();

		/// <summary>
		/// Loads every registered plugin assembly up front. A broken entry is skipped here and
		/// throws its own error later, when that service is requested by name.
		/// </summary>
		public static void LoadPluginAssemblies()
		{
			LoadAssembly(Constants.SVCKEY, null, svcAssemblies);
			LoadAssembly(Constants.SVCCOMPKEY, null, componentAssemblies);
		}

		/// <summary>
		/// Synchronized on a static method locks on the type, so loads from the registry into the
		/// caches run one at a time.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private static void LoadAssembly(string prefix, string name, Hashtable table)
		{
			// Reads the registry subtree under prefix into nested hashtables keyed by subkey and
			// value names; a missing key gives null and loads nothing.
			Hashtable registry = (Hashtable)Minonex.Lib.Backend.RegistryManager.Registry2Hashtable(
				Microsoft.Win32.Registry.LocalMachine, prefix);

            if (registry == null) return;

			// Lowering both sides makes the match case-insensitive and consistent with the
			// lower-cased cache keys.
			if (name != null)
				name = name.ToLower();

			foreach (String svcname in registry.Keys)
			{
				if (name == null || name == svcname.ToLower())
				{
					try {
						// Each service key needs a "backend" subkey whose "assembly" value is the
						// path passed to Assembly.LoadFrom.
						Hashtable svc = (Hashtable)((Hashtable)registry[svcname])["backend"];
						table[svcname.ToLower()] = Assembly.LoadFrom((string)svc["assembly"]);
					} catch {
						// When loading everything, a failure is skipped so the rest still load;
						// when a single name was requested, the error reaches the caller.
						if (name != null)
							throw;
					}
				}
			}
		}

		/// <summary>
		/// Find the handler for the service
		/// </summary>
		private static string FindServiceHandlerName(string service, PluginType t)
		{
			// The key path is the kind's root key, the service name, then BACKENDKEY. Its
			// "handler" value is the class-name prefix, and a missing key yields null.
			Hashtable svcRegistry = Minonex.Lib.Backend.RegistryManager.Registry2Hashtable(Microsoft.Win32.Registry.LocalMachine,
				GetSvcKey(t) + "\\" + service + Constants.BACKENDKEY);
			if (svcRegistry == null)
			{
				return null;
			}
			return (string)svcRegistry["handler"];
		}

		/// <summary>
		/// Given the component name, find the handler class in the component assembly
		/// </summary>
		private static Type GetHandlerClass(PluginType type, string servicename)
		{
			// Determine base namespace
			string serviceClassName = FindServiceHandlerName(servicename, type);
			Assembly svcassembly = GetServiceAssembly(servicename, type);

			// The class name is the handler value plus the kind's suffix, e.g. handler "X.Mail"
			// with kind SC gives "X.MailServiceComponent". A null handler leaves just the suffix;
			// a class that isn't found yields null, which Instantiate replaces with the default
			// type.
			Type handlerType = svcassembly.GetType(serviceClassName + type.name);

			return handlerType;
		}

		/// <summary>
		/// Get Svc key based on type
		/// </summary>
		private static string GetSvcKey(PluginType t)
		{
			// Service-level kinds (S, VS, VSU) read from SVCKEY; the others read from SVCCOMPKEY.
			return (t.comps != null) ? Constants.SVCKEY : Constants.SVCCOMPKEY;
		}

		/// <summary>
		/// Retrieve plugin's assembly for the service
		/// </summary>
		private static Assembly GetServiceAssembly(string service, PluginType t)
		{
			// Uses the same split as GetSvcKey, so the cache and the registry key match.
			Hashtable assemblies = (t.comps != null) ? svcAssemblies : componentAssemblies;
			object obj = assemblies[service.ToLower()];

			// Check and see if plugin has been loaded already.
			if (obj == null) {
				// A cache miss loads just this service. If it is registered but fails to load,
				// that error propagates instead of the exception below.
				LoadAssembly(GetSvcKey(t), service, assemblies);
				obj = assemblies[service.ToLower()];
			}
			if (obj == null) {
				// Reached when no registry entry matches the name.
				throw new InternalErrorException("Plugin for " + service + " not found.");
			}

			return (Assembly)obj;
		}

		private static object Instantiate(PluginType type, string servicename, Type defaultType, params object[] args)
		{
            // Handler lookup, assembly loading and construction all run under service-account
            // impersonation, which the using block undoes even when one of them throws.
            using(PluginImpersonation newImpersonate = new PluginImpersonation())
            {
                Type ty = GetHandlerClass(type, servicename);
                if (ty == null)
                    ty = defaultType;

                // args must match a constructor of the chosen class in count and order, whether
                // that is the plugin class or the default.
                return Activator.CreateInstance(ty, args);
            }
        }

		public static IService GetService(ServiceInfo info)
		{
			ServiceData service = info.Service;
			// The instantiator lets the service create its components through GetServiceComponent,
			// so they go through the same plugin lookup.
			ServiceBackendPlugin.SCInstantiator c = new DummySCInstantiator();

			return (IService)Instantiate(PluginType.S, service.Name, typeof(Service), info, c);
		}

		public static IServiceComponent GetServiceComponent(ServiceComponentData data, IService service)
		{
			return (IServiceComponent)Instantiate(PluginType.SC, data.Name, typeof(ServiceComponent), data, service);
		}

		public static IServiceComponentInstance GetServiceComponentInstance(ServiceComponentInstanceData data)
		{
			return (IServiceComponentInstance)Instantiate(PluginType.SCI, data.Name, typeof(ServiceComponentInstance), data);
		}

		public static IVirtualService GetVirtualService(VirtualServiceInfo info, SiteData site, ServiceBackendPlugin.VSCInstantiator i)
		{
			VirtualServiceData service = info.VirtualService;

			// Virtual services and users are looked up by the ServiceName of their data;
			// components use their own Name.
			return (IVirtualService)Instantiate(PluginType.VS, service.ServiceName, typeof(VirtualService), info, site, i);
		}

		public static IVirtualServiceComponent GetVirtualServiceComponent(VirtualServiceComponentData data, IVirtualService vs, SiteData site)
		{
			return (IVirtualServiceComponent)Instantiate(PluginType.VSC, data.Name, typeof(VirtualServiceComponent), data, vs, site);
		}

		public static IVirtualServiceUser GetVirtualServiceUser(VirtualServiceUserInfo info, IVirtualService service, UserData user, ServiceBackendPlugin.VSCUInstantiator i)
		{
			VirtualServiceUserData data = info.User;

			return (IVirtualServiceUser)Instantiate(PluginType.VSU, data.ServiceName, typeof(VirtualServiceUser), info, service, user, i);
		}

		public static IVirtualServiceComponentUser GetVirtualServiceComponentUser(VirtualServiceComponentUserData data, IVirtualServiceComponent component, IVirtualService service, IVirtualServiceUser vsu, UserData user)
		{
			return (IVirtualServiceComponentUser)Instantiate(PluginType.VSCU, data.Name, typeof(VirtualServiceComponentUser), data, component, service, vsu, user);
		}

		class DummySCInstantiator : ServiceBackendPlugin.SCInstantiator
		{
			public ServiceBackendPlugin.IServiceComponent GetComponent(ServiceComponentData csd, ServiceBackendPlugin.IService service)
			{
				return SvcManager.GetServiceComponent(csd, service);
			}
		}

		/// <summary>
		/// Runs a plugin method by name only if it carries SvcMethodAttribute and mode reaches its
		/// requiredMode. Otherwise it throws UnknownSvcMethodException or
		/// SvcMethodForbiddenException before anything runs.
		/// </summary>
		public static object InvokeSvcMethod(ServiceBackendPlugin.IPlugin handler, string method, UpdateMode mode, object[] args)
		{
			MethodInfo info = handler.GetType().GetMethod(method);

			ServiceBackendPlugin.SvcMethodAttribute[] attrs = (ServiceBackendPlugin.SvcMethodAttribute[])info.GetCustomAttributes(typeof(ServiceBackendPlugin.SvcMethodAttribute), true);
			ActionLogAttribute[] logattrs = (ActionLogAttribute[])info.GetCustomAttributes(typeof(ActionLogAttribute), true);

			if (attrs.Length == 0)
			{
				throw new UnknownSvcMethodException(method);
			}

			// Enum values compare by order, so a higher mode unlocks every method that requires a
			// lower one.
			if (mode < attrs[0].requiredMode)
			{
				throw new SvcMethodForbiddenException(method);
			}

			//
			// Adjust log record if necessary
			// 
			if (logattrs.Length > 0)
			{
				// An ActionLogAttribute on the plugin method replaces the current main action's
				// description and records its level as a field.
				ActionLog.ResetMainActionDescription(logattrs[0].Description);
				ActionLog.SetMainActionField("LogLevel", (int)logattrs[0].Level);
			}

			// Execute the method
			object result;
            using (new PluginImpersonation())
            {
                 // Exceptions from the plugin arrive wrapped in TargetInvocationException.
                 result = info.Invoke(handler, args);
            }

			return result;
		}
	}
#endregion




    /// <summary>
    /// Impersonates the service account from construction until Dispose. Use it in a using block so
    /// the impersonation ends on every exit path.
    /// </summary>
    public class PluginImpersonation: IDisposable
    {
        WindowsImpersonationContext wic;

        public PluginImpersonation()
        {
            // If this returns null, Dispose does nothing.
            wic = MinonexProvengine.ImpersonateServiceAcct();
        }
        public void Dispose()
        {
            if (wic != null)
            {
                if (wic != null)
                    wic.Undo();

                // Clearing the context makes a second Dispose a no-op.
                wic = null;
            }
        }
    }
    
}
