/*
 * Turns a long list of typed administrative operations into calls on two untyped transports that a
 * subclass supplies. The areas covered are licensing, servers, statistics, IP scopes, capacity and
 * resources, skins, pools, services, users, sites, resellers, configuration, branding and updates.
 * Operations come in pairs. The synchronous form packs its arguments into InvokeMethod's params
 * object[] under a wire name, then casts or unboxes the reply. The Async form sends the same name
 * and arguments through InvokeMethodAsync and returns only the handle string. The class keeps no
 * state and imposes no call order, so argument position and the way params packs arrays are the
 * whole contract with the receiving side.
 */
using System;
using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Minonex.Lib.WVH;
using Minonex.WVH;
using System.Collections;
using System.Data;

namespace Minonex.PEConnection
{
  /// <summary>
  /// The proxy is marked serializable so derived instances can be serialized with it. This base
  /// class holds no fields of its own; every member only forwards to the two abstract transports.
  /// </summary>
  [Serializable]
  public abstract class Proxy
  {
    /// <summary>
    /// Derived transports send the operation by name and return its result as object. Each typed
    /// wrapper casts that result, so a back end that returns a different type makes the wrapper
    /// throw InvalidCastException. A null result comes back as null from reference-type wrappers,
    /// but it throws when unboxed to bool, int or long.
    /// </summary>
    public abstract object InvokeMethod ( string method, params object[] parameters );
    /// <summary>
    /// The returned string is a job handle rather than the operation's result. The Async wrappers
    /// never wait and never cast, so their failures can only show up later, through whatever reads
    /// that handle.
    /// </summary>
    public abstract string InvokeMethodAsync ( string method, params object[] parameters );

    /// <summary>
    /// The reply is discarded, so a caller can learn of a failure only through an exception raised
    /// inside the derived InvokeMethod. No value is inspected here.
    /// </summary>
    public void ValidateLicense ()
    {
      // The string literal is the wire name of the operation and must match the back end exactly.
      // Renaming the C# method does not change what is called. With no extra arguments, an empty
      // parameter array is sent.
      InvokeMethod ( "ValidateLicense" );
    }

    public string AsyncValidateLicense ()
    {
      // This sends the same wire name as ValidateLicense, so both paths reach one operation. The
      // handle that comes back is an opaque string and does not say whether validation passed.
      return InvokeMethodAsync ( "ValidateLicense" );
    }
    
    /// <summary>
    /// This is a distinct wire name from ValidateLicense, so the two reach separate operations even
    /// though both wrappers take no arguments and ignore the reply.
    /// </summary>
    public void ValidateLicenseForCLI ()
    {
      InvokeMethod ( "ValidateLicenseForCLI" );
    }

    public string AsyncValidateLicenseForCLI ()
    {
      // The handle is returned without waiting, so nothing about the CLI validation outcome is
      // known when this method returns.
      return InvokeMethodAsync ( "ValidateLicenseForCLI" );
    }

    /// <summary>
    /// A null licenseFile still produces a one-element parameter array holding null. The string
    /// argument cannot be read as the params array itself, so the expanded form is used and the
    /// array length is one, not zero.
    /// </summary>
    public Minonex.WVH.License SetLicenseInformation (string licenseFile)
    {
      // A null reply gives a null License; the wrapper does not check it.
      return ( Minonex.WVH.License )InvokeMethod ( "SetLicenseInformation", licenseFile );
    }

    public string AsyncSetLicenseInformation (string licenseFile)
    {
      // The file argument is forwarded exactly as in the sync form. Unlike the sync form, no
      // License is produced here, only the job handle.
      return InvokeMethodAsync ( "SetLicenseInformation", licenseFile );
    }

    /// <summary>
    /// This differs from SetLicenseInformation only in its wire name. The argument and the cast are
    /// identical, so the string alone decides which back-end operation runs.
    /// </summary>
    public Minonex.WVH.License SetLicenseInformationForRegister (string licenseFile)
    {
      return ( Minonex.WVH.License )InvokeMethod ( "SetLicenseInformationForRegister", licenseFile );
    }

    public string AsyncSetLicenseInformationForRegister (string licenseFile)
    {
      // As with the other Async wrappers, the License reply of the sync form is not available
      // here, only a handle.
      return InvokeMethodAsync ( "SetLicenseInformationForRegister", licenseFile );
    }

    /// <summary>
    /// Nothing is passed in, so an empty parameter array is sent. The reply must be a License or a
    /// subtype of it, or the cast throws InvalidCastException.
    /// </summary>
    public Minonex.WVH.License GetLicenseInformation ()
    {
      return ( Minonex.WVH.License )InvokeMethod ( "GetLicenseInformation" );
    }

    public string AsyncGetLicenseInformation ()
    {
      return InvokeMethodAsync ( "GetLicenseInformation" );
    }

    /// <summary>
    /// A SearchObject cannot be an object[], so it becomes the single element of the parameter
    /// array instead of replacing it. The reply is cast by reference to SearchDataList.
    /// </summary>
    public Minonex.WVH.SearchDataList GetSearchDataList (Minonex.Lib.DataBase.SearchObject search)
    {
      return ( Minonex.WVH.SearchDataList )InvokeMethod ( "GetSearchDataList", search );
    }

    public string AsyncGetSearchDataList (Minonex.Lib.DataBase.SearchObject search)
    {
      // The search is forwarded unchanged, and the list it would produce is reachable only through
      // whatever reads the returned handle.
      return InvokeMethodAsync ( "GetSearchDataList", search );
    }

    /// <summary>
    /// The report type is the only element of the parameter array. The receiving side has to read
    /// it back as the same type, since it arrives as plain object.
    /// </summary>
    public string GetCSVReport ( Minonex.WVH.ReportType type )
    {
      // The CSV report comes back as one string; a null reply passes through as null.
      return (string)InvokeMethod ( "GetCSVReport", type );
    }

    public string AsyncGetCSVReport ( Minonex.WVH.ReportType type )
    {
      // The returned string is a handle, not CSV text, even though both wrappers in this pair
      // return string. Mixing them up compiles without complaint.
      return InvokeMethodAsync ( "GetCSVReport", type );
    }

    /// <summary>
    /// The plugin data is the only argument and nothing is returned, so a successful return means
    /// only that InvokeMethod did not throw.
    /// </summary>
    public void SetSystemServerPluginData ( Minonex.WVH.SystemServerPluginData plugin )
    {
      InvokeMethod ( "SetSystemServerPluginData", plugin );
    }

    public string AsyncSetSystemServerPluginData ( Minonex.WVH.SystemServerPluginData plugin )
    {
      return InvokeMethodAsync ( "SetSystemServerPluginData", plugin );
    }

    /// <summary>
    /// The server key selects whose plugins are listed. An empty result depends on the back end
    /// returning an empty array rather than null, because a null reply passes through the array
    /// cast as null.
    /// </summary>
    public Minonex.WVH.SystemServerPluginData[] GetSystemServerPluginList ( Minonex.WVH.SystemServerKey server )
    {
      // An array cast fails with InvalidCastException if the returned element type does not match.
      return (Minonex.WVH.SystemServerPluginData[])InvokeMethod ( "GetSystemServerPluginList", server );
    }

    public string AsyncGetSystemServerPluginList ( Minonex.WVH.SystemServerKey server )
    {
      return InvokeMethodAsync ( "GetSystemServerPluginList", server );
    }

    /// <summary>
    /// Delete, reboot, suspend and resume all share this shape: one SystemServerKey argument and no
    /// reply. Only the literal wire name separates them, so a misspelled literal still compiles and
    /// sends a different name.
    /// </summary>
    public void DeleteSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      InvokeMethod ( "DeleteSystemServer", server );
    }

