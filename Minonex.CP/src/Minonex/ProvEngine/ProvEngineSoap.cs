/*
 * Exposes the provisioning engine as an ASMX SOAP web service. Each web method takes typed SOAP
 * parameters, hands them to the inherited InvokeMethod, and returns the engine's result cast to
 * the declared return type. Void methods discard the engine's result. None of the methods checks
 * its arguments, keeps state or catches exceptions. An exception from InvokeMethod or from a
 * result cast reaches ASP.NET, which returns it to the caller as a SOAP fault. The calls are
 * independent of one another; the only link between them is that Add and Get methods return key
 * and data types that other methods take as input.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WebServices;
namespace Minonex.ProvEngine 
{
	/// <summary>
	/// Every operation on this service forwards to the provisioning engine through the base class's
	/// InvokeMethod, passing the operation name as a string and the arguments as a positional
	/// object array. The engine resolves the call by that string, so renaming a C# method here does
	/// not rename the engine call. Changing only the string, or reordering the array, changes which
	/// engine operation receives which value.
	/// </summary>
	[WebServiceAttribute (Namespace = "http://minonex.com/MinonexProvengine/")]
		public class ProvEngineSoap : PEConnectionProxyWrapper
	{
		/// <summary>
		/// WebMethod(false) sets EnableSession to false, so no ASP.NET session state is available
		/// to any operation here. SoapHeaderAttribute("AuthInfo") binds the incoming SOAP header to
		/// a member named AuthInfo, which must exist on this class or its base. Each operation
		/// repeats both attributes; an operation added without the header attribute does not
		/// receive the header.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ValidateLicense() 
		{
			// Calls with no arguments use the InvokeMethod overload that takes only the operation
			// name.
			base.InvokeMethod("ValidateLicense");
		}
		/// <summary>
		/// Mirrors ValidateLicense and differs from it only in the operation name the engine
		/// receives. Any value InvokeMethod returns is discarded because the method is void.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute("AuthInfo")]
			public void ValidateLicenseForCLI() 
		{
			base.InvokeMethod("ValidateLicenseForCLI");
		}
		/// <summary>
		/// Along with GetPowertoolsListForCLI and GetSkinsListForCLI, this returns a plain array
		/// rather than one of the list wrapper types used elsewhere in the class. The tool type
		/// string comes before the SearchObject.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute("AuthInfo")]
			public DatabaseToolsData[] GetDBToolsListForCLI(string tooltype, SearchObject search) 
		{
			// The cast expects the engine to return exactly this array type. A different runtime
			// type throws InvalidCastException here, while a null return passes through unchanged.
			return (DatabaseToolsData[])base.InvokeMethod("GetDBToolsListForCLI", new Object[]  {tooltype, search});
		}
		/// <summary>
		/// Takes a single name string and no SearchObject, unlike the database tools listing above.
		/// Filtering can therefore be passed only through that one string.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public PowertoolsData[] GetPowertoolsListForCLI(string powertoolname) 
		{
			return (PowertoolsData[])base.InvokeMethod("GetPowertoolsListForCLI", new Object[]  {powertoolname});
		}
		/// <summary>
		/// The whole DatabaseToolsData object goes with an action string. The action value is not
		/// checked here, and whatever the engine returns is dropped. EditSkin takes the same pair
		/// but returns an int.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void EditDatabaseTool(DatabaseToolsData data, string action) 
		{
			base.InvokeMethod("EditDatabaseTool", new Object[]  {data, action});
		}
		/// <summary>
		/// The tool is identified by a string id rather than by the DatabaseToolsData object that
		/// EditDatabaseTool takes. DeleteSkin follows the same pattern.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteDatabaseTool(string id) 
		{
			base.InvokeMethod("DeleteDatabaseTool", new Object[]  {id});
		}
		/// <summary>
		/// The licenseFile string is forwarded as the single argument, without being read or
		/// checked here.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public string SetLicenseInformation(string licenseFile) 
		{
			// The engine returns a License object, but only its ResponseMessage goes back to the
			// caller. A null result from the engine throws NullReferenceException here rather than
			// returning null.
			Minonex.WVH.License license = (Minonex.WVH.License)base.InvokeMethod("SetLicenseInformation", new Object[]  {licenseFile});
			return license.ResponseMessage;
		}
		/// <summary>
		/// Returns the whole License object, while SetLicenseInformation reduces the same type to
		/// its ResponseMessage string. Here License resolves through the using directives, whereas
		/// SetLicenseInformation names Minonex.WVH.License in full.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public License GetLicenseInformation() 
		{
			return (License)base.InvokeMethod("GetLicenseInformation");
		}
		/// <summary>
		/// Takes only a SearchObject, the filter type that many list operations below also take as
		/// their first or only argument.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SearchDataList GetSearchDataList(SearchObject search) 
		{
			return (SearchDataList)base.InvokeMethod("GetSearchDataList", new Object[]  {search});
		}
		/// <summary>
		/// The ReportType value is the single argument, and the whole report comes back as one
		/// string cast from the engine's object result.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public string GetCSVReport(ReportType type) 
		{
			return (string)base.InvokeMethod("GetCSVReport", new Object[]  {type});
		}
		/// <summary>
		/// The setter takes a whole plugin record and has no separate server key argument. The list
		/// call below is keyed by SystemServerKey instead.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetSystemServerPluginData(SystemServerPluginData plugin) 
		{
			base.InvokeMethod("SetSystemServerPluginData", new Object[]  {plugin});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SystemServerPluginData[] GetSystemServerPluginList(SystemServerKey server) 
		{
			return (SystemServerPluginData[])base.InvokeMethod("GetSystemServerPluginList", new Object[]  {server});
		}
		/// <summary>
		/// DeleteSystemServer, RebootSystemServer, SuspendSystemServer and ResumeSystemServer share
		/// one shape: a SystemServerKey goes in and nothing comes out. A caller learns that a call
		/// failed only through the SOAP fault.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteSystemServer(SystemServerKey server) 
		{
			base.InvokeMethod("DeleteSystemServer", new Object[]  {server});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void RebootSystemServer(SystemServerKey server) 
		{
			base.InvokeMethod("RebootSystemServer", new Object[]  {server});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendSystemServer(SystemServerKey server) 
		{
			base.InvokeMethod("SuspendSystemServer", new Object[]  {server});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResumeSystemServer(SystemServerKey server) 
		{
			base.InvokeMethod("ResumeSystemServer", new Object[]  {server});
		}
		/// <summary>
		/// Takes the full SystemServerData with no separate key, while GetSystemServer returns that
		/// same type for a SystemServerKey. Reading, changing and writing a server back therefore
		/// goes through these two calls.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetSystemServerData(SystemServerData server) 
		{
			base.InvokeMethod("SetSystemServerData", new Object[]  {server});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SystemServerData GetSystemServer(SystemServerKey server) 
		{
			return (SystemServerData)base.InvokeMethod("GetSystemServer", new Object[]  {server});
		}
		/// <summary>
		/// Returns the SystemServerList wrapper type rather than an array. GetActionLogList below
		/// has the same shape with ActionLogList.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SystemServerList GetSystemServerList(SearchObject search) 
		{
			return (SystemServerList)base.InvokeMethod("GetSystemServerList", new Object[]  {search});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ActionLogList GetActionLogList(SearchObject search) 
		{
			return (ActionLogList)base.InvokeMethod("GetActionLogList", new Object[]  {search});
		}
		/// <summary>
		/// The template is identified by an int, while GetEmailTemplates lists templates as an
		/// EmailTemplateList. The values go in the order id, from address, subject, data. The three
		/// strings share one type, so swapping two of them compiles and silently sends each value
		/// to the wrong engine parameter.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetEmailTemplateData(int templateID, string fromAddress, string subject, string data) 
		{
			base.InvokeMethod("SetEmailTemplateData", new Object[]  {templateID, fromAddress, subject, data});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EmailTemplateList GetEmailTemplates(SearchObject search) 
		{
			return (EmailTemplateList)base.InvokeMethod("GetEmailTemplates", new Object[]  {search});
		}
		/// <summary>
		/// The result is an untyped EDictionary. Its keys and value types are set by the engine.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate) 
		{
			// The four arguments go to the engine in the order o, t, fromDate, toDate. Both dates
			// are DateTime values sent as received, with no range check here, so a fromDate later
			// than toDate is left for the engine to handle.
			return (EDictionary)base.InvokeMethod("GetOUBandwidthData", new Object[]  {o, t, fromDate, toDate});
		}
		/// <summary>
		/// No arguments go with this call, so the request carries only the operation name.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void CollectUsage() 
		{
			base.InvokeMethod("CollectUsage");
		}
		/// <summary>
		/// This method and GetOUHistoricalStatisticInfo differ only in their first key,
		/// SystemServerKey or OUKey. Both return a HistoricalStatisticList.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public HistoricalStatisticList GetServerHistoricalStatisticInfo(SystemServerKey serverID, StatisticInstanceKey stat, DateTime from, DateTime to, StatisticInterval interval) 
		{
			// The interval is the last array element, after the date range. Keep this order in
			// step with the engine's parameter list.
			return (HistoricalStatisticList)base.InvokeMethod("GetServerHistoricalStatisticInfo", new Object[]  {serverID, stat, from, to, interval});
		}
		/// <summary>
		/// Takes the same key, statistic and date range as the historical call above but no
		/// interval. It returns a single Int64 instead of a list.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Int64 GetServerStatisticDiff(SystemServerKey serverID, StatisticInstanceKey stat, DateTime from, DateTime to) 
		{
			// Unboxing to Int64 throws if the engine returns null or any boxed type other than
			// long, such as int. An int result needs a Convert call instead of this cast.
			return (Int64)base.InvokeMethod("GetServerStatisticDiff", new Object[]  {serverID, stat, from, to});
		}
		/// <summary>
		/// The argument array has the same five positions as the server variant: key, statistic,
		/// from, to, interval.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public HistoricalStatisticList GetOUHistoricalStatisticInfo(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to, StatisticInterval interval) 
		{
			return (HistoricalStatisticList)base.InvokeMethod("GetOUHistoricalStatisticInfo", new Object[]  {ou, stat, from, to, interval});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Int64 GetOUStatisticDiff(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to) 
		{
			// The same unboxing rule applies as for GetServerStatisticDiff: the engine must return
			// a boxed long, never null.
			return (Int64)base.InvokeMethod("GetOUStatisticDiff", new Object[]  {ou, stat, from, to});
		}
		/// <summary>
		/// Returns nothing, so a caller cannot tell from the result how the engine used the data.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void CollectStatistic(string data) 
		{
			// The raw data string goes through unparsed; any format rules are enforced by the
			// engine.
			base.InvokeMethod("CollectStatistic", new Object[]  {data});
		}
		/// <summary>
		/// This method and GetServerStatusLogs take the same SearchObject and both return
		/// MonitorLogDataList. Only the operation name tells them apart.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public MonitorLogDataList GetCurrentServerStatus(SearchObject search) 
		{
			return (MonitorLogDataList)base.InvokeMethod("GetCurrentServerStatus", new Object[]  {search});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public MonitorLogDataList GetServerStatusLogs(SearchObject search) 
		{
			return (MonitorLogDataList)base.InvokeMethod("GetServerStatusLogs", new Object[]  {search});
		}
		/// <summary>
		/// Takes no arguments, so the call cannot be narrowed to particular servers from this side.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UpdateServersStatus() 
		{
			base.InvokeMethod("UpdateServersStatus");
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ImportUsersFromBackup(ExportImportOptionsUser[] exportimportoptions) 
		{
			// The options array goes to the engine as a single argument, not spread into separate
			// arguments. A null or empty array is passed on as is.
			base.InvokeMethod("ImportUsersFromBackup", new Object[]  {exportimportoptions});
		}
		/// <summary>
		/// ExportUsers and ExportSites return nothing. GetExportList is the listing call this class
		/// offers for exports.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ExportUsers(ExportImportOptionsUser[] exportimportoptions) 
		{
			base.InvokeMethod("ExportUsers", new Object[]  {exportimportoptions});
		}
		/// <summary>
		/// The site import and export take ExportImportOptionsSite[], and the user pair takes
		/// ExportImportOptionsUser[]. The two option types cannot be mixed in one call.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ImportSites(ExportImportOptionsSite[] exportimportoptions) 
		{
			base.InvokeMethod("ImportSites", new Object[]  {exportimportoptions});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ExportSites(ExportImportOptionsSite[] exportimportoptions) 
		{
			base.InvokeMethod("ExportSites", new Object[]  {exportimportoptions});
		}
		/// <summary>
		/// Returns an ExportList wrapper for a SearchObject, the same search-to-list shape as the
		/// server and log listings.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ExportList GetExportList(SearchObject search) 
		{
			return (ExportList)base.InvokeMethod("GetExportList", new Object[]  {search});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UnReserveIPAddresses(string[] ips, string description) 
		{
			// Both the IP list and the description travel as two elements of the argument array;
			// the strings are not validated here.
			base.InvokeMethod("UnReserveIPAddresses", new Object[]  {ips, description});
		}
		/// <summary>
		/// Has the same argument list as UnReserveIPAddresses. If the two operation strings are
		/// mixed up, the request goes to the other operation with no compile-time error.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ReserveIPAddresses(string[] ips, string description) 
		{
			base.InvokeMethod("ReserveIPAddresses", new Object[]  {ips, description});
		}	
		/// <summary>
		/// Scope data comes back in three shapes: one ScopeInfo for an address here, ScopeInfo[]
		/// for a ScopeKey from GetScopeInfoArray, and a ScopeInfoList for a search from
		/// GetScopeInfoList.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ScopeInfo GetScopeInfoForIPAddress(string ip) 
		{
			return (ScopeInfo)base.InvokeMethod("GetScopeInfoForIPAddress", new Object[]  {ip});
		}
		/// <summary>
		/// Uses the InvokeMethod overload that takes no argument array, and casts the result to
		/// ScopeSummary.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ScopeSummary GetScopeSummary() 
		{
			return (ScopeSummary)base.InvokeMethod("GetScopeSummary");
		}	
		/// <summary>
		/// Takes the same ScopeInfo type that AddScope takes, but without AddScope's two flags.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UpdateScope(ScopeInfo sd) 
		{
			base.InvokeMethod("UpdateScope", new Object[]  {sd});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ScopeInfo[] GetScopeInfoArray(ScopeKey sKey) 
		{
			return (ScopeInfo[])base.InvokeMethod("GetScopeInfoArray", new Object[]  {sKey});
		}
		/// <summary>
		/// The SearchObject comes first and the ScopeKey second. Reversing them in the array
		/// changes which value reaches which engine parameter.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public IPAddressDataCollection GetIPAddressDataCollection(SearchObject search, ScopeKey sKey) 
		{
			return (IPAddressDataCollection)base.InvokeMethod("GetIPAddressDataCollection", new Object[]  {search, sKey});
		}
		/// <summary>
		/// The string array parameter is wrapped as the one element of a new object array, so the
		/// engine receives a single string[] value. If a string[] were passed directly where
		/// object[] is expected, C# array covariance would turn each address into a separate
		/// argument.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteIPs(string[] ip) 
		{
			base.InvokeMethod("DeleteIPs", new Object[]  {ip});
		}
		/// <summary>
		/// Takes one address, while DeleteIPs takes many. No address format is checked here.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ReleaseIP(string ip) 
		{
			base.InvokeMethod("ReleaseIP", new Object[]  {ip});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public IPAddressData AllocateIP(string subnetMask, string subnetIP, string description) 
		{
			// The argument order is mask, subnet IP, then description, which differs from the
			// order in which callers often write a subnet. Keep it matching the engine's
			// signature.
			return (IPAddressData)base.InvokeMethod("AllocateIP", new Object[]  {subnetMask, subnetIP, description});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void AllocateManualIP(string subnetMask, string manualIP, string description) 
		{
			// Unlike AllocateIP, nothing comes back, so the caller cannot see the stored record
			// without a further lookup.
			base.InvokeMethod("AllocateManualIP", new Object[]  {subnetMask, manualIP, description});
		}		
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void AddIPs(ScopeKey sKey, string startIP, string endIP) 
		{
			// The start and end of the range are plain strings; ordering and format checks happen
			// in the engine.
			base.InvokeMethod("AddIPs", new Object[]  {sKey, startIP, endIP});
		}
		/// <summary>
		/// Takes a ScopeKey, while AddScope and UpdateScope take ScopeInfo.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteScope(ScopeKey sKey) 
		{
			base.InvokeMethod("DeleteScope", new Object[]  {sKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void AddScope(ScopeInfo sd, bool addIPs, bool completeRange) 
		{
			// The two flags are forwarded positionally. Swapping addIPs and completeRange compiles
			// but changes their meaning in the engine.
			base.InvokeMethod("AddScope", new Object[]  {sd, addIPs, completeRange});
		}		
		/// <summary>
		/// The available flag is the second element, after the search. It is boxed and forwarded
		/// unchanged.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ScopeInfoList GetScopeInfoList(SearchObject search, bool available) 
		{
			return (ScopeInfoList)base.InvokeMethod("GetScopeInfoList", new Object[]  {search, available});
		}
		/// <summary>
		/// Takes a CapacityData and returns a ResourceData. Types from Minonex.ResourceManager are
		/// written with their full namespace throughout this group, while QuotaData is not.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.ResourceData GetRealResource(Minonex.ResourceManager.CapacityData capacity) 
		{
			return (Minonex.ResourceManager.ResourceData)base.InvokeMethod("GetRealResource", new Object[]  {capacity});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void RevokeCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.RoleData role, Minonex.ResourceManager.QuotaGroupData quotaGroup, QuotaData[] quotas) 
		{
			// There are four positional arguments here, with the quotas last. DelegateCapacity
			// uses a different order (pool, quota group, ou, quotas), so the two calls are not
			// symmetric.
			base.InvokeMethod("RevokeCapacity", new Object[]  {srcPool, role, quotaGroup, quotas});
		}
		/// <summary>
		/// Takes a CapacityData, the type that DelegateCapacity and TransferCapacity return. Quotas
		/// are the second and last element.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UndelegateCapacity(Minonex.ResourceManager.CapacityData capacity, QuotaData[] quotas) 
		{
			base.InvokeMethod("UndelegateCapacity", new Object[]  {capacity, quotas});
		}
		/// <summary>
		/// The order is source pool, quota group, OU key, quotas. The result is cast to
		/// CapacityData.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityData DelegateCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.QuotaGroupData quotaGroup, OUKey ou, QuotaData[] quotas) 
		{
			return (Minonex.ResourceManager.CapacityData)base.InvokeMethod("DelegateCapacity", new Object[]  {srcPool, quotaGroup, ou, quotas});
		}
		/// <summary>
		/// The order is capacity, target pool, quotas. Like DelegateCapacity, it returns the
		/// resulting CapacityData.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityData TransferCapacity(Minonex.ResourceManager.CapacityData capacity, Minonex.ResourceManager.PoolData targetPool, QuotaData[] quotas) 
		{
			return (Minonex.ResourceManager.CapacityData)base.InvokeMethod("TransferCapacity", new Object[]  {capacity, targetPool, quotas});
		}	
		/// <summary>
		/// Takes only a CapacityData, with no SearchObject. GetResourceAllocations takes a search
		/// and then a resource, and both return a CapacityDataList.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityDataList GetCapacityAllocations(Minonex.ResourceManager.CapacityData capacity) 
		{
			return (Minonex.ResourceManager.CapacityDataList)base.InvokeMethod("GetCapacityAllocations", new Object[]  {capacity});
		}
		/// <summary>
		/// This method and ListAddedCapacitiesInPool have identical signatures: search, then pool.
		/// The operation name alone selects which list the engine builds.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityDataList ListUsedCapacitiesInPool(SearchObject search, Minonex.ResourceManager.PoolData pool) 
		{
			return (Minonex.ResourceManager.CapacityDataList)base.InvokeMethod("ListUsedCapacitiesInPool", new Object[]  {search, pool});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityDataList ListAddedCapacitiesInPool(SearchObject search, Minonex.ResourceManager.PoolData pool) 
		{
			return (Minonex.ResourceManager.CapacityDataList)base.InvokeMethod("ListAddedCapacitiesInPool", new Object[]  {search, pool});
		}
		/// <summary>
		/// Search comes first and RoleData second. RevokeCapacity is the other method here that
		/// takes a RoleData.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityDataList ListRoleCapacities(SearchObject search, Minonex.ResourceManager.RoleData role) 
		{
			return (Minonex.ResourceManager.CapacityDataList)base.InvokeMethod("ListRoleCapacities", new Object[]  {search, role});
		}
		/// <summary>
		/// Takes only the SearchObject, with no pool or role to scope the listing.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityDataList ListCapacities(SearchObject search) 
		{
			return (Minonex.ResourceManager.CapacityDataList)base.InvokeMethod("ListCapacities", new Object[]  {search});
		}
		/// <summary>
		/// The getQuotas flag is the second element. The result is CapacityDetails, not
		/// CapacityData, in the same way that GetResource returns ResourceDetails rather than
		/// ResourceData.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public CapacityDetails GetCapacity(Minonex.ResourceManager.CapacityData capacity, bool getQuotas) 
		{
			return (CapacityDetails)base.InvokeMethod("GetCapacity", new Object[]  {capacity, getQuotas});
		}
		/// <summary>
		/// The order is search, quota group, pool, and the result is a ResourceDataList.
		/// ListAllocatableResources below uses search, pool, VirtualServiceInfo and returns a
		/// ResourceDetails array instead.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.ResourceDataList ListDelegatableResources(SearchObject so, Minonex.ResourceManager.QuotaGroupData qg, Minonex.ResourceManager.PoolData pool) 
		{
			return (Minonex.ResourceManager.ResourceDataList)base.InvokeMethod("ListDelegatableResources", new Object[]  {so, qg, pool});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResourceDetails[] ListAllocatableResources(SearchObject so, Minonex.ResourceManager.PoolData pool, VirtualServiceInfo vsi) 
		{
			return (ResourceDetails[])base.InvokeMethod("ListAllocatableResources", new Object[]  {so, pool, vsi});
		}
		/// <summary>
		/// Takes the ResourceData alone. DelegateResource adds the target OUKey and returns the
		/// delegated ResourceData.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UndelegateResource(Minonex.ResourceManager.ResourceData rd) 
		{
			base.InvokeMethod("UndelegateResource", new Object[]  {rd});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.ResourceData DelegateResource(Minonex.ResourceManager.ResourceData resource, OUKey ou) 
		{
			return (Minonex.ResourceManager.ResourceData)base.InvokeMethod("DelegateResource", new Object[]  {resource, ou});
		}
		/// <summary>
		/// The resource comes first and its quotas second. The updated ResourceData is returned.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.ResourceData UpdateResource(Minonex.ResourceManager.ResourceData resource, QuotaData[] quotas) 
		{
			return (Minonex.ResourceManager.ResourceData)base.InvokeMethod("UpdateResource", new Object[]  {resource, quotas});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.CapacityDataList GetResourceAllocations(SearchObject search, Minonex.ResourceManager.ResourceData resource) 
		{
			return (Minonex.ResourceManager.CapacityDataList)base.InvokeMethod("GetResourceAllocations", new Object[]  {search, resource});
		}
		/// <summary>
		/// Takes the same ResourceData type that RegisterServer returns.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UnregisterServer(Minonex.ResourceManager.ResourceData resource) 
		{
			base.InvokeMethod("UnregisterServer", new Object[]  {resource});
		}
		/// <summary>
		/// Four values go in the order resource, service component keys, configs, quotas. The
		/// EDictionary[] configs array and the ServiceComponentKey[] array are separate arguments,
		/// and nothing here compares their lengths.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.ResourceData RegisterServer(Minonex.ResourceManager.ResourceData resourceData, Minonex.WVH.ServiceComponentKey[] serviceComponents, EDictionary[] configs, QuotaData[] quotas) 
		{
			return (Minonex.ResourceManager.ResourceData)base.InvokeMethod("RegisterServer", new Object[]  {resourceData, serviceComponents, configs, quotas});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResourceDetailsList ListResourcesInPool(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.PoolData pool, bool returnServices, bool returnServiceComponents, bool returnQuotas) 
		{
			// The three return flags follow the search and pool in the order services, service
			// components, quotas. ListOUResources and ListResources keep the same relative order.
			return (ResourceDetailsList)base.InvokeMethod("ListResourcesInPool", new Object[]  {search, pool, returnServices, returnServiceComponents, returnQuotas});
		}
		/// <summary>
		/// Uses the same three return flags as ListResourcesInPool, with an OUKey in place of the
		/// pool, so each flag keeps its array index of 2, 3 and 4.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResourceDetailsList ListOUResources(SearchObject search, OUKey ou, bool returnServices, bool returnServiceComponents, bool returnQuotas) 
		{
			return (ResourceDetailsList)base.InvokeMethod("ListOUResources", new Object[]  {search, ou, returnServices, returnServiceComponents, returnQuotas});
		}
		/// <summary>
		/// With no second key, the flags move down one place. returnServices sits at index 1 here
		/// but at index 2 in the pool and OU variants.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResourceDetailsList ListResources(SearchObject search, bool returnServices, bool returnServiceComponents, bool returnQuotas) 
		{
			return (ResourceDetailsList)base.InvokeMethod("ListResources", new Object[]  {search, returnServices, returnServiceComponents, returnQuotas});
		}
		/// <summary>
		/// The getQuotas flag follows the resource, as in GetCapacity.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResourceDetails GetResource(Minonex.ResourceManager.ResourceData resource, bool getQuotas) 
		{
			return (ResourceDetails)base.InvokeMethod("GetResource", new Object[]  {resource, getQuotas});
		}
		/// <summary>
		/// DeletePool returns nothing, while UpdatePool and AddPool return the PoolData the engine
		/// gives back.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeletePool(Minonex.ResourceManager.PoolData pool) 
		{
			base.InvokeMethod("DeletePool", new Object[]  {pool});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.PoolData UpdatePool(Minonex.ResourceManager.PoolData pool) 
		{
			return (Minonex.ResourceManager.PoolData)base.InvokeMethod("UpdatePool", new Object[]  {pool});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.PoolData AddPool(Minonex.ResourceManager.PoolData pool) 
		{
			return (Minonex.ResourceManager.PoolData)base.InvokeMethod("AddPool", new Object[]  {pool});
		}
		/// <summary>
		/// The result is an array of ResellerServiceInfo, the same element type that
		/// GetResellerCapacity returns.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResellerServiceInfo[] GetPoolCapacity(Minonex.ResourceManager.PoolData pool) 
		{
			return (ResellerServiceInfo[])base.InvokeMethod("GetPoolCapacity", new Object[]  {pool});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.PoolDataList ListPools(SearchObject search) 
		{
			return (Minonex.ResourceManager.PoolDataList)base.InvokeMethod("ListPools", new Object[]  {search});
		}
		/// <summary>
		/// Both the argument and the result are PoolData. The argument identifies the pool to look
		/// up.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.PoolData GetPool(Minonex.ResourceManager.PoolData pool) 
		{
			return (Minonex.ResourceManager.PoolData)base.InvokeMethod("GetPool", new Object[]  {pool});
		}

		/// <summary>
		/// Like the other dictionary results, the summary's keys and value types are set by the
		/// engine.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EDictionary GetResellerUsageSummary(OUKey oukey)
		{
			return (EDictionary)base.InvokeMethod("GetResellerUsageSummary", new Object[] { oukey });
		}

		/// <summary>
		/// The OU key comes first and the source pool second. GetResellerCapacity takes the same
		/// pair but returns ResellerServiceInfo[] instead of CapacityDetails[].
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public CapacityDetails[] GetSiteCapacity(OUKey ou, Minonex.ResourceManager.PoolData srcPool) 
		{
			return (CapacityDetails[])base.InvokeMethod("GetSiteCapacity", new Object[]  {ou, srcPool});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResellerServiceInfo[] GetResellerCapacity(OUKey ou, Minonex.ResourceManager.PoolData srcPool) 
		{
			return (ResellerServiceInfo[])base.InvokeMethod("GetResellerCapacity", new Object[]  {ou, srcPool});
		}
		/// <summary>
		/// Returns a plain QuotaTypeData array rather than a list wrapper, for a SearchObject
		/// filter.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Minonex.ResourceManager.QuotaTypeData[] ListQuotaTypes(SearchObject search) 
		{
			return (Minonex.ResourceManager.QuotaTypeData[])base.InvokeMethod("ListQuotaTypes", new Object[]  {search});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public object InvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, string method, object[] args) 
		{
			// The method name and args are forwarded to the engine untouched, to be invoked on the
			// target it identifies. Both the result and the argument values are typed object, so
			// SOAP serialization must be able to handle whatever runtime types they hold.
			return base.InvokeMethod("InvokeSvcMethodOnVirtualServiceComponentUser", new Object[]  {vscuKey, method, args});
		}
		/// <summary>
		/// The args array is nested as the third element, so the engine receives three values
		/// whatever its length. For args holding two items, the outer array is {vsKey, method,
		/// args} with length 3, not 4.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, string method, object[] args) 
		{
			return base.InvokeMethod("InvokeSvcMethodOnVirtualService", new Object[]  {vsKey, method, args});
		}
		/// <summary>
		/// Same three-element shape as the other generic invokes, keyed here by a
		/// ServiceComponentKey.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public object InvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, string method, object[] args) 
		{
			return base.InvokeMethod("InvokeSvcMethodOnServiceComponent", new Object[]  {scKey, method, args});
		}
		/// <summary>
		/// Same shape again, keyed by a ServiceKey. The untyped result is returned without a cast.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public object InvokeSvcMethodOnService(ServiceKey sKey, string method, object[] args) 
		{
			return base.InvokeMethod("InvokeSvcMethodOnService", new Object[]  {sKey, method, args});
		}
		/// <summary>
		/// Despite its name, this method takes a VirtualServiceComponentKey as its key. Otherwise
		/// it matches the other invokes.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args) 
		{
			return base.InvokeMethod("InvokeSvcMethodOnSite", new Object[]  {vsc, method, args});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public object InvokeSvcMethodOnServer(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey, string method, object[] args) 
		{
			// This is the only generic invoke that takes two keys, the resource and then the
			// service component key, before the method name.
			return base.InvokeMethod("InvokeSvcMethodOnServer", new Object[]  {resource, scKey, method, args});
		}
		/// <summary>
		/// ResumeVirtualService and SuspendVirtualService take only the VirtualServiceKey and
		/// return nothing.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResumeVirtualService(VirtualServiceKey vskey) 
		{
			base.InvokeMethod("ResumeVirtualService", new Object[]  {vskey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendVirtualService(VirtualServiceKey vskey) 
		{
			base.InvokeMethod("SuspendVirtualService", new Object[]  {vskey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void MoveVirtualService(VirtualServiceKey vskey, int resourceId) 
		{
			// resourceId is a plain int, while other calls identify a resource with ResourceData.
			base.InvokeMethod("MoveVirtualService", new Object[]  {vskey, resourceId});
		}
		/// <summary>
		/// Writes an EDictionary config, while GetVirtualServiceComponent returns a
		/// VirtualServiceComponentData. What is read back is not the same type as what is written.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey, EDictionary config) 
		{
			base.InvokeMethod("SetVirtualServiceComponent", new Object[]  {vscKey, config});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey) 
		{
			return (VirtualServiceComponentData)base.InvokeMethod("GetVirtualServiceComponent", new Object[]  {vscKey});
		}
		/// <summary>
		/// The resume and suspend pair for components mirrors the virtual service pair above, keyed
		/// by VirtualServiceComponentKey.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResumeVirtualServiceComponent(VirtualServiceComponentKey vscompkey) 
		{
			base.InvokeMethod("ResumeVirtualServiceComponent", new Object[]  {vscompkey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendVirtualServiceComponent(VirtualServiceComponentKey vscompkey) 
		{
			base.InvokeMethod("SuspendVirtualServiceComponent", new Object[]  {vscompkey});
		}
		/// <summary>
		/// This method and AddServiceComponentInstance take identical arguments: resource,
		/// component key, config. Only the operation name distinguishes them.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey, EDictionary config) 
		{
			base.InvokeMethod("SetServiceComponentInstance", new Object[]  {resource, scKey, config});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ServiceComponentInstanceData GetServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey) 
		{
			return (ServiceComponentInstanceData)base.InvokeMethod("GetServiceComponentInstance", new Object[]  {resource, scKey});
		}
		/// <summary>
		/// Restart, stop and start share the pair resource then component key, and return nothing.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void RestartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey) 
		{
			base.InvokeMethod("RestartServiceComponentInstance", new Object[]  {resource, scKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void StopServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey) 
		{
			base.InvokeMethod("StopServiceComponentInstance", new Object[]  {resource, scKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void StartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey) 
		{
			base.InvokeMethod("StartServiceComponentInstance", new Object[]  {resource, scKey});
		}
		/// <summary>
		/// Takes the resource alone and returns the instances as a plain array.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ServiceComponentInstanceData[] GetServiceComponentInstanceList(Minonex.ResourceManager.ResourceData resource) 
		{
			return (ServiceComponentInstanceData[])base.InvokeMethod("GetServiceComponentInstanceList", new Object[]  {resource});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void AddServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey, EDictionary config) 
		{
			base.InvokeMethod("AddServiceComponentInstance", new Object[]  {resource, scKey, config});
		}
		/// <summary>
		/// Returns a ServiceComponentData, while SetServiceComponentConfig writes a bare
		/// EDictionary for the same key.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent) 
		{
			return (ServiceComponentData)base.InvokeMethod("GetServiceComponentConfig", new Object[]  {serviceComponent});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetServiceComponentConfig(ServiceComponentKey serviceComponent, EDictionary config) 
		{
			base.InvokeMethod("SetServiceComponentConfig", new Object[]  {serviceComponent, config});
		}
		/// <summary>
		/// Uses the no-argument InvokeMethod overload and casts the result to a ServiceInfo array.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ServiceInfo[] GetServiceInfoList() 
		{
			return (ServiceInfo[])base.InvokeMethod("GetServiceInfoList");
		}
		/// <summary>
		/// The reseller-level pair reads and writes an EDictionary for a ServiceKey.
		/// SetServiceConfig takes the same argument types.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetResellerServiceConfig(ServiceKey service, EDictionary config) 
		{
			base.InvokeMethod("SetResellerServiceConfig", new Object[]  {service, config});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EDictionary GetResellerServiceConfig(ServiceKey service) 
		{
			return (EDictionary)base.InvokeMethod("GetResellerServiceConfig", new Object[]  {service});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetServiceConfig(ServiceKey service, EDictionary config) 
		{
			base.InvokeMethod("SetServiceConfig", new Object[]  {service, config});
		}
		/// <summary>
		/// SuspendService and ResumeService take only a ServiceKey and return nothing.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendService(ServiceKey service) 
		{
			base.InvokeMethod("SuspendService", new Object[]  {service});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResumeService(ServiceKey service) 
		{
			base.InvokeMethod("ResumeService", new Object[]  {service});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ServiceInfo GetServiceInfo(ServiceKey service) 
		{
			return (ServiceInfo)base.InvokeMethod("GetServiceInfo", new Object[]  {service});
		}
		/// <summary>
		/// User templates follow one pattern. AddUserTemplate returns a PlanDefKey, the type that
		/// GetUserTemplateInfo and DeleteUserTemplate take, while SetUserTemplateInfo takes the
		/// UserPlanInfo itself. The site and reseller templates below repeat this pattern with
		/// their own info types.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey) 
		{
			return (UserPlanInfo)base.InvokeMethod("GetUserTemplateInfo", new Object[]  {templateKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetUserTemplateInfo(UserPlanInfo info) 
		{
			base.InvokeMethod("SetUserTemplateInfo", new Object[]  {info});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteUserTemplate(PlanDefKey templateKey) 
		{
			base.InvokeMethod("DeleteUserTemplate", new Object[]  {templateKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public PlanDefKey AddUserTemplate(UserPlanInfo info) 
		{
			return (PlanDefKey)base.InvokeMethod("AddUserTemplate", new Object[]  {info});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public UserPlanInfoList GetUserTemplateInfoList(SearchObject search) 
		{
			return (UserPlanInfoList)base.InvokeMethod("GetUserTemplateInfoList", new Object[]  {search});
		}
		/// <summary>
		/// The fullDetail flag is the second element. It is forwarded unchanged and picks how much
		/// detail the engine fills in.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public UserInfoList GetUserInfoList(SearchObject search, bool fullDetail) 
		{
			return (UserInfoList)base.InvokeMethod("GetUserInfoList", new Object[]  {search, fullDetail});
		}
		/// <summary>
		/// ResumeUser and SuspendUser take only the UserKey.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResumeUser(UserKey userKey) 
		{
			base.InvokeMethod("ResumeUser", new Object[]  {userKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendUser(UserKey userKey) 
		{
			base.InvokeMethod("SuspendUser", new Object[]  {userKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ChangeUserPassword(UserKey userKey, string oldPassword, string newPassword) 
		{
			// The old password is passed alongside the new one, so any verification of it happens
			// in the engine.
			base.InvokeMethod("ChangeUserPassword", new Object[]  {userKey, oldPassword, newPassword});
		}
		/// <summary>
		/// Removal takes VirtualServiceUserKey[], while the update and add calls take
		/// VirtualServiceUserInfo[]. The user key is the first element in each.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UserRemoveServices(UserKey user, VirtualServiceUserKey[] deadServices) 
		{
			base.InvokeMethod("UserRemoveServices", new Object[]  {user, deadServices});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices) 
		{
			base.InvokeMethod("UserUpdateServices", new Object[]  {user, existingServices});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UserAddServices(UserKey user, VirtualServiceUserInfo[] newServices) 
		{
			base.InvokeMethod("UserAddServices", new Object[]  {user, newServices});
		}
		/// <summary>
		/// The user data comes with the old password as the second element. SetAdminUserData has
		/// the same shape.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetUserData(UserData userData, string oldpassword) 
		{
			base.InvokeMethod("SetUserData", new Object[]  {userData, oldpassword});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public UserInfo GetUserInfo(UserKey userKey) 
		{
			return (UserInfo)base.InvokeMethod("GetUserInfo", new Object[]  {userKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteUser(UserKey userKey, bool forced) 
		{
			// The forced flag is forwarded unchanged. DeleteSite and DeleteReseller take the same
			// flag in the same position.
			base.InvokeMethod("DeleteUser", new Object[]  {userKey, forced});
		}
		/// <summary>
		/// The user list is a string array, passed as one element ahead of the OUKey.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ImportUsers(string[] users, OUKey oukey) 
		{
			base.InvokeMethod("ImportUsers", new Object[]  {users, oukey});
		}
		/// <summary>
		/// Returns a UserKey, the type that GetUserInfo, DeleteUser, ResumeUser and SuspendUser
		/// take.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public UserKey AddUser(UserInfo userInfo) 
		{
			return (UserKey)base.InvokeMethod("AddUser", new Object[]  {userInfo});
		}
		/// <summary>
		/// The site template calls use SitePlanInfo and SitePlanInfoList, with PlanDefKey as the
		/// key, as the user template calls do.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey) 
		{
			return (SitePlanInfo)base.InvokeMethod("GetSiteTemplateInfo", new Object[]  {templateKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetSiteTemplateInfo(SitePlanInfo info) 
		{
			base.InvokeMethod("SetSiteTemplateInfo", new Object[]  {info});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteSiteTemplate(PlanDefKey templateKey) 
		{
			base.InvokeMethod("DeleteSiteTemplate", new Object[]  {templateKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public PlanDefKey AddSiteTemplate(SitePlanInfo info) 
		{
			return (PlanDefKey)base.InvokeMethod("AddSiteTemplate", new Object[]  {info});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SitePlanInfoList GetSiteTemplateInfoList(SearchObject search) 
		{
			return (SitePlanInfoList)base.InvokeMethod("GetSiteTemplateInfoList", new Object[]  {search});
		}
		/// <summary>
		/// Takes only the site's OUKey and returns nothing.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void RefreshSiteInfo(OUKey site) 
		{
			base.InvokeMethod("RefreshSiteInfo", new Object[]  {site});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SiteRemoveServices(OUKey site, VirtualServiceKey[] deadServices, bool forced) 
		{
			// The forced flag comes after the service array. UserRemoveServices takes no such
			// flag.
			base.InvokeMethod("SiteRemoveServices", new Object[]  {site, deadServices, forced});
		}
		/// <summary>
		/// Update and add both take a site key and a VirtualServiceInfo array. Removal above takes
		/// VirtualServiceKey[] and a flag instead.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices) 
		{
			base.InvokeMethod("SiteUpdateServices", new Object[]  {site, existingServices});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SiteAddServices(OUKey site, VirtualServiceInfo[] newServices) 
		{
			base.InvokeMethod("SiteAddServices", new Object[]  {site, newServices});
		}
		/// <summary>
		/// The site key is passed separately from the SiteData, unlike SetSystemServerData, which
		/// sends the data alone.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetSiteData(OUKey site, SiteData data) 
		{
			base.InvokeMethod("SetSiteData", new Object[]  {site, data});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SiteInfo GetSiteInfo(OUKey site) 
		{
			return (SiteInfo)base.InvokeMethod("GetSiteInfo", new Object[]  {site});
		}
		/// <summary>
		/// ResumeSiteServices and SuspendSiteServices take only the site key. The CLI variant below
		/// adds two more values.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResumeSiteServices(OUKey site) 
		{
			base.InvokeMethod("ResumeSiteServices", new Object[]  {site});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendSiteServices(OUKey site) 
		{
			base.InvokeMethod("SuspendSiteServices", new Object[]  {site});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendSiteServicesForCLI(OUKey site , int ApplySettingsOn , bool IsSuspended) 
		{
			// The int and bool are forwarded unchanged; their meaning is defined by the engine.
			base.InvokeMethod("SuspendSiteServicesForCLI", new Object[]  {site , ApplySettingsOn , IsSuspended});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteSite(OUKey site, bool forced) 
		{
			base.InvokeMethod("DeleteSite", new Object[]  {site, forced});
		}
		/// <summary>
		/// AddSite returns nothing, unlike AddReseller, which returns the new OUKey. A caller has
		/// to find the created site through a later lookup.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void AddSite(SiteInfo siteInfo, UserData adminInfo) 
		{
			base.InvokeMethod("AddSite", new Object[]  {siteInfo, adminInfo});
		}
		/// <summary>
		/// The fullDetail flag follows the search, as in GetUserInfoList.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SiteInfoList GetSiteInfoList(SearchObject search, bool fullDetail) 
		{
			return (SiteInfoList)base.InvokeMethod("GetSiteInfoList", new Object[]  {search, fullDetail});
		}
		/// <summary>
		/// This method and GetSiteDataList have identical signatures and result types. The
		/// operation string alone chooses between them.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SiteDataList GetGlobalSiteDataList(SearchObject search) 
		{
			return (SiteDataList)base.InvokeMethod("GetGlobalSiteDataList", new Object[]  {search});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SiteDataList GetSiteDataList(SearchObject search) 
		{
			return (SiteDataList)base.InvokeMethod("GetSiteDataList", new Object[]  {search});
		}
		/// <summary>
		/// The reseller template calls use ResellerPlanInfo and ResellerPlanInfoList around a
		/// PlanDefKey.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey) 
		{
			return (ResellerPlanInfo)base.InvokeMethod("GetResellerTemplateInfo", new Object[]  {templateKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetResellerTemplateInfo(ResellerPlanInfo info) 
		{
			base.InvokeMethod("SetResellerTemplateInfo", new Object[]  {info});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteResellerTemplate(PlanDefKey templateKey) 
		{
			base.InvokeMethod("DeleteResellerTemplate", new Object[]  {templateKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public PlanDefKey AddResellerTemplate(ResellerPlanInfo info) 
		{
			return (PlanDefKey)base.InvokeMethod("AddResellerTemplate", new Object[]  {info});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResellerPlanInfoList GetResellerTemplateInfoList(SearchObject search) 
		{
			return (ResellerPlanInfoList)base.InvokeMethod("GetResellerTemplateInfoList", new Object[]  {search});
		}
		/// <summary>
		/// Reseller calls identify the reseller by an OUKey, the same key type the site calls use.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResellerInfo GetResellerInfo(OUKey resellerKey) 
		{
			return (ResellerInfo)base.InvokeMethod("GetResellerInfo", new Object[]  {resellerKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResumeReseller(OUKey resellerKey) 
		{
			base.InvokeMethod("ResumeReseller", new Object[]  {resellerKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendReseller(OUKey resellerKey) 
		{
			base.InvokeMethod("SuspendReseller", new Object[]  {resellerKey});
		}
		/// <summary>
		/// The argument order is key, int, bool, matching SuspendSiteServicesForCLI.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SuspendResellerForCLI(OUKey resellerKey , int ApplysettingsOn , bool IsSuspend) 
		{
			base.InvokeMethod("SuspendResellerForCLI", new Object[]  {resellerKey , ApplysettingsOn , IsSuspend});
		}
		/// <summary>
		/// Deletion takes ResellerServiceKey[], while addition takes CreateResellerServiceInfo[].
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices) 
		{
			base.InvokeMethod("ResellerDeleteServices", new Object[]  {resellerKey, deleteServices});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices) 
		{
			base.InvokeMethod("ResellerAddServices", new Object[]  {resellerKey, newServices});
		}
		/// <summary>
		/// Sends only the data. SetResellerInfo below sends data, additions and removals in one
		/// call.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetResellerData(OUKey resellerKey, ResellerData data) 
		{
			base.InvokeMethod("SetResellerData", new Object[]  {resellerKey, data});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetResellerInfo(OUKey resellerKey, ResellerData data, 
															CreateResellerServiceInfo[] newServices, 
															ResellerServiceKey[] removeServices) 
		{
			// The argument order is key, data, services to add, then services to remove. Swapping
			// the two arrays will not compile because their element types differ.
			base.InvokeMethod("SetResellerInfo", new Object[]  {resellerKey, data, 
																									 newServices, removeServices});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteReseller(OUKey resellerKey, bool forced) 
		{
			base.InvokeMethod("DeleteReseller", new Object[]  {resellerKey, forced});
		}
		/// <summary>
		/// Returns the new reseller's OUKey, the type the other reseller calls take.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo) 
		{
			return (OUKey)base.InvokeMethod("AddReseller", new Object[]  {resellerInfo, userInfo});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResellerInfoList GetResellerInfoList(SearchObject search) 
		{
			return (ResellerInfoList)base.InvokeMethod("GetResellerInfoList", new Object[]  {search});
		}
		/// <summary>
		/// GetResellerInfoList and GetResellerDataList take the same SearchObject but return
		/// different list types.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public ResellerDataList GetResellerDataList(SearchObject search) 
		{
			return (ResellerDataList)base.InvokeMethod("GetResellerDataList", new Object[]  {search});
		}
		/// <summary>
		/// The OU and global config calls share the order name, category, then data for the
		/// setters. Name and category are both strings, so swapping them compiles.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetOUConfig(string name, string category, EDictionary data) 
		{
			base.InvokeMethod("SetOUConfig", new Object[]  {name, category, data});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EDictionary GetOUConfig(string name, string category) 
		{
			return (EDictionary)base.InvokeMethod("GetOUConfig", new Object[]  {name, category});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetGlobalConfig(string name, string category, EDictionary data) 
		{
			base.InvokeMethod("SetGlobalConfig", new Object[]  {name, category, data});
		}
		/// <summary>
		/// Returns the stored config as an EDictionary, for the same name and category pair the
		/// setter uses.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EDictionary GetGlobalConfig(string name, string category) 
		{
			return (EDictionary)base.InvokeMethod("GetGlobalConfig", new Object[]  {name, category});
		}		
		/// <summary>
		/// The branding calls identify the item by a filetype string. No format or allowed values
		/// are checked here.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteBrandingBlob(string filetype) 
		{
			base.InvokeMethod("DeleteBrandingBlob", new Object[]  {filetype});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EDictionary DownloadBrandingConfig(string filetype) 
		{
			return (EDictionary)base.InvokeMethod("DownloadBrandingConfig", new Object[]  {filetype});
		}
		/// <summary>
		/// Has the same signature as DownloadBrandingConfig. The operation name is the only
		/// difference.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public EDictionary ReadBrandingConfig(string filetype)
		{
			return (EDictionary)base.InvokeMethod("ReadBrandingConfig", new Object[] { filetype});
		}
		/// <summary>
		/// Read and Download return raw bytes cast from the engine's object result, and take the
		/// same filetype string.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Byte[] ReadBrandingBlob(string filetype) 
		{
			return (Byte[])base.InvokeMethod("ReadBrandingBlob", new Object[]  {filetype});
		}		
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public Byte[] DownloadBrandingBlob(string filetype) 
		{
			return (Byte[])base.InvokeMethod("DownloadBrandingBlob", new Object[]  {filetype});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void UploadBrandingBlob(string filename, int enable, string filetype, Byte[] contents) 
		{
			// enable is an int, not a bool, and sits between filename and filetype. The byte
			// contents are the last argument.
			base.InvokeMethod("UploadBrandingBlob", new Object[]  {filename, enable, filetype, contents});
		}
		/// <summary>
		/// Takes a UserKey. AddAdminUser returns nothing, unlike AddUser, which returns the new
		/// UserKey.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteAdminUser(UserKey adminKey) 
		{
			base.InvokeMethod("DeleteAdminUser", new Object[]  {adminKey});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void AddAdminUser(UserInfo info) 
		{
			base.InvokeMethod("AddAdminUser", new Object[]  {info});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void SetAdminUserData(UserData data, string oldpassword) 
		{
			base.InvokeMethod("SetAdminUserData", new Object[]  {data, oldpassword});
		}
		/// <summary>
		/// Sends the whole UserData record, with no old password argument as in SetAdminUserData.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void ChangePasswordHintData(UserData data) 
		{
			base.InvokeMethod("ChangePasswordHintData", new Object[]  {data});
		}
		/// <summary>
		/// Takes an OUKey and casts the result to OUData.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public OUData GetOUData(OUKey key) 
		{
			return (OUData)base.InvokeMethod("GetOUData", new Object[]  {key});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public UserInfo GetAdminUserInfo(UserKey adminKey) 
		{
			return (UserInfo)base.InvokeMethod("GetAdminUserInfo", new Object[]  {adminKey});
		}
		/// <summary>
		/// The fullDetails flag follows the search, as in the user and site listings.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public UserInfoList GetAdminUserList(SearchObject search, bool fullDetails) 
		{
			return (UserInfoList)base.InvokeMethod("GetAdminUserList", new Object[]  {search, fullDetails});
		}
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public LoginInfo VerifyLogin() 
		{
			// VerifyLogin takes no arguments, so the identity it checks can only come from the
			// AuthInfo header.
			return (LoginInfo)base.InvokeMethod("VerifyLogin");
		}

		/// <summary>
		/// The argument array is written new Object [] with a space, which the compiler treats the
		/// same as the other allocations.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public SkinsData[] GetSkinsListForCLI(SearchObject search) 
		{
			return (SkinsData[])base.InvokeMethod("GetSkinsListForCLI", new Object [] { search});
		}

		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public int EditSkin(SkinsData data, string action) 
		{
			// Unboxing to int throws if the engine returns null or a non-int value. CopySkinFiles
			// has the same constraint.
			return (int)base.InvokeMethod("EditSkin", new Object[]  {data, action});
		}

		/// <summary>
		/// The skin is identified by a string id, as with DeleteDatabaseTool.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public void DeleteSkin(string id) 
		{
			base.InvokeMethod("DeleteSkin", new Object[]  {id});
		}

		/// <summary>
		/// The order is css file, zip file, then the skin id. The id comes last here, although it
		/// is the only argument to DeleteSkin.
		/// </summary>
		[WebMethod(false), SoapHeaderAttribute ("AuthInfo")]
			public int CopySkinFiles(string cssfile , string zipfile, string id) 
		{
			return (int)base.InvokeMethod("CopySkinFiles", new Object[]  {cssfile, zipfile, id});
		}
	}
}