    public string AsyncDeleteSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      // The handle from a delete is returned immediately. The server may still exist when this
      // returns, as far as this method can tell.
      return InvokeMethodAsync ( "DeleteSystemServer", server );
    }
    
    /// <summary>
    /// The sync form returns only after InvokeMethod returns. The async form below gives back a
    /// handle instead of waiting on that call.
    /// </summary>
    public void RebootSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      InvokeMethod ( "RebootSystemServer", server );
    }
    
    public string AsyncRebootSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      return InvokeMethodAsync ( "RebootSystemServer", server );
    }

    /// <summary>
    /// Suspend and resume are inverse only by name. This class tracks no server state, so calling
    /// either twice sends two identical requests.
    /// </summary>
    public void SuspendSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      InvokeMethod ( "SuspendSystemServer", server );
    }

    public string AsyncSuspendSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      return InvokeMethodAsync ( "SuspendSystemServer", server );
    }

    /// <summary>
    /// This mirrors SuspendSystemServer with the same key-only argument list. No check is made here
    /// that the server was suspended first.
    /// </summary>
    public void ResumeSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      InvokeMethod ( "ResumeSystemServer", server );
    }

    public string AsyncResumeSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      return InvokeMethodAsync ( "ResumeSystemServer", server );
    }

    /// <summary>
    /// This takes the whole SystemServerData rather than a key. GetSystemServer below takes the key
    /// and returns this same data type, so a read-modify-write goes through both calls.
    /// </summary>
    public void SetSystemServerData ( Minonex.WVH.SystemServerData server )
    {
      InvokeMethod ( "SetSystemServerData", server );
    }
    
    public string AsyncSetSystemServerData ( Minonex.WVH.SystemServerData server )
    {
      return InvokeMethodAsync ( "SetSystemServerData", server );
    }
    
    /// <summary>
    /// The reply is cast by reference to SystemServerData. A null reply passes through as null, so
    /// callers must check before dereferencing.
    /// </summary>
    public Minonex.WVH.SystemServerData GetSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      return (Minonex.WVH.SystemServerData)InvokeMethod ( "GetSystemServer", server );
    }

    public string AsyncGetSystemServer ( Minonex.WVH.SystemServerKey server )
    {
      return InvokeMethodAsync ( "GetSystemServer", server );
    }

    /// <summary>
    /// The SearchObject is passed through untouched. List wrappers across this class follow this
    /// same pattern of one search argument and a list-typed reference cast.
    /// </summary>
    public Minonex.WVH.SystemServerList GetSystemServerList ( Minonex.Lib.DataBase.SearchObject search )
    {
      return (Minonex.WVH.SystemServerList)InvokeMethod ( "GetSystemServerList", search );
    }

    public string AsyncGetSystemServerList ( Minonex.Lib.DataBase.SearchObject search )
    {
      return InvokeMethodAsync ( "GetSystemServerList", search );
    }

    /// <summary>
    /// This has the same shape as GetSystemServerList but is cast to ActionLogList. A reply of the
    /// other list type would throw InvalidCastException.
    /// </summary>
    public Minonex.WVH.ActionLogList GetActionLogList ( Minonex.Lib.DataBase.SearchObject search )
    {
      return (Minonex.WVH.ActionLogList)InvokeMethod ( "GetActionLogList", search );
    }
    public string AsyncGetActionLogList ( Minonex.Lib.DataBase.SearchObject search )
    {
      return InvokeMethodAsync ( "GetActionLogList", search );
    }

    public void SetEmailTemplateData ( int templateID, string fromAddress, string subject, string data )
    {
      // The template id, sender, subject and body are sent positionally in that order.
      InvokeMethod ( "SetEmailTemplateData", templateID, fromAddress, subject, data );
    }

    /// <summary>
    /// These are the same four positional arguments as the sync form. The int templateID is boxed
    /// as the first element of the parameter array.
    /// </summary>
    public string AsyncSetEmailTemplateData ( int templateID, string fromAddress, string subject, string data)
    {
      return InvokeMethodAsync ( "SetEmailTemplateData", templateID, fromAddress, subject, data );
    }

    public void SetEmailTemplateDataForSite(int SiteID, int templateID, string fromAddress, string subject, string data)
    {
        // The site id is added in front of the same four template arguments.
        InvokeMethod("SetEmailTemplateDataForSite", SiteID, templateID, fromAddress, subject, data);
    }

    /// <summary>
    /// SiteID leads here too, so this async parameter array has five elements, one more than
    /// AsyncSetEmailTemplateData's four.
    /// </summary>
    public string AsyncSetEmailTemplateDataForSite(int SiteID, int templateID, string fromAddress, string subject, string data)
    {
      return InvokeMethodAsync ( "SetEmailTemplateDataForSite", SiteID, templateID, fromAddress, subject, data );
    }

    /// <summary>
    /// The search is the only argument, and the reply must be an EmailTemplateList.
    /// </summary>
    public Minonex.WVH.EmailTemplateList GetEmailTemplates ( Minonex.Lib.DataBase.SearchObject search )
    {
      return (Minonex.WVH.EmailTemplateList)InvokeMethod ( "GetEmailTemplates", search );
    }

    public string AsyncGetEmailTemplates ( Minonex.Lib.DataBase.SearchObject search )
    {
      return InvokeMethodAsync ( "GetEmailTemplates", search );
    }

    public EDictionary GetOUBandwidthData ( Minonex.WVH.OUKey o, BandwidthAggregationType t,
                                            DateTime fromDate, DateTime toDate )
    {
      // The order of the arguments (key, aggregation type, from, to) is how the back end tells
      // them apart, since all of them are sent untyped. Swapping the two dates is not detected on
      // this side.
      return (EDictionary)InvokeMethod ( "GetOUBandwidthData", o, t, fromDate, toDate );
    }

    /// <summary>
    /// DateTime values are boxed as they stand, including their Kind property. No conversion to or
    /// from UTC happens on this side, so the receiver sees whatever Kind the caller used.
    /// </summary>
    public string AsyncGetOUBandwidthData ( Minonex.WVH.OUKey o, BandwidthAggregationType t,
                                            DateTime fromDate, DateTime toDate )
    {
      return InvokeMethodAsync ( "GetOUBandwidthData", o, t, fromDate, toDate );
    }

    /// <summary>
    /// There are no arguments and no reply, so the wire name alone tells the receiving side what to
    /// do.
    /// </summary>
    public void CollectUsage()
    {
      InvokeMethod ("CollectUsage");
    }
    
    public string AsyncCollectUsage()
    {
      // The handle returned here is the only trace of the collection request available to the
      // caller.
      return InvokeMethodAsync ("CollectUsage");
    }
    
    public Minonex.WVH.HistoricalStatisticList GetServerHistoricalStatisticInfo( Minonex.WVH.SystemServerKey serverID,
                                                                     StatisticInstanceKey stat,
                                                                     DateTime from, DateTime to,
                                                                     StatisticInterval interval ) 
    {
      // Both dates and the interval are boxed into the parameter list in this fixed order, and the
      // back end relies on their position.
      return (Minonex.WVH.HistoricalStatisticList)InvokeMethod ( "GetServerHistoricalStatisticInfo", serverID, stat, from, to, interval );
    }

    /// <summary>
    /// This uses the same five-element order as the sync form: server key, statistic key, from, to,
    /// interval. The interval is boxed last.
    /// </summary>
    public string AsyncGetServerHistoricalStatisticInfo( Minonex.WVH.SystemServerKey serverID,
                                                     StatisticInstanceKey stat,
                                                     DateTime from, DateTime to,
                                                     StatisticInterval interval ) 
    {
      return InvokeMethodAsync ( "GetServerHistoricalStatisticInfo", serverID, stat, from, to, interval );
    }

    /// <summary>
    /// The from and to dates are passed as given. This side does not compare them, so a range with
    /// from later than to is still sent.
    /// </summary>
    public long GetServerStatisticDiff( Minonex.WVH.SystemServerKey serverID,
                                        StatisticInstanceKey stat,
                                        DateTime from, DateTime to ) 
    {
      // The result is unboxed to long, so the back end must return a boxed Int64 exactly. A boxed
      // int, or null, throws here instead of converting.
      return (long)InvokeMethod ( "GetServerStatisticDiff", serverID, stat, from, to );
    }

    /// <summary>
    /// The async form skips the long unboxing, so a back end that returns an int for this operation
    /// does not fail at this call. It fails only where the handle's result is later read as long.
    /// </summary>
    public string AsyncGetServerStatisticDiff( Minonex.WVH.SystemServerKey serverID,
                                        StatisticInstanceKey stat,
                                        DateTime from, DateTime to ) 
    {
        return InvokeMethodAsync ( "GetServerStatisticDiff", serverID, stat, from, to );
    }
    
    public Minonex.WVH.HistoricalStatisticList GetOUHistoricalStatisticInfo ( Minonex.WVH.OUKey ou,
                                                                StatisticInstanceKey stat,
                                                                DateTime from,
                                                                DateTime to,
                                                                StatisticInterval interval )
    {
      // The position of the arguments carries their meaning: OU, statistic, from, to, interval.
      return (Minonex.WVH.HistoricalStatisticList)InvokeMethod ( "GetOUHistoricalStatisticInfo",ou,stat,from,to,interval );
    }

    /// <summary>
    /// The OU key takes the place the server key has in AsyncGetServerHistoricalStatisticInfo.
    /// Otherwise the argument layout is identical.
    /// </summary>
    public string AsyncGetOUHistoricalStatisticInfo ( Minonex.WVH.OUKey ou,
                                                      StatisticInstanceKey stat,
                                                      DateTime from,
                                                      DateTime to,
                                                      StatisticInterval interval )
    {
      return InvokeMethodAsync ( "GetOUHistoricalStatisticInfo",ou,stat,from,to,interval );
    }

    public long GetOUStatisticDiff ( Minonex.WVH.OUKey ou,
                                     StatisticInstanceKey stat,
                                     DateTime from, DateTime to )
    {
      // The unboxing rule is the same as for the server version: only a boxed long succeeds, and
      // null throws.
      return (long)InvokeMethod ( "GetOUStatisticDiff",ou,stat,from,to );
    }

    /// <summary>
    /// This is a four-element parameter array: OU key, statistic key, from, to. No interval is
    /// sent, unlike the historical info calls.
    /// </summary>
    public string AsyncGetOUStatisticDiff ( Minonex.WVH.OUKey ou,
                                     StatisticInstanceKey stat,
                                     DateTime from, DateTime to )
    {
      return InvokeMethodAsync ( "GetOUStatisticDiff",ou,stat,from,to );
    }

    /// <summary>
    /// The statistic payload is one string sent as a single element. Its format is not parsed or
    /// checked here.
    /// </summary>
    public void CollectStatistic ( string data )
    {
      InvokeMethod ("CollectStatistic",data);
    }
    
    public string AsyncCollectStatistic ( string data )
    {
      return InvokeMethodAsync ("CollectStatistic",data);
    }
    
    /// <summary>
    /// GetCurrentServerStatus and GetServerStatusLogs both cast to MonitorLogDataList and take one
    /// search. Only the wire name tells them apart.
    /// </summary>
    public Minonex.WVH.MonitorLogDataList GetCurrentServerStatus ( SearchObject search )
    {
      return ( Minonex.WVH.MonitorLogDataList )InvokeMethod ( "GetCurrentServerStatus", search );
    }

    public string AsyncGetCurrentServerStatus( SearchObject search )
    {
      return InvokeMethodAsync ( "GetCurrentServerStatus", search );
    }

    /// <summary>
    /// The reply type matches GetCurrentServerStatus, so callers can handle both results with the
    /// same code.
    /// </summary>
    public Minonex.WVH.MonitorLogDataList GetServerStatusLogs ( SearchObject search )
    {
      return ( Minonex.WVH.MonitorLogDataList )InvokeMethod ( "GetServerStatusLogs", search );
    }

    public string AsyncGetServerStatusLogs( SearchObject search )
    {
      return InvokeMethodAsync ( "GetServerStatusLogs", search );
    }

    /// <summary>
    /// There are no arguments and no reply, so nothing here reports which servers were updated.
    /// </summary>
    public void UpdateServersStatus ()
    {
      InvokeMethod ( "UpdateServersStatus" );
    }

    public string AsyncUpdateServersStatus ()
    {
      return InvokeMethodAsync ( "UpdateServersStatus" );
    }

    /// <summary>
    /// The options array, cast to object, reaches the engine as one argument: the whole array.
    /// </summary>
    public void ImportUsersFromBackup (Minonex.WVH.ExportImportOptionsUser[] exportimportoptions)
    {
      // Without the cast, an array that converts to object[] would itself become the parameter
      // list, so two options would arrive as two separate arguments. With the cast, the parameter
      // array has length one and its element is the original array.
      InvokeMethod ( "ImportUsersFromBackup", (object)exportimportoptions );
    }

    public string AsyncImportUsersFromBackup (Minonex.WVH.ExportImportOptionsUser[] exportimportoptions )
    {
      // The object cast is needed here for the same reason as in the sync form. The handle that
      // comes back carries no count of the users imported.
      return InvokeMethodAsync ( "ImportUsersFromBackup", (object)exportimportoptions );
    }

    /// <summary>
    /// The options array, cast to object, reaches the engine as one argument: the whole array.
    /// </summary>
    public void ExportUsers ( Minonex.WVH.ExportImportOptionsUser[] exportimportoptions )
    {
      // A null options array cast to object still yields a one-element parameter array holding
      // null. Without the cast, a null of array type would be taken as the params array itself and
      // arrive as a null list.
      InvokeMethod ( "ExportUsers", (object)exportimportoptions );
    }
    
    public string AsyncExportUsers ( Minonex.WVH.ExportImportOptionsUser[] exportimportoptions )
    {
      // An empty options array also stays one argument because of the cast: the parameter array
      // has length one and holds an array of length zero.
      return InvokeMethodAsync ( "ExportUsers", (object)exportimportoptions );
    }

    /// <summary>
    /// The options array, cast to object, reaches the engine as one argument: the whole array.
    /// </summary>
    public void ImportSites (Minonex.WVH.ExportImportOptionsSite[] exportimportoptions)
    {
      // Site options follow the same rule as user options. The object cast forces the expanded
      // form, so the back end receives exactly one argument whatever the array length.
      InvokeMethod ( "ImportSites", (object)exportimportoptions );
    }

    public string AsyncImportSites (Minonex.WVH.ExportImportOptionsSite[] exportimportoptions )
    {
      // Dropping the cast here would change the argument count the back end receives without any
      // compile error.
      return InvokeMethodAsync ( "ImportSites", (object)exportimportoptions );
    }

    /// <summary>
    /// The options array, cast to object, reaches the engine as one argument: the whole array.
    /// </summary>
    public void ExportSites ( Minonex.WVH.ExportImportOptionsSite[] exportimportoptions )
    {
      // This keeps the export side symmetric with ImportSites: one whole array argument under its
      // own wire name.
      InvokeMethod ( "ExportSites", (object)exportimportoptions );
    }
    
    public string AsyncExportSites ( Minonex.WVH.ExportImportOptionsSite[] exportimportoptions )
    {
      return InvokeMethodAsync ( "ExportSites", (object)exportimportoptions );
    }

    /// <summary>
    /// One search argument is sent, and the reply must be an ExportList. A null reply becomes a
    /// null list.
    /// </summary>
    public Minonex.WVH.ExportList GetExportList(Minonex.Lib.DataBase.SearchObject search)
    {
        return (Minonex.WVH.ExportList)InvokeMethod("GetExportList", search);
    }

    public string AsyncGetExportList(Minonex.Lib.DataBase.SearchObject search)
    {
        return InvokeMethodAsync("GetExportList", search);
    }

    /// <summary>
    /// Together with the description, the IP array is one of two arguments and so is sent whole.
    /// Only the single-array calls are spread out.
    /// </summary>
    public void UnReserveIPAddresses(string[] ips, string description)
    {
      InvokeMethod("UnReserveIPAddresses", ips, description);
    }

    public string AsyncUnReserveIPAddresses(string[] ips, string description)
    {
      // The IP array and description keep their order and are sent as two elements, matching the
      // sync form.
      return InvokeMethodAsync("UnReserveIPAddresses", ips, description);
    }

    /// <summary>
    /// Reserve and UnReserve take identical arguments, so only the wire name decides which way the
    /// listed addresses move.
    /// </summary>
    public void ReserveIPAddresses(string[] ips, string description)
    {
      InvokeMethod("ReserveIPAddresses", ips, description);
    }

    public string AsyncReserveIPAddresses(string[] ips, string description)
    {
      return InvokeMethodAsync("ReserveIPAddresses", ips, description);
    }

    /// <summary>
    /// The address is a single string argument. It is not parsed or validated here, so a malformed
    /// address is sent as is.
    /// </summary>
    public Minonex.WVH.ScopeInfo GetScopeInfoForIPAddress(string ip)
    {
      return (Minonex.WVH.ScopeInfo)InvokeMethod("GetScopeInfoForIPAddress", ip);
    }

    public string AsyncGetScopeInfoForIPAddress(string ip)
    {
      return InvokeMethodAsync("GetScopeInfoForIPAddress", ip);
    }

    /// <summary>
    /// No arguments are sent. The reply must be a ScopeSummary, or the cast throws.
    /// </summary>
    public Minonex.WVH.ScopeSummary GetScopeSummary()
    {
      return (Minonex.WVH.ScopeSummary)InvokeMethod("GetScopeSummary");
    }

    public string AsyncGetScopeSummary()
    {
      return InvokeMethodAsync("GetScopeSummary");
    }

    /// <summary>
    /// UpdateScope sends just the ScopeInfo, while AddScope below sends it with two flags. The two
    /// operations therefore receive different argument counts.
    /// </summary>
    public void UpdateScope(Minonex.WVH.ScopeInfo sd)
    {
      InvokeMethod("UpdateScope", sd);
    }

    public string AsyncUpdateScope(Minonex.WVH.ScopeInfo sd)
    {
      return InvokeMethodAsync("UpdateScope", sd);
    }

    /// <summary>
    /// An array cast succeeds only if the reply is a ScopeInfo[] or an array of a derived element
    /// type. An object[] that happens to hold ScopeInfo items still throws.
    /// </summary>
    public Minonex.WVH.ScopeInfo[] GetScopeInfoArray(ScopeKey sKey)
    {
      return (Minonex.WVH.ScopeInfo[])InvokeMethod("GetScopeInfoArray", sKey);
    }

    public string AsyncGetScopeInfoArray(ScopeKey sKey)
    {
      return InvokeMethodAsync("GetScopeInfoArray", sKey);
    }

    /// <summary>
    /// The order inside this call is fixed as search then scope key. Both are references, so a swap
    /// here would be caught only by the receiving side.
    /// </summary>
    public Minonex.WVH.IPAddressDataCollection GetIPAddressDataCollection(SearchObject search, ScopeKey sKey)
    {
      return (Minonex.WVH.IPAddressDataCollection)InvokeMethod("GetIPAddressDataCollection", search, sKey);
    }
    
    public string AsyncGetIPAddressDataCollection(SearchObject search, ScopeKey sKey)
    {
      return InvokeMethodAsync("GetIPAddressDataCollection", search, sKey);
    }

    /// <summary>
    /// The array is wrapped so it reaches the engine's DeleteIPs(string[]) as its one argument.
    /// </summary>
    public void DeleteIPs(string[] ip)
    {
      // Passing ip directly would let string[] convert to object[] and serve as the parameter
      // list. An array of three addresses would then arrive as three string arguments instead of
      // one array.
      InvokeMethod("DeleteIPs", new object[] { ip });
    }
    
    public string AsyncDeleteIPs(string[] ip)
    {
      // The same wrapping is used as in the sync form. Without it, the async call would also
      // spread the addresses into separate arguments.
      return InvokeMethodAsync("DeleteIPs", new object[] { ip });
    }

    /// <summary>
    /// This releases one address given as a single string. DeleteIPs takes many addresses and needs
    /// its array wrapped, while this single string does not.
    /// </summary>
    public void ReleaseIP(string ip)
    {
      InvokeMethod("ReleaseIP", ip);
    }

    public string AsyncReleaseIP(string ip)
    {
      return InvokeMethodAsync("ReleaseIP", ip);
    }

    /// <summary>
    /// Unlike AllocateManualIP, this returns the allocated address data.
    /// </summary>
    public Minonex.WVH.IPAddressData AllocateIP(string subnetMask, string subnetIP, string description)
    {
      // The argument order is mask, subnet address, description. All three are strings, so
      // swapping them compiles and is sent unchanged.
      return (Minonex.WVH.IPAddressData)InvokeMethod("AllocateIP", subnetMask, subnetIP, description);
    }

    public string AsyncAllocateIP(string subnetMask, string subnetIP, string description)
    {
      return InvokeMethodAsync("AllocateIP", subnetMask, subnetIP, description);
    }

    /// <summary>
    /// A caller-chosen address goes in the second position, where AllocateIP sends the subnet
    /// address. The reply is discarded.
    /// </summary>
    public void AllocateManualIP(string subnetMask, string manualIP, string description)
    {
      InvokeMethod("AllocateManualIP", subnetMask, manualIP, description);
    }

    public string AsyncAllocateManualIP(string subnetMask, string manualIP, string description)
    {
      return InvokeMethodAsync("AllocateManualIP", subnetMask, manualIP, description);
    }

    /// <summary>
    /// The range is given as start and end strings after the scope key. Their order and format are
    /// not checked here.
    /// </summary>
    public void AddIPs(ScopeKey sKey, string startIP, string endIP)
    {
      InvokeMethod("AddIPs", sKey, startIP, endIP);
    }

    public string AsyncAddIPs(ScopeKey sKey, string startIP, string endIP)
    {
      return InvokeMethodAsync("AddIPs", sKey, startIP, endIP);
    }

    /// <summary>
    /// Only the scope key is sent. Whether contained addresses go with the scope is decided on the
    /// receiving side.
    /// </summary>
    public void DeleteScope(ScopeKey sKey)
    {
      InvokeMethod("DeleteScope", sKey);
    }

    public string AsyncDeleteScope(ScopeKey sKey)
    {
      return InvokeMethodAsync("DeleteScope", sKey);
    }

    /// <summary>
    /// Both flags are positional booleans after the scope info.
    /// </summary>
    public void AddScope(Minonex.WVH.ScopeInfo sd, bool addIPs, bool completeRange)
    {
      InvokeMethod("AddScope", sd, addIPs, completeRange);
    }

    /// <summary>
    /// The two booleans are boxed in the same order as the sync form: addIPs, then completeRange.
    /// </summary>
    public string AsyncAddScope(Minonex.WVH.ScopeInfo sd, bool addIPs, bool completeRange)
    {
      return InvokeMethodAsync("AddScope", sd, addIPs, completeRange);
    }

    /// <summary>
    /// available is a positional bool after the search. The reply must be a ScopeInfoList.
    /// </summary>
    public Minonex.WVH.ScopeInfoList GetScopeInfoList(Minonex.Lib.DataBase.SearchObject search, bool available)
    {
      return (Minonex.WVH.ScopeInfoList)InvokeMethod("GetScopeInfoList", search, available);
    }

    public string AsyncGetScopeInfoList(Minonex.Lib.DataBase.SearchObject search, bool available)
    {
      return InvokeMethodAsync("GetScopeInfoList", search, available);
    }

    /// <summary>
    /// A capacity goes in and a ResourceData comes out. A null reply gives null.
    /// </summary>
    public ResourceData GetRealResource(CapacityData capacity)
    {
      return (ResourceData)InvokeMethod("GetRealResource", capacity);
    }

    public string AsyncGetRealResource(CapacityData capacity)
    {
      return InvokeMethodAsync("GetRealResource", capacity);
    }

    /// <summary>
    /// The quotas array is sent whole as the fourth argument, after the pool, role and quota group.
    /// </summary>
    public void RevokeCapacity(PoolData srcPool, RoleData role, QuotaGroupData quotaGroup,  QuotaData[] quotas)
    {
      InvokeMethod("RevokeCapacity", srcPool, role, quotaGroup, quotas);
    }

    public string AsyncRevokeCapacity(PoolData srcPool, RoleData role, QuotaGroupData quotaGroup,  QuotaData[] quotas)
    {
      return InvokeMethodAsync("RevokeCapacity", srcPool, role, quotaGroup, quotas);
    }

    /// <summary>
    /// The capacity comes first and the quotas second. With two arguments in the list, the quotas
    /// array is one element and is not spread.
    /// </summary>
    public void UndelegateCapacity(CapacityData capacity, QuotaData[] quotas)
    {
      InvokeMethod("UndelegateCapacity", capacity, quotas);
    }

    public string AsyncUndelegateCapacity(CapacityData capacity, QuotaData[] quotas)
    {
      return InvokeMethodAsync("UndelegateCapacity", capacity, quotas);
    }

    /// <summary>
    /// The result is cast to CapacityData; a null reply yields null here.
    /// </summary>
    public CapacityData DelegateCapacity(PoolData srcPool, QuotaGroupData quotaGroup, OUKey ou, QuotaData[] quotas)
    {
      // The order is pool, quota group, OU key, quotas. Here the quota group follows the pool
      // directly, whereas RevokeCapacity places the role between them.
      return (CapacityData)InvokeMethod("DelegateCapacity", srcPool,quotaGroup, ou, quotas);
    }

    public string AsyncDelegateCapacity(PoolData srcPool, QuotaGroupData quotaGroup, OUKey ou, QuotaData[] quotas)
    {
      return InvokeMethodAsync("DelegateCapacity", srcPool,quotaGroup, ou, quotas);
    }

    /// <summary>
    /// The target pool sits between the capacity and the quotas. The resulting CapacityData is
    /// taken from the reply by reference cast.
    /// </summary>
    public CapacityData TransferCapacity(CapacityData capacity, PoolData targetPool, QuotaData[] quotas)
    {
      return (CapacityData)InvokeMethod("TransferCapacity", capacity, targetPool, quotas);
    }

    public string AsyncTransferCapacity(CapacityData capacity, PoolData targetPool, QuotaData[] quotas)
    {
      return InvokeMethodAsync("TransferCapacity", capacity, targetPool, quotas);
    }

    /// <summary>
    /// GetCapacityAllocations and GetResourceAllocations both return CapacityDataList. This one
    /// starts from a capacity alone, while the other takes a search plus a resource.
    /// </summary>
    public CapacityDataList GetCapacityAllocations(CapacityData capacity)
    {
      return (CapacityDataList)InvokeMethod("GetCapacityAllocations", capacity);
    }

    public string AsyncGetCapacityAllocations(CapacityData capacity)
    {
      return InvokeMethodAsync("GetCapacityAllocations", capacity);
    }

    /// <summary>
    /// Used and added capacity listings take identical arguments in the same order, search then
    /// pool. Only the wire name differs.
    /// </summary>
    public CapacityDataList ListUsedCapacitiesInPool(SearchObject search, PoolData pool)
    {
      return (CapacityDataList)InvokeMethod("ListUsedCapacitiesInPool", search, pool);
    }

    public string AsyncListUsedCapacitiesInPool(SearchObject search, PoolData pool)
    {
      return InvokeMethodAsync("ListUsedCapacitiesInPool", search, pool);
    }
    
    public CapacityDataList ListAddedCapacitiesInPool(SearchObject search, PoolData pool)
    {
      return (CapacityDataList)InvokeMethod("ListAddedCapacitiesInPool", search, pool);
    }

    public string AsyncListAddedCapacitiesInPool(SearchObject search, PoolData pool)
    {
      return InvokeMethodAsync("ListAddedCapacitiesInPool", search, pool);
    }

    /// <summary>
    /// The role takes the position that the pool has in the two pool listings above.
    /// </summary>
    public CapacityDataList ListRoleCapacities(SearchObject search, RoleData role)
    {
      return (CapacityDataList)InvokeMethod("ListRoleCapacities", search, role);
    }

    public string AsyncListRoleCapacities(SearchObject search, RoleData role)
    {
      return InvokeMethodAsync("ListRoleCapacities", search, role);
    }

    /// <summary>
    /// This is the broadest capacity listing, with the search as its only argument.
    /// </summary>
    public CapacityDataList ListCapacities(SearchObject search)
    {
      return (CapacityDataList)InvokeMethod("ListCapacities", search);
    }

    public string AsyncListCapacities(SearchObject search)
    {
      return InvokeMethodAsync("ListCapacities", search);
    }

    /// <summary>
    /// getQuotas is a positional bool after the capacity. GetResource below uses the same flag
    /// position.
    /// </summary>
    public CapacityDetails GetCapacity(CapacityData capacity, bool getQuotas)
    {
      return (CapacityDetails)InvokeMethod("GetCapacity", capacity, getQuotas);
    }

    public string AsyncGetCapacity(CapacityData capacity, bool getQuotas)
    {
      return InvokeMethodAsync("GetCapacity", capacity, getQuotas);
    }

    /// <summary>
    /// This sends three arguments in the order search, quota group, pool. The reply is cast to
    /// ResourceDataList rather than an array.
    /// </summary>
    public ResourceDataList ListDelegatableResources(SearchObject so, QuotaGroupData qg, PoolData pool)
    {
      return (ResourceDataList)InvokeMethod("ListDelegatableResources", so, qg, pool);
    }
    
    public string AsyncListDelegatableResources(SearchObject so, QuotaGroupData qg, PoolData pool)
    {
      return InvokeMethodAsync("ListDelegatableResources", so, qg, pool);
    }

    /// <summary>
    /// The reply must be a ResourceDetails[] specifically. A ResourceDetailsList, which the List...
    /// resource calls return, would not cast to this array type.
    /// </summary>
    public Minonex.WVH.ResourceDetails[] ListAllocatableResources(Minonex.Lib.DataBase.SearchObject so,
                                                                Minonex.ResourceManager.PoolData pool,
                                                                Minonex.WVH.VirtualServiceInfo vsi)
    {
      return (Minonex.WVH.ResourceDetails[])InvokeMethod("ListAllocatableResources", so, pool, vsi);
    }
    
    public string AsyncListAllocatableResources(Minonex.Lib.DataBase.SearchObject so,
                                                Minonex.ResourceManager.PoolData pool,
                                                Minonex.WVH.VirtualServiceInfo vsi)
    {
      return InvokeMethodAsync("ListAllocatableResources", so, pool, vsi);
    }
    
    /// <summary>
    /// Only the resource is sent and the reply is discarded. DelegateResource below returns a
    /// ResourceData instead.
    /// </summary>
    public void UndelegateResource(ResourceData rd)
    {
      InvokeMethod("UndelegateResource", rd);
    }

    public string AsyncUndelegateResource(ResourceData rd)
    {
      return InvokeMethodAsync("UndelegateResource", rd);
    }

    /// <summary>
    /// The OU key follows the resource. The delegated resource is read from the reply by reference
    /// cast.
    /// </summary>
    public ResourceData DelegateResource(ResourceData resource, OUKey ou)
    {
      return (ResourceData)InvokeMethod("DelegateResource", resource, ou);
    }

    public string AsyncDelegateResource(ResourceData resource, OUKey ou)
    {
      return InvokeMethodAsync("DelegateResource", resource, ou);
    }

    
    /// <summary>
    /// The quotas follow the resource as one whole array element. A null quotas array is sent as a
    /// null element, not as an empty array.
    /// </summary>
    public ResourceData UpdateResource(ResourceData resource, QuotaData[] quotas)
    {
      return (ResourceData)InvokeMethod("UpdateResource", resource, quotas);
    }

    public string AsyncUpdateResource(ResourceData resource, QuotaData[] quotas)
    {
      return InvokeMethodAsync("UpdateResource", resource, quotas);
    }

    /// <summary>
    /// The search comes first and the resource second, and the allocations come back as a
    /// CapacityDataList.
    /// </summary>
    public CapacityDataList GetResourceAllocations(Minonex.Lib.DataBase.SearchObject search, ResourceData resource)
    {
      return (CapacityDataList)InvokeMethod("GetResourceAllocations", search, resource);
    }

    public string AsyncGetResourceAllocations(Minonex.Lib.DataBase.SearchObject search, ResourceData resource)
    {
      return InvokeMethodAsync("GetResourceAllocations", search, resource);
    }

    /// <summary>
    /// Only the ResourceData is sent. RegisterServer below sends the same type together with three
    /// arrays.
    /// </summary>
    public void UnregisterServer(ResourceData resource)
    {
      InvokeMethod("UnregisterServer", resource);
    }

    public string AsyncUnregisterServer(ResourceData resource)
    {
      return InvokeMethodAsync("UnregisterServer", resource);
    }

    /// <summary>
    /// The three arrays are sent as separate whole arguments. Keep them in the same order as on the
    /// back end, because nothing on this side matches them by name.
    /// </summary>
    public ResourceData RegisterServer(ResourceData resourceData, 
                                       ServiceComponentKey[] serviceComponents,
                                       EDictionary[] configs,
                                       QuotaData[] quotas)
    {
      // Four arguments are sent whatever the array lengths. An empty configs array stays an
      // empty-array element rather than disappearing from the list.
      return (ResourceData)InvokeMethod("RegisterServer", resourceData, serviceComponents, configs, quotas);
    }

    public string AsyncRegisterServer(ResourceData resourceData, 
                                       ServiceComponentKey[] serviceComponents,
                                       EDictionary[] configs,
                                       QuotaData[] quotas)
    {
      return InvokeMethodAsync("RegisterServer", resourceData, serviceComponents, configs, quotas);
    }

    public Minonex.WVH.ResourceDetailsList ListResourcesInPool(SearchObject search,
                                                             PoolData pool,
                                                             bool returnServices,
                                                             bool returnServiceComponents,
                                                             bool returnQuotas)
    {
      // The three flags are sent as positional booleans, so their order must match the back end's
      // parameters.
      return (Minonex.WVH.ResourceDetailsList)InvokeMethod("ListResourcesInPool", search, pool, returnServices,
                                                         returnServiceComponents, returnQuotas);
    }
    
    public string AsyncListResourcesInPool(SearchObject search,
                                           PoolData pool,
                                           bool returnServices,
                                           bool returnServiceComponents,
                                           bool returnQuotas)
    {
      // The three flags keep the same positions as in the sync call. A caller of the async form
      // sets the same shape of reply that the sync form would cast to ResourceDetailsList.
      return InvokeMethodAsync("ListResourcesInPool", search, pool, returnServices,
                               returnServiceComponents, returnQuotas);
    }
    
    public Minonex.WVH.ResourceDetailsList ListOUResources(SearchObject search,
                                                         OUKey ou,
                                                         bool returnServices,
                                                         bool returnServiceComponents,
                                                         bool returnQuotas)
    {
      // The flags follow the search and the OU key, in the order services, components, quotas.
      return (Minonex.WVH.ResourceDetailsList)InvokeMethod("ListOUResources", search, ou, returnServices,
                                                         returnServiceComponents, returnQuotas );
    }
    
    public string AsyncListOUResources(SearchObject search,
                                       OUKey ou,
                                       bool returnServices,
                                       bool returnServiceComponents,
                                       bool returnQuotas)
    {
      // These are the same five elements as ListOUResources, with the OU key in second place.
      return InvokeMethodAsync("ListOUResources", search, ou, returnServices,
                               returnServiceComponents, returnQuotas );
    }
    
    
    public Minonex.WVH.ResourceDetailsList ListResources(SearchObject search,
                                                       bool returnServices,
                                                       bool returnServiceComponents,
                                                       bool returnQuotas)
    {
      // There is no pool or OU argument here, so the flags start in the second position.
      return (Minonex.WVH.ResourceDetailsList)InvokeMethod("ListResources", search, returnServices,
                                                         returnServiceComponents, returnQuotas);
    }
    
    public string AsyncListResources(SearchObject search,
                                       bool returnServices,
                                       bool returnServiceComponents,
                                       bool returnQuotas)
    {
      // This has four elements: the search then the three flags. It is one fewer than the pool and
      // OU variants.
      return InvokeMethodAsync("ListResources", search, returnServices,
                               returnServiceComponents, returnQuotas);
    }
    
    /// <summary>
    /// getQuotas is the second, positional argument. The reply is cast to a single ResourceDetails.
    /// </summary>
    public Minonex.WVH.ResourceDetails GetResource(ResourceData resource, bool getQuotas)
    {
      return (Minonex.WVH.ResourceDetails)InvokeMethod("GetResource", resource, getQuotas);
    }

    public string AsyncGetResource(ResourceData resource, bool getQuotas)
    {
      return InvokeMethodAsync("GetResource", resource, getQuotas);
    }

    public DataTable GetSkinsList(SearchObject search)
    {
      // The DataTable is whatever the back end returned; its columns are not checked here.
      return (DataTable)InvokeMethod("GetSkinsList", search);
    }

    public string AsyncGetSkinsList(SearchObject search)
    {
      return InvokeMethodAsync("GetSkinsList", search);
    }

    /// <summary>
    /// This uses the same DataTable cast as GetSkinsList, and the two differ only by wire name.
    /// </summary>
    public DataTable GetSkinsListConfig(Minonex.Lib.DataBase.SearchObject search)
    {
      return (DataTable)InvokeMethod("GetSkinsListConfig", search);
    }

    public string AsyncGetSkinsListConfig(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetSkinsListConfig", search);
    }

    public bool ValidateSkinName(Minonex.WVH.SkinsData data)
    {
      // Unboxing to bool means a null or non-bool result throws rather than reading as false.
      return (bool)InvokeMethod("ValidateSkinName", data);
    }

    /// <summary>
    /// The handle string is returned in place of the bool that the sync form would produce.
    /// </summary>
    public string AsyncValidateSkinName(Minonex.WVH.SkinsData data)
    {
      return InvokeMethodAsync("ValidateSkinName", data);
    }

    public int EditSkin(Minonex.WVH.SkinsData data, string action)
    {
      // The result must be a boxed int exactly; null, or a boxed long, throws on unboxing.
      return (int)InvokeMethod("EditSkin", data, action);
    }

    /// <summary>
    /// The action string travels second, as in the sync form. No int is unboxed here.
    /// </summary>
    public string AsyncEditSkin(Minonex.WVH.SkinsData data, string action)
    {
      return InvokeMethodAsync("EditSkin", data, action);
    }

    /// <summary>
    /// The id is sent as a string, and no parsing to a number happens on this side.
    /// </summary>
    public void DeleteSkin(string id)
    {
      InvokeMethod("DeleteSkin", id);
    }

    public string AsyncDeleteSkin(string id)
    {
      return InvokeMethodAsync("DeleteSkin", id);
    }

    public int GetParentSkinConfig()
    {
      // The result is unboxed to int, so a missing value throws rather than defaulting to zero.
      return (int)InvokeMethod("GetParentSkinConfig");
    }

    public string AsyncGetParentSkinConfig()
    {
      return InvokeMethodAsync("GetParentSkinConfig");
    }

    public int GetUsersParentsDefaultSkin()
    {
      // The result is unboxed to int, so null throws NullReferenceException.
      return (int)InvokeMethod("GetUsersParentsDefaultSkin");
    }

    public string AsyncGetUsersParentsDefaultSkin()
    {
      return InvokeMethodAsync("GetUsersParentsDefaultSkin");
    }

    /// <summary>
    /// The tool type string comes before the search. GetDBToolsListForCLI takes the same two
    /// arguments but expects an array reply instead of a DataTable.
    /// </summary>
    public DataTable GetDBToolsList(string tooltype, Minonex.Lib.DataBase.SearchObject search)
    {
      return (DataTable)InvokeMethod("GetDBToolsList", tooltype, search);
    }

    public string AsyncGetDBToolsList(string tooltype, Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetDBToolsList", tooltype, search);
    }

    public DatabaseToolsData[] GetDBToolsListForCLI(string tooltype, Minonex.Lib.DataBase.SearchObject search)
    {
      // The array cast needs the returned array's element type to be DatabaseToolsData or a type
      // derived from it.
      return (DatabaseToolsData[])InvokeMethod("GetDBToolsListForCLI", tooltype, search);
    }

    public string AsyncGetDBToolsListForCLI(string tooltype, Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetDBToolsListForCLI", tooltype, search);
    }
    public PowertoolsData[] GetPowertoolsListForCLI(String ptname)
    {
      // A single string argument is sent. The reply must be a PowertoolsData[] or an array of a
      // derived element type, or the cast throws.
      return (PowertoolsData[])InvokeMethod("GetPowertoolsListForCLI", ptname);
    }

    public string AsyncGetPowertoolsListForCLI(string ptname)
    {
      return InvokeMethodAsync("GetPowertoolsListForCLI", ptname);
    }

    /// <summary>
    /// The action string follows the data, as in EditSkin, but here the reply is discarded.
    /// </summary>
    public void EditDatabaseTool(Minonex.WVH.DatabaseToolsData data, string action)
    {
      InvokeMethod("EditDatabaseTool", data, action);
    }

    public string AsyncEditDatabaseTool(Minonex.WVH.DatabaseToolsData data, string action)
    {
      return InvokeMethodAsync("EditDatabaseTool", data, action);
    }

    public void DeleteDatabaseTool(string id)
    {
      // The id is a string, matching DeleteSkin's argument type.
      InvokeMethod("DeleteDatabaseTool", id);
    }

    public string AsyncDeleteDatabaseTool(string id)
    {
      return InvokeMethodAsync("DeleteDatabaseTool", id);
    }

    /// <summary>
    /// The whole PoolData is sent rather than a separate key type.
    /// </summary>
    public void DeletePool(PoolData pool)
    {
      InvokeMethod("DeletePool", pool);
    }

    public string AsyncDeletePool(PoolData pool)
    {
      return InvokeMethodAsync("DeletePool", pool);
    }
    
    /// <summary>
    /// The reply, cast to PoolData, is returned rather than the argument that was passed in.
    /// </summary>
    public PoolData UpdatePool(PoolData pool)
    {
      return (PoolData)InvokeMethod("UpdatePool", pool);
    }

    public string AsyncUpdatePool(PoolData pool)
    {
      return InvokeMethodAsync("UpdatePool", pool);
    }

    /// <summary>
    /// As with UpdatePool, the caller receives the PoolData from the reply and not the one it
    /// passed.
    /// </summary>
    public PoolData AddPool(PoolData pool)
    {
      return (PoolData)InvokeMethod("AddPool", pool);
    }

    public string AsyncAddPool(PoolData pool)
    {
      return InvokeMethodAsync("AddPool", pool);
    }

    /// <summary>
    /// GetPoolCapacity and GetResellerCapacity both expect ResellerServiceInfo[]. GetSiteCapacity
    /// expects CapacityDetails[] instead.
    /// </summary>
    public ResellerServiceInfo[] GetPoolCapacity(PoolData pool)
    {
      return (ResellerServiceInfo[])InvokeMethod("GetPoolCapacity", pool);
    }

    public string AsyncGetPoolCapacity(PoolData pool)
    {
      return InvokeMethodAsync("GetPoolCapacity", pool);
    }
    
    /// <summary>
    /// The search is the only argument, and the reply must be a PoolDataList.
    /// </summary>
    public PoolDataList ListPools(SearchObject search)
    {
      return (PoolDataList)InvokeMethod("ListPools", search);
    }

    public string AsyncListPools(SearchObject search)
    {
      return InvokeMethodAsync("ListPools", search);
    }

    /// <summary>
    /// A PoolData serves as the lookup argument, and a PoolData from the reply is returned.
    /// </summary>
    public PoolData GetPool(PoolData pool)
    {
      return (PoolData)InvokeMethod("GetPool", pool);
    }

    public string AsyncGetPool(PoolData pool)
    {
      return InvokeMethodAsync("GetPool", pool);
    }

    /// <summary>
    /// The usage summary comes back as an EDictionary. Its keys are not checked here.
    /// </summary>
    public EDictionary GetResellerUsageSummary(OUKey oukey)
    {
      return (EDictionary)InvokeMethod("GetResellerUsageSummary", oukey);
    }

    public string AsyncGetResellerUsageSummary(OUKey oukey)
    {
      return InvokeMethodAsync("GetResellerUsageSummary", oukey);
    }
    
    public CapacityDetails[] GetSiteCapacity(OUKey ou, Minonex.ResourceManager.PoolData srcPool)
    {
      // The OU key comes first and the source pool second. The reply must be a CapacityDetails[].
      return (CapacityDetails[])InvokeMethod("GetSiteCapacity", ou, srcPool);
    }

    public string AsyncGetSiteCapacity(OUKey ou, Minonex.ResourceManager.PoolData srcPool)
    {
      return InvokeMethodAsync("GetSiteCapacity", ou, srcPool);
    }
   
    public ResellerServiceInfo[] GetResellerCapacity(OUKey ou, Minonex.ResourceManager.PoolData srcPool)
    {
      return (ResellerServiceInfo[])InvokeMethod("GetResellerCapacity", ou, srcPool);
    }

    public string AsyncGetResellerCapacity(OUKey ou, Minonex.ResourceManager.PoolData srcPool)
    {
      return InvokeMethodAsync("GetResellerCapacity", ou, srcPool);
    }

    /// <summary>
    /// The search is sent, and an array of QuotaTypeData is expected rather than a list type.
    /// </summary>
    public QuotaTypeData[] ListQuotaTypes(Minonex.Lib.DataBase.SearchObject search)
    {
      return (QuotaTypeData[])InvokeMethod("ListQuotaTypes", search);
    }

    public string AsyncListQuotaTypes(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("ListQuotaTypes", search);
    }

    /// <summary>
    /// The args array is one element of a larger parameter list here, so it stays a single nested
    /// object[] argument after the key and method name. The back end receives three arguments
    /// whatever the length of args, and a null args is sent as a null third argument.
    /// </summary>
    public object InvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, 
                                                               string method, object[] args)
    {
      // The result is returned uncast, because its type depends on the inner method that is
      // called.
      return InvokeMethod("InvokeSvcMethodOnVirtualServiceComponentUser", vscuKey, method, args);
    }

    public string AsyncInvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, string method, object[] args)
    {
      // With args holding two values, the parameter array is {vscuKey, method, args}, length
      // three, and args keeps its length of two inside it.
      return InvokeMethodAsync("InvokeSvcMethodOnVirtualServiceComponentUser", vscuKey, method, args);
    }


    /// <summary>
    /// args is sent as one nested array argument, not spread out, because the key and the method
    /// name come before it in the parameter list.
    /// </summary>
    public object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, 
                                                               string method, 
                                                               object[] args)
    {
      // Callers get an object back and must cast it to the type the inner method returns. A
      // mismatch then throws at the caller's cast, not here.
      return InvokeMethod("InvokeSvcMethodOnVirtualService", vsKey, method, args);
    }

    public string AsyncInvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, 
                                                                  string method, 
                                                                  object[] args)
    {
      // The inner method name is a plain string passed through untouched, so a misspelled inner
      // name still compiles.
      return InvokeMethodAsync("InvokeSvcMethodOnVirtualService", vsKey, method, args);
    }

    /// <summary>
    /// The inner method name and args are forwarded unchanged as the second and third arguments;
    /// the outer operation name chooses the back-end dispatcher.
    /// </summary>
    public object InvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, 
                                                               string method, object[] args)
    {
      // The reply is returned uncast, as in the other service-method invokers.
      return InvokeMethod("InvokeSvcMethodOnServiceComponent", scKey, method, args);
    }

    public string AsyncInvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, 
                                                                      string method, object[] args)
    {
      // The async form sends the same three elements: key, inner method name, args.
      return InvokeMethodAsync("InvokeSvcMethodOnServiceComponent", scKey, method, args);
    }

    /// <summary>
    /// The same three-argument shape as the other service-method invokers is used: the key, the
    /// inner method name, and args as one nested array.
    /// </summary>
    public object InvokeSvcMethodOnService(ServiceKey sKey, 
                                           string method, object[] args)
    {
      // A null args is sent as a null third element. It is not replaced with an empty array.
      return InvokeMethod("InvokeSvcMethodOnService", sKey, method, args);
    }

    public string AsyncInvokeSvcMethodOnService(ServiceKey sKey, 
                                                          string method, 
                                                          object[] args)
    {
      // This has the same three-element shape as the sync form, so the inner call is described
      // identically in both paths.
      return InvokeMethodAsync("InvokeSvcMethodOnService", sKey, method, args);
    }

    /// <summary>
    /// The site is addressed by a virtual service component key. args stays one nested array
    /// argument.
    /// </summary>
    public object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args)
    {
      // The reply type depends on the inner method, so it is returned as object.
      return InvokeMethod("InvokeSvcMethodOnSite", vsc, method, args);
    }

    public string AsyncInvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args)
    {
      return InvokeMethodAsync("InvokeSvcMethodOnSite", vsc, method, args);
    }

    /// <summary>
    /// The resource and the component key both come before the method name, so args is the fifth
    /// argument and is still sent as a single array.
    /// </summary>
    public object InvokeSvcMethodOnServer(ResourceData resource, ServiceComponentKey scKey, string method, object[] args)
    {
      // The parameter array has four elements: resource, component key, inner method name, args.
      return InvokeMethod("InvokeSvcMethodOnServer", resource, scKey, method, args);
    }

    public string AsyncInvokeSvcMethodOnServer(ResourceData resource, ServiceComponentKey scKey, string method, object[] args)
    {
      // The resource and component key keep the same positions as in the sync form.
      return InvokeMethodAsync("InvokeSvcMethodOnServer", resource, scKey, method, args);
    }

    public void ResumeVirtualService(VirtualServiceKey vskey)
    {
      // Only the virtual service key is sent. The paired suspend call below uses the same single
      // argument.
      InvokeMethod("ResumeVirtualService", vskey);
    }

    public string AsyncResumeVirtualService(VirtualServiceKey vskey)
    {
      return InvokeMethodAsync("ResumeVirtualService", vskey);
    }

    public void SuspendVirtualService(VirtualServiceKey vskey)
    {
      // No state is tracked here, so a repeated suspend is simply sent again.
      InvokeMethod("SuspendVirtualService", vskey);
    }

    public string AsyncSuspendVirtualService(VirtualServiceKey vskey)
    {
      return InvokeMethodAsync("SuspendVirtualService", vskey);
    }

    public void MoveVirtualService(VirtualServiceKey vskey, int resourceId)
    {
      // resourceId is an int boxed into the second position. No check is made here that it names
      // an existing resource.
      InvokeMethod("MoveVirtualService", vskey, resourceId);
    }

    public string AsyncMoveVirtualService(VirtualServiceKey vskey, int resourceId)
    {
      return InvokeMethodAsync("MoveVirtualService", vskey, resourceId);
    }

    public void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey, EDictionary config)
    {
      // The config dictionary follows the key as one argument. Its entries are not inspected on
      // this side.
      InvokeMethod("SetVirtualServiceComponent", vscKey, config);
    }

    public string AsyncSetVirtualServiceComponent(VirtualServiceComponentKey vscKey, EDictionary config)
    {
      return InvokeMethodAsync("SetVirtualServiceComponent", vscKey, config);
    }

    public VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey)
    {
      // The reply must be a VirtualServiceComponentData, and a null reply gives null.
      return (VirtualServiceComponentData)InvokeMethod("GetVirtualServiceComponent", vscKey);
    }

    public string AsyncGetVirtualServiceComponent(VirtualServiceComponentKey vscKey)
    {
      return InvokeMethodAsync("GetVirtualServiceComponent", vscKey);
    }

    public void ResumeVirtualServiceComponent(VirtualServiceComponentKey vscompkey)
    {
      // Component-level resume takes a component key, while ResumeVirtualService takes the service
      // key.
      InvokeMethod("ResumeVirtualServiceComponent", vscompkey);
    }

    public string AsyncResumeVirtualServiceComponent(VirtualServiceComponentKey vscompkey)
    {
      return InvokeMethodAsync("ResumeVirtualServiceComponent", vscompkey);
    }

    public void SuspendVirtualServiceComponent(VirtualServiceComponentKey vscompkey)
    {
      InvokeMethod("SuspendVirtualServiceComponent", vscompkey);
    }

    public string AsyncSuspendVirtualServiceComponent(VirtualServiceComponentKey vscompkey)
    {
      return InvokeMethodAsync("SuspendVirtualServiceComponent", vscompkey);
    }

    public void SetServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey, EDictionary config)
    {
      // Set, Add, Get, Restart, Stop and Start for component instances all lead with the resource
      // followed by the component key.
      InvokeMethod("SetServiceComponentInstance", resource, scKey, config);
    }

    public string AsyncSetServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey, EDictionary config)
    {
      return InvokeMethodAsync("SetServiceComponentInstance", resource, scKey, config);
    }

    public ServiceComponentInstanceData GetServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      // The instance is identified by the resource and component key pair, and the reply is cast
      // to ServiceComponentInstanceData.
      return (ServiceComponentInstanceData)InvokeMethod("GetServiceComponentInstance", resource, scKey);
    }

    public string AsyncGetServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      return InvokeMethodAsync("GetServiceComponentInstance", resource, scKey);
    }

    public void RestartServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      // Restart, Stop and Start share this two-argument shape and discard the reply.
      InvokeMethod("RestartServiceComponentInstance", resource, scKey);
    }

    public string AsyncRestartServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      return InvokeMethodAsync("RestartServiceComponentInstance", resource, scKey);
    }

    public void StopServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      InvokeMethod("StopServiceComponentInstance", resource, scKey);
    }

    public string AsyncStopServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      return InvokeMethodAsync("StopServiceComponentInstance", resource, scKey);
    }

    public void StartServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      InvokeMethod("StartServiceComponentInstance", resource, scKey);
    }

    public string AsyncStartServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey)
    {
      return InvokeMethodAsync("StartServiceComponentInstance", resource, scKey);
    }

    public ServiceComponentInstanceData[] GetServiceComponentInstanceList(ResourceData resource)
    {
      // The resource alone selects the list. An array of exactly this element type, or a derived
      // one, is needed for the cast.
      return (ServiceComponentInstanceData[])InvokeMethod("GetServiceComponentInstanceList", resource);
    }

    public string AsyncGetServiceComponentInstanceList(ResourceData resource)
    {
      return InvokeMethodAsync("GetServiceComponentInstanceList", resource);
    }

    public void AddServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey, EDictionary config)
    {
      // This has the same argument shape as SetServiceComponentInstance and differs by wire name.
      InvokeMethod("AddServiceComponentInstance", resource, scKey, config);
    }

    public string AsyncAddServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey, EDictionary config)
    {
      return InvokeMethodAsync("AddServiceComponentInstance", resource, scKey, config);
    }

    public ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent)
    {
      // The component key alone is sent, and a ServiceComponentData is read from the reply.
      return (ServiceComponentData)InvokeMethod("GetServiceComponentConfig", serviceComponent);
    }

    public string AsyncGetServiceComponentConfig(ServiceComponentKey serviceComponent)
    {
      return InvokeMethodAsync("GetServiceComponentConfig", serviceComponent);
    }

    public void SetServiceComponentConfig(ServiceComponentKey serviceComponent, EDictionary config)
    {
      // The config dictionary is sent after the component key.
      InvokeMethod("SetServiceComponentConfig", serviceComponent, config);
    }

    public string AsyncSetServiceComponentConfig(ServiceComponentKey serviceComponent, EDictionary config)
    {
      return InvokeMethodAsync("SetServiceComponentConfig", serviceComponent, config);
    }

    public Minonex.WVH.ServiceInfo[] GetServiceInfoList ()
    {
      // The declared return type is the fully qualified ServiceInfo, and it is the same type as
      // the cast.
      return (ServiceInfo[])InvokeMethod ( "GetServiceInfoList" );
    }

    public string AsyncGetServiceInfoList ()
    {
      return InvokeMethodAsync ( "GetServiceInfoList" );
   }

    public void SetResellerServiceConfig(ServiceKey service, EDictionary config)
    {
      // SetResellerServiceConfig and SetServiceConfig send identical argument shapes, so only the
      // wire name picks which configuration is written.
      InvokeMethod("SetResellerServiceConfig", service, config);
    }

    public string AsyncSetResellerServiceConfig(ServiceKey service, EDictionary config)
    {
      return InvokeMethodAsync("SetResellerServiceConfig", service, config);
    }

    public EDictionary GetResellerServiceConfig(ServiceKey service)
    {
        // The config comes back as an EDictionary, and a null reply gives null.
        return (EDictionary)InvokeMethod("GetResellerServiceConfig", service);
    }

    public string AsyncGetResellerServiceConfig(ServiceKey service)
    {
      return InvokeMethodAsync("GetResellerServiceConfig", service);
    }

    public void SetServiceConfig(ServiceKey service, EDictionary config)
    {
      InvokeMethod("SetServiceConfig", service, config);
    }

    public string AsyncSetServiceConfig(ServiceKey service, EDictionary config)
    {
      return InvokeMethodAsync("SetServiceConfig", service, config);
    }

    public void SuspendService(ServiceKey service)
    {
      // Service-level suspend and resume take a ServiceKey. The matching site, user and reseller
      // calls take their own key types.
      InvokeMethod("SuspendService", service);
    }

    public string AsyncSuspendService(ServiceKey service)
    {
      return InvokeMethodAsync("SuspendService", service);
    }

    public void ResumeService(ServiceKey service)
    {
      InvokeMethod("ResumeService", service);
    }

    public string AsyncResumeService(ServiceKey service)
    {
      return InvokeMethodAsync("ResumeService", service);
    }

    public ServiceInfo GetServiceInfo(ServiceKey service)
    {
      // The reply must be a ServiceInfo.
      return (ServiceInfo)InvokeMethod("GetServiceInfo", service);
    }

    public string AsyncGetServiceInfo(ServiceKey service)
    {
      return InvokeMethodAsync("GetServiceInfo", service);
    }

    public UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey)
    {
      // Templates are addressed by PlanDefKey for get and delete and by UserPlanInfo for set and
      // add. Site and reseller templates below follow the same split.
      return (UserPlanInfo)InvokeMethod("GetUserTemplateInfo", templateKey);
    }

    public string AsyncGetUserTemplateInfo(PlanDefKey templateKey)
    {
      return InvokeMethodAsync("GetUserTemplateInfo", templateKey);
    }

    public void SetUserTemplateInfo(UserPlanInfo info)
    {
      // The whole plan info is sent and nothing is returned.
      InvokeMethod("SetUserTemplateInfo", info);
    }

    public string AsyncSetUserTemplateInfo(UserPlanInfo info)
    {
      return InvokeMethodAsync("SetUserTemplateInfo", info);
    }

    public void DeleteUserTemplate(PlanDefKey templateKey)
    {
      InvokeMethod("DeleteUserTemplate", templateKey);
    }

    public string AsyncDeleteUserTemplate(PlanDefKey templateKey)
    {
      return InvokeMethodAsync("DeleteUserTemplate", templateKey);
    }

    /// <summary>
    /// The new plan's key comes back from the back end.
    /// </summary>
    public PlanDefKey AddUserTemplate(UserPlanInfo info)
    {
      return (PlanDefKey)InvokeMethod("AddUserTemplate", info);
    }

    public string AsyncAddUserTemplate(UserPlanInfo info)
    {
      return InvokeMethodAsync("AddUserTemplate", info);
    }

    public UserPlanInfoList GetUserTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      // The search is the only argument, and the reply must be a UserPlanInfoList.
      return (UserPlanInfoList)InvokeMethod("GetUserTemplateInfoList", search);
    }

    public string AsyncGetUserTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetUserTemplateInfoList", search);
    }

    public UserInfoList GetUserInfoList(Minonex.Lib.DataBase.SearchObject search, bool fullDetail)
    {
      // fullDetail is a positional bool after the search.
      return (UserInfoList)InvokeMethod("GetUserInfoList", search, fullDetail);
    }

    public string AsyncGetUserInfoList(Minonex.Lib.DataBase.SearchObject search, bool fullDetail)
    {
      return InvokeMethodAsync("GetUserInfoList", search, fullDetail);
    }

    public void ResumeUser(UserKey userKey)
    {
      // Resume and suspend for users take only the UserKey.
      InvokeMethod("ResumeUser", userKey);
    }

    public string AsyncResumeUser(UserKey userKey)
    {
      return InvokeMethodAsync("ResumeUser", userKey);
    }

    public void SuspendUser(UserKey userKey)
    {
      InvokeMethod("SuspendUser", userKey);
    }

    public string AsyncSuspendUser(UserKey userKey)
    {
      return InvokeMethodAsync("SuspendUser", userKey);
    }

    /// <summary>
    /// The old and new passwords are passed through as given; this side does no checks.
    /// </summary>
    public void ChangeUserPassword(UserKey userKey, string oldPassword, string newPassword)
    {
      InvokeMethod("ChangeUserPassword", userKey, oldPassword, newPassword);
    }

    public string AsyncChangeUserPassword(UserKey userKey, string oldPassword, string newPassword)
    {
      return InvokeMethodAsync("ChangeUserPassword", userKey, oldPassword, newPassword);
    }

    /// <summary>
    /// The key array is the second argument, so it is sent as one array argument and not spread
    /// out.
    /// </summary>
    public void UserRemoveServices(UserKey user, VirtualServiceUserKey[] deadServices)
    {
      InvokeMethod("UserRemoveServices", user, deadServices);
    }

    public string AsyncUserRemoveServices(UserKey user, VirtualServiceUserKey[] deadServices)
    {
      return InvokeMethodAsync("UserRemoveServices", user, deadServices);
    }

    public void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices)
    {
      // Update and add take VirtualServiceUserInfo arrays, while remove takes keys. Each array
      // stays one argument because the user key comes before it.
      InvokeMethod("UserUpdateServices", user, existingServices);
    }

    public string AsyncUserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices)
    {
      return InvokeMethodAsync("UserUpdateServices", user, existingServices);
    }

    public void UserAddServices(UserKey user, VirtualServiceUserInfo[] newServices)
    {
      // The new services array is sent whole as the second element.
      InvokeMethod("UserAddServices", user, newServices);
    }

    public string AsyncUserAddServices(UserKey user, VirtualServiceUserInfo[] newServices)
    {
      return InvokeMethodAsync("UserAddServices", user, newServices);
    }

    /// <summary>
    /// The old password travels next to the new data, and both are sent as given.
    /// </summary>
    public void SetUserData(UserData userData, string oldpassword)
    {
      InvokeMethod("SetUserData", userData, oldpassword);
    }

    public string AsyncSetUserData(UserData userData, string oldpassword)
    {
      return InvokeMethodAsync("SetUserData", userData, oldpassword);
    }

    public UserInfo GetUserInfo(UserKey userKey)
    {
      // The UserKey alone is sent, and the reply must be a UserInfo.
      return (UserInfo)InvokeMethod("GetUserInfo", userKey);
    }

    public string AsyncGetUserInfo(UserKey userKey)
    {
      return InvokeMethodAsync("GetUserInfo", userKey);
    }

    /// <summary>
    /// forced is passed through unchanged; its effect is decided on the back end.
    /// </summary>
    public void DeleteUser(UserKey userKey, bool forced)
    {
      InvokeMethod("DeleteUser", userKey, forced);
    }

    public string AsyncDeleteUser(UserKey userKey, bool forced)
    {
      return InvokeMethodAsync("DeleteUser", userKey, forced);
    }

    public void ImportUsers(String[] users, OUKey oukey)
    {
      // The users array is the first argument but not the only one. Because the OU key follows it,
      // the array is not spread into separate arguments.
      InvokeMethod("ImportUsers", users, oukey);
    }

    public string AsyncImportUsers(String[] users, OUKey oukey)
    {
      return InvokeMethodAsync("ImportUsers", users, oukey);
    }

    /// <summary>
    /// The key is taken from the reply; a null reply gives a null key.
    /// </summary>
    public UserKey AddUser(UserInfo userInfo)
    {
      return (UserKey)InvokeMethod("AddUser", userInfo);
    }

    public string AsyncAddUser(UserInfo userInfo)
    {
      return InvokeMethodAsync("AddUser", userInfo);
    }

    public SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey)
    {
      // Site templates follow the user-template shape with SitePlanInfo types.
      return (SitePlanInfo)InvokeMethod("GetSiteTemplateInfo", templateKey);
    }

    public string AsyncGetSiteTemplateInfo(PlanDefKey templateKey)
    {
      return InvokeMethodAsync("GetSiteTemplateInfo", templateKey);
    }

    public void SetSiteTemplateInfo(SitePlanInfo info)
    {
      InvokeMethod("SetSiteTemplateInfo", info);
    }

    public string AsyncSetSiteTemplateInfo(SitePlanInfo info)
    {
      return InvokeMethodAsync("SetSiteTemplateInfo", info);
    }

    public void DeleteSiteTemplate(PlanDefKey templateKey)
    {
      InvokeMethod("DeleteSiteTemplate", templateKey);
    }

    public string AsyncDeleteSiteTemplate(PlanDefKey templateKey)
    {
      return InvokeMethodAsync("DeleteSiteTemplate", templateKey);
    }

    public PlanDefKey AddSiteTemplate(SitePlanInfo info)
    {
      // The new template's key is read from the reply, as with AddUserTemplate.
      return (PlanDefKey)InvokeMethod("AddSiteTemplate", info);
    }

    public string AsyncAddSiteTemplate(SitePlanInfo info)
    {
      return InvokeMethodAsync("AddSiteTemplate", info);
    }

    public SitePlanInfoList GetSiteTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      // The reply must be a SitePlanInfoList.
      return (SitePlanInfoList)InvokeMethod("GetSiteTemplateInfoList", search);
    }

    public string AsyncGetSiteTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetSiteTemplateInfoList", search);
    }

    public void RefreshSiteInfo(OUKey site)
    {
      // Only the site key is sent, and the reply is discarded.
      InvokeMethod("RefreshSiteInfo", site);
    }

    public string AsyncRefreshSiteInfo(OUKey site)
    {
      return InvokeMethodAsync("RefreshSiteInfo", site);
    }

    /// <summary>
    /// The key array is sent whole, followed by the forced flag.
    /// </summary>
    public void SiteRemoveServices(OUKey site,
                                   VirtualServiceKey[] deadServices, bool forced)
    {
      InvokeMethod("SiteRemoveServices", site, deadServices, forced);
    }

    public string AsyncSiteRemoveServices(OUKey site,
                                          VirtualServiceKey[] deadServices, bool forced)
    {
      return InvokeMethodAsync("SiteRemoveServices", site, deadServices, forced);
    }

    public void SiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices)
    {
      // Update and add take VirtualServiceInfo arrays after the site key. Unlike
      // SiteRemoveServices, they carry no forced flag.
      InvokeMethod("SiteUpdateServices", site, existingServices);
    }

    public string AsyncSiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices)
    {
      return InvokeMethodAsync("SiteUpdateServices", site, existingServices);
    }

    public void SiteAddServices(OUKey site, VirtualServiceInfo[] newServices)
    {
      InvokeMethod("SiteAddServices", site, newServices);
    }

    public string AsyncSiteAddServices(OUKey site, VirtualServiceInfo[] newServices)
    {
      return InvokeMethodAsync("SiteAddServices", site, newServices);
    }

    public void SetSiteData(OUKey site, SiteData data)
    {
      // The site key is sent first and the site data second.
      InvokeMethod("SetSiteData", site, data);
    }

    public string AsyncSetSiteData(OUKey site, SiteData data)
    {
      return InvokeMethodAsync("SetSiteData", site, data);
    }

    public SiteInfo GetSiteInfo(OUKey site)
    {
      // The reply must be a SiteInfo, and a null reply gives null.
      return (SiteInfo)InvokeMethod("GetSiteInfo", site);
    }

    public string AsyncGetSiteInfo(OUKey site)
    {
      return InvokeMethodAsync("GetSiteInfo", site);
    }

    public void ResumeSiteServices(OUKey site)
    {
      // Resume and suspend for site services take only the site key. The CLI variant below adds
      // two values.
      InvokeMethod("ResumeSiteServices", site);
    }

    public string AsyncResumeSiteServices(OUKey site)
    {
      return InvokeMethodAsync("ResumeSiteServices", site);
    }

    public void SuspendSiteServices(OUKey site)
    {
      InvokeMethod("SuspendSiteServices", site);
    }

    public string AsyncSuspendSiteServices(OUKey site)
    {
      return InvokeMethodAsync("SuspendSiteServices", site);
    }

    /// <summary>
    /// ApplySettingsOn is an int and IsSuspended a bool; both are sent positionally after the site
    /// key.
    /// </summary>
    public void SuspendSiteServicesForCLI(OUKey site, int ApplySettingsOn, bool IsSuspended)
    {
      InvokeMethod("SuspendSiteServicesForCLI", site, ApplySettingsOn, IsSuspended);
    }

    public string AsyncSuspendSiteServicesForCLI(OUKey site, int ApplySettingsOn, bool IsSuspended)
    {
      return InvokeMethodAsync("SuspendSiteServicesForCLI", site, ApplySettingsOn, IsSuspended);
    }

    public void DeleteSite(OUKey site, bool forced)
    {
      // forced is the second argument, the same position as in DeleteUser and DeleteReseller.
      InvokeMethod("DeleteSite", site, forced);
    }

    public string AsyncDeleteSite(OUKey site, bool forced)
    {
      return InvokeMethodAsync("DeleteSite", site, forced);
    }

    /// <summary>
    /// The admin data is sent together with the site info, in a single call.
    /// </summary>
    public void AddSite(SiteInfo siteInfo, UserData adminInfo)
    {
      InvokeMethod("AddSite", siteInfo, adminInfo);
    }

    public string AsyncAddSite(SiteInfo siteInfo, UserData adminInfo)
    {
      return InvokeMethodAsync("AddSite", siteInfo, adminInfo);
    }

    public Minonex.WVH.SiteInfoList GetSiteInfoList ( Minonex.Lib.DataBase.SearchObject search, bool fullDetail )
    {
      // fullDetail is a positional bool after the search, as in GetUserInfoList.
      return (Minonex.WVH.SiteInfoList)InvokeMethod ( "GetSiteInfoList", search, fullDetail );
    }

    public string AsyncGetSiteInfoList ( Minonex.Lib.DataBase.SearchObject search, bool fullDetail )
    {
      return InvokeMethodAsync ( "GetSiteInfoList", search, fullDetail );
    }

    public SiteDataList GetGlobalSiteDataList (Minonex.Lib.DataBase.SearchObject search)
    {
      // GetGlobalSiteDataList and GetSiteDataList share argument and return types and differ only
      // by wire name.
      return (SiteDataList)InvokeMethod("GetGlobalSiteDataList", search);
    }

    public string AsyncGetGlobalSiteDataList (Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetGlobalSiteDataList", search);
    }

    public SiteDataList GetSiteDataList(Minonex.Lib.DataBase.SearchObject search)
    {
      return (SiteDataList)InvokeMethod("GetSiteDataList", search);
    }

    public string AsyncGetSiteDataList(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetSiteDataList", search);
    }

    public ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey)
    {
      // Reseller templates follow the same key and info split as user and site templates.
      return (ResellerPlanInfo)InvokeMethod("GetResellerTemplateInfo", templateKey);
    }

    public string AsyncGetResellerTemplateInfo(PlanDefKey templateKey)
    {
      return InvokeMethodAsync("GetResellerTemplateInfo", templateKey);
    }

    public void SetResellerTemplateInfo(ResellerPlanInfo info)
    {
      InvokeMethod("SetResellerTemplateInfo", info);
    }

    public string AsyncSetResellerTemplateInfo(ResellerPlanInfo info)
    {
      return InvokeMethodAsync("SetResellerTemplateInfo", info);
    }

    public void DeleteResellerTemplate(PlanDefKey templateKey)
    {
      InvokeMethod("DeleteResellerTemplate", templateKey);
    }

    public string AsyncDeleteResellerTemplate(PlanDefKey templateKey)
    {
      return InvokeMethodAsync("DeleteResellerTemplate", templateKey);
    }

    public PlanDefKey AddResellerTemplate(ResellerPlanInfo info)
    {
      // The new template's key is read from the reply by casting it to PlanDefKey.
      return (PlanDefKey)InvokeMethod("AddResellerTemplate", info);
    }

    public string AsyncAddResellerTemplate(ResellerPlanInfo info)
    {
      return InvokeMethodAsync("AddResellerTemplate", info);
    }

    public ResellerPlanInfoList GetResellerTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      return (ResellerPlanInfoList)InvokeMethod("GetResellerTemplateInfoList", search);
    }

    public string AsyncGetResellerTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetResellerTemplateInfoList", search);
    }

    public ResellerInfo GetResellerInfo(OUKey resellerKey)
    {
      // The OU key addresses the reseller, and the reply must be a ResellerInfo.
      return (ResellerInfo)InvokeMethod("GetResellerInfo", resellerKey);
    }

    public string AsyncGetResellerInfo(OUKey resellerKey)
    {
      return InvokeMethodAsync("GetResellerInfo", resellerKey);
    }

    public void ResumeReseller(OUKey resellerKey)
    {
      // Reseller resume and suspend take only the OU key.
      InvokeMethod("ResumeReseller", resellerKey);
    }

    public string AsyncResumeReseller(OUKey resellerKey)
    {
      return InvokeMethodAsync("ResumeReseller", resellerKey);
    }

    public void SuspendReseller(OUKey resellerKey)
    {
      InvokeMethod("SuspendReseller", resellerKey);
    }

    public string AsyncSuspendReseller(OUKey resellerKey)
    {
      return InvokeMethodAsync("SuspendReseller", resellerKey);
    }

    /// <summary>
    /// The argument order is key, ApplySettingsOn, IsSuspend, the same shape as the CLI call for
    /// sites.
    /// </summary>
    public void SuspendResellerForCLI(OUKey resellerKey, int ApplySettingsOn, bool IsSuspend)
    {
      InvokeMethod("SuspendResellerForCLI", resellerKey, ApplySettingsOn, IsSuspend);
    }

    public string AsyncSuspendResellerForCLI(OUKey resellerKey, int ApplySettingsOn, bool IsSuspend)
    {
      return InvokeMethodAsync("SuspendResellerForCLI", resellerKey, ApplySettingsOn, IsSuspend);
    }

    public void ResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices)
    {
      // Deletion takes ResellerServiceKey items and addition takes CreateResellerServiceInfo
      // items. SetResellerInfo below combines both in one call.
      InvokeMethod("ResellerDeleteServices", resellerKey, deleteServices);
    }

    public string AsyncResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices)
    {
      return InvokeMethodAsync("ResellerDeleteServices", resellerKey, deleteServices);
    }

    public void ResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices)
    {
      InvokeMethod("ResellerAddServices", resellerKey, newServices);
    }

    public string AsyncResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices)
    {
      return InvokeMethodAsync("ResellerAddServices", resellerKey, newServices);
    }

    public void SetResellerData(OUKey resellerKey, ResellerData data)
    {
      // The key and data are sent without any service arrays.
      InvokeMethod("SetResellerData", resellerKey, data);
    }

    public string AsyncSetResellerData(OUKey resellerKey, ResellerData data)
    {
      return InvokeMethodAsync("SetResellerData", resellerKey, data);
    }

    /// <summary>
    /// Both service arrays are sent as separate whole arguments after the key and data, so a null
    /// array is passed on as null rather than as an empty list.
    /// </summary>
    public void SetResellerInfo(OUKey resellerKey, ResellerData data, CreateResellerServiceInfo[] newServices, ResellerServiceKey[] removeServices)
    {
      InvokeMethod("SetResellerInfo", resellerKey, data, newServices, removeServices);
    }

    public string AsyncSetResellerInfo(OUKey resellerKey,
                                                ResellerData data,
                                                CreateResellerServiceInfo[] newServices,
                                                ResellerServiceKey[] removeServices)
    {
      return InvokeMethodAsync("SetResellerInfo", resellerKey, data, newServices, removeServices);
    }

    public void DeleteReseller(OUKey resellerKey, bool forced)
    {
      // forced follows the key, as in DeleteSite.
      InvokeMethod("DeleteReseller", resellerKey, forced);
    }

    public string AsyncDeleteReseller(OUKey resellerKey, bool forced)
    {
      return InvokeMethodAsync("DeleteReseller", resellerKey, forced);
    }

    /// <summary>
    /// The new reseller's key is taken from the reply by casting it to OUKey.
    /// </summary>
    public OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo)
    {
      return (OUKey)InvokeMethod("AddReseller", resellerInfo, userInfo);
    }

    public string AsyncAddReseller(CreateResellerInfo resellerInfo, UserData userInfo)
    {
      return InvokeMethodAsync("AddReseller", resellerInfo, userInfo);
    }

    public ResellerInfoList GetResellerInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      // GetResellerInfoList and GetResellerDataList take the same search and cast to different
      // list types.
      return (ResellerInfoList)InvokeMethod("GetResellerInfoList", search);
    }

    public string AsyncGetResellerInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetResellerInfoList", search);
    }

    public ResellerDataList GetResellerDataList(Minonex.Lib.DataBase.SearchObject search)
    {
      return (ResellerDataList)InvokeMethod("GetResellerDataList", search);
    }

    public string AsyncGetResellerDataList(Minonex.Lib.DataBase.SearchObject search)
    {
      return InvokeMethodAsync("GetResellerDataList", search);
    }

    /// <summary>
    /// The name comes before the category. Both are plain strings, so swapping them is not detected
    /// on this side.
    /// </summary>
    public void SetOUConfig(String name,String category, EDictionary data)
    {
      InvokeMethod("SetOUConfig",name,category,data);
    }
    public string AsyncSetOUConfig(String name,String category, EDictionary data)
    {
      return InvokeMethodAsync("SetOUConfig",name,category,data);
    }
   
    public EDictionary GetOUConfig(String name,String category)
    {
      // This reads back with the same name and category pair used to write in SetOUConfig. A null
      // reply becomes a null dictionary.
      return (EDictionary) InvokeMethod("GetOUConfig",name,category);
    }
    public string AsyncGetOUConfig(String name,String category)
    {
      return InvokeMethodAsync("GetOUConfig",name,category);
    }

    public EDictionary GetConfigDataFromKey(OUKey key,String name,String category)
    {
      // An OU key is added in front of the name and category, so this call has three arguments
      // where GetOUConfig has two.
      return (EDictionary) InvokeMethod("GetConfigDataFromKey", key, name, category);
    }
    public string AsyncGetConfigDataFromKey(OUKey key,String name,String category)
    {
      return InvokeMethodAsync("GetConfigDataFromKey",key,name,category);
    }

    public string GetEncodingTypeForSendmail ()
    {
      // The encoding name comes back as a string. A non-string reply throws InvalidCastException
      // rather than being converted with ToString.
      return (string)InvokeMethod( "GetEncodingTypeForSendmail" );
    }
    public string AsyncGetEncodingTypeForSendmail ()
    {
      return InvokeMethodAsync ( "GetEncodingTypeForSendmail" );
    }
    /// <summary>
    /// The argument order is name, category, data, the same as in SetOUConfig.
    /// </summary>
    public void SetGlobalConfig(String name,String category, EDictionary data)
    {
      InvokeMethod("SetGlobalConfig",name,category,data);
    }
    public string AsyncSetGlobalConfig(String name,String category, EDictionary data)
    {
      return InvokeMethodAsync("SetGlobalConfig",name,category,data);
    }
   
    public EDictionary GetGlobalConfig(String name,String category)
    {
      // Global config reads use the same name and category pair as the OU version but carry no OU
      // key.
      return (EDictionary) InvokeMethod("GetGlobalConfig",name,category);
    }
    public string AsyncGetGlobalConfig(String name,String category)
    {
      return InvokeMethodAsync("GetGlobalConfig",name,category);
    }

    public void DeleteBrandingBlob(String filetype)
    {
      // Only the file type string is sent.
      InvokeMethod("DeleteBrandingBlob", filetype);
    }
    public string AsyncDeleteBrandingBlob(String filetype)
    {
      return InvokeMethodAsync("DeleteBrandingBlob", filetype);
    }

    public EDictionary DownloadBrandingConfig(String filetype)
    {
      // Download and Read branding config send the same single filetype argument, and only the
      // wire name differs.
      return (EDictionary)InvokeMethod("DownloadBrandingConfig", filetype);
    }
    public string AsyncDownloadBrandingConfig(String filetype)
    {
      return InvokeMethodAsync("DownloadBrandingConfig", filetype);
    }

    public EDictionary ReadBrandingConfig(String filetype)
    {
      return (EDictionary)InvokeMethod("ReadBrandingConfig", filetype);
    }
    public string AsyncReadBrandingConfig(String filetype)
    {
      return InvokeMethodAsync("ReadBrandingConfig", filetype);
    }

    /// <summary>
    /// A null reply is returned as a null array, not an empty one.
    /// </summary>
    public byte[] ReadBrandingBlob(String filetype)
    {
      return (byte[])InvokeMethod("ReadBrandingBlob", filetype);
    }
    public string AsyncReadBrandingBlob(String filetype)
    {
      return InvokeMethodAsync("ReadBrandingBlob", filetype);
    }

    /// <summary>
    /// Like ReadBrandingBlob, this passes null through when the back end returns nothing.
    /// </summary>
    public byte[] DownloadBrandingBlob(String filetype)
    {
      return (byte[])InvokeMethod("DownloadBrandingBlob", filetype);
    }
    public string AsyncDownloadBrandingBlob(String filetype)
    {
      return InvokeMethodAsync("DownloadBrandingBlob", filetype);
    }

    /// <summary>
    /// The arguments go in the order filename, enable flag, file type, contents. The byte array is
    /// one argument among several, so it is sent whole rather than spread out.
    /// </summary>
    public void UploadBrandingBlob(String filename, int enable, String filetype, byte[] contents)
    {
      InvokeMethod("UploadBrandingBlob", filename, enable, filetype, contents );
    }
    /// <summary>
    /// enable is an int, not a bool, so the receiver gets a boxed Int32 in the second position.
    /// </summary>
    public string AsyncUploadBrandingBlob(String filename, int enable, String filetype, byte[] contents)
    {
      return InvokeMethodAsync("UploadBrandingBlob", filename, enable, filetype, contents);
    }

    public void DeleteAdminUser(UserKey adminKey)
    {
      // Only the admin's UserKey is sent.
      InvokeMethod("DeleteAdminUser", adminKey);
    }
    public string AsyncDeleteAdminUser(UserKey adminKey)
    {
      return InvokeMethodAsync("DeleteAdminUser", adminKey);
    }

    public void AddAdminUser(UserInfo info)
    {
      // The admin's UserInfo is sent, and, unlike AddUser, no key is returned.
      InvokeMethod("AddAdminUser", info);
    }
    public string AsyncAddAdminUser(UserInfo info)
    {
      return InvokeMethodAsync("AddAdminUser", info);
    }

    public void SetAdminUserData(UserData data, string oldpassword)
    {
      // oldpassword follows the data, in the same order as SetUserData.
      InvokeMethod("SetAdminUserData", data, oldpassword);
    }
    public string AsyncSetAdminUserData(UserData data, string oldpassword)
    {
      return InvokeMethodAsync("SetAdminUserData", data, oldpassword);
    }

    public void ChangePasswordHintData(UserData data)
    {
      // Only the UserData is sent, and the reply is discarded.
      InvokeMethod("ChangePasswordHintData", data);
    }
    public string AsyncChangePasswordHintData(UserData data)
    {
      return InvokeMethodAsync("ChangePasswordHintData", data);
    }

    public OUData GetOUData(OUKey key)
    {
      // The OU key is sent, and the reply must be an OUData.
      return (OUData) InvokeMethod("GetOUData",key);
    }
    public string AsyncGetOUData(OUKey key)
    {
      return InvokeMethodAsync("GetOUData",key);
    }

    public UserInfo GetAdminUserInfo(UserKey adminKey)
    {
      return (UserInfo)InvokeMethod("GetAdminUserInfo", adminKey);
    }
    public string AsyncGetAdminUserInfo(UserKey adminKey)
    {
      return InvokeMethodAsync("GetAdminUserInfo", adminKey);
    }


    public UserInfoList GetAdminUserList(SearchObject search, bool fullDetails)
    {
      // fullDetails is a positional bool after the search. The reply is cast to the same
      // UserInfoList type that GetUserInfoList uses.
      return (UserInfoList)InvokeMethod("GetAdminUserList", search, fullDetails);
    }

    public string AsyncGetAdminUserList(SearchObject search, bool fullDetails)
    {
      return InvokeMethodAsync("GetAdminUserList", search, fullDetails);
    }

    public LoginInfo VerifyLogin()
    {
      // No credentials are passed as arguments, and the reply is cast to LoginInfo.
      return (LoginInfo)InvokeMethod("VerifyLogin");
    }
    public string AsyncVerifyLogin()
    {
      return InvokeMethodAsync("VerifyLogin");
    }

    /// <summary>
    /// Here the async wrapper is declared before the sync one; both send the same operation name.
    /// </summary>
    public string AsyncCallHome()
    {
      return InvokeMethodAsync("CallHome");
    }
    public void CallHome ()
    {
      // There are no arguments and no reply.
      InvokeMethod ("CallHome");
    }
    
    /// <summary>
    /// Only the layout is reversed here; the operation name is the same in both forms.
    /// </summary>
    public string AsyncRenewLicense()
    {
      return InvokeMethodAsync("RenewLicense");
    }
    public void RenewLicense ()
    {
      // Nothing is returned, so any renewed licence details must be read through another call such
      // as GetLicenseInformation.
      InvokeMethod ("RenewLicense");
    }

    public string AsyncGetTotalUpdateCount()
    {
      // This pair is also laid out async-first. The sync form below casts to Hashtable.
      return InvokeMethodAsync ( "GetTotalUpdateCount" );
    }
    /// <summary>
    /// The result is cast to a non-generic Hashtable, so callers must cast its keys and values
    /// themselves.
    /// </summary>
    public Hashtable GetTotalUpdateCount ()
    {
      return (Hashtable) InvokeMethod ( "GetTotalUpdateCount" );
    }

    public string AsyncGetUpdatesInfoList(SearchObject search)
    {
      // The search is forwarded, and the list is reachable only through the handle.
      return InvokeMethodAsync("GetUpdatesInfoList", search);
    }
    public UpdatesInfoList GetUpdatesInfoList(SearchObject search)
    {
      // The reply must be an UpdatesInfoList.
      return (UpdatesInfoList)InvokeMethod("GetUpdatesInfoList", search);
    }
    
    public string AsyncDownloadUpdatesList()
    {
      return InvokeMethodAsync ( "DownloadUpdatesList" );
    }
    public void DownloadUpdatesList ()
    {
      // There are no arguments and no reply. As with CallHome and RenewLicense, the async form is
      // declared before the sync one.
      InvokeMethod ( "DownloadUpdatesList" );
    }
  }
}
