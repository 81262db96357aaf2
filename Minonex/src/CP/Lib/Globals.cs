/*
 * Gathers, as static members, the per-request context that control panel pages read. This covers
 * the master login from session state, working-login values from the connection manager's
 * login-level table, URL paths under the application root, role checks and appliance-mode feature
 * switches. Most lookups that hit the provisioning engine cache their result in that login-level
 * table on first use, and later reads reuse it while the table holds the entry. Subclasses per
 * admin level add banners and selection keys read from the same table. WWPGlobals caches default
 * pool and server ids the same way and keeps one application-wide settings dictionary.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using Minonex.Lib.Security;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;


namespace Minonex.CP.Lib
{
    public class Globals
    {
        /// <summary>
        /// Fallback for CurrentCulture. Passing false makes it ignore any user-overridden regional
        /// settings on the machine.
        /// </summary>
        public static readonly CultureInfo DefaultCulture = new CultureInfo("en-US", false);
        /// <summary>
        /// Static, so one value is shared by every session in the application domain. It starts at
        /// 30 and is read and written only through SessionTimeOutValue.
        /// </summary>
        static int m_SessionTimeOut = 30;
        
        /// <summary>
        /// Goes through HttpContext.Current, so it only works on a thread that is serving a request
        /// with session state enabled.
        /// </summary>
        protected static HttpSessionState Session
        {
            get
            {
                return HttpContext.Current.Session;
            }
        }

        /// <summary>
        /// Table returned by ConnectionManager for the current login. The caches and selection keys
        /// below all read and write it, so their values are scoped to whatever table that call
        /// returns.
        /// </summary>
        public static Hashtable LoginLevelData
        {
            get
            {
                return ConnectionManager.CurrentLoginLevelData();
            }
        }

        public static String MasterDomain
        {
            get
            {
                return Session["MasterDomain"] as string;
            }
        }

        public static String MasterUsername
        {
            get
            {
                return Session["MasterUsername"] as string;
            }
        }

        /// <summary>
        /// Unboxes directly, so the session must already hold an int under MasterOUID. A missing
        /// entry throws rather than giving 0.
        /// </summary>
        public static int MasterOUID
        {
            get
            {
                return (int)Session["MasterOUID"];
            }
        }

        /// <summary>
        /// Prefers the working domain stored in login-level data and falls back to the session's
        /// master domain when none is set. Until a working domain is stored, the two are the same.
        /// </summary>
        public static String WorkingDomain
        {
            get
            {
                string domain = LoginLevelData["WorkingDomain"] as string;
                if (domain == null)
                {
                    return MasterDomain;
                }
                return domain;
            }
        }

        /// <summary>
        /// Same fallback as WorkingDomain, applied to the user name.
        /// </summary>
        public static String WorkingUsername
        {
            get
            {
                string name = LoginLevelData["WorkingUsername"] as string;
                if (name == null)
                {
                    return MasterUsername;
                }
                return name;
            }
        }

        /// <summary>
        /// Queries the provisioning engine on every read, with no caching, keyed by the working
        /// user name.
        /// </summary>
        public static WVH.UserInfo WorkingUserInfo
        {
            get
            {
                string id = Globals.WorkingUsername;
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                return conn.GetUserInfo(new UserKey(id));
            }
        }

        /// <summary>
        /// Returns the cached site info, or fetches it once from the current engine and caches it.
        /// The (OUKey)null cast selects the GetSiteInfo overload and passes no explicit key. A null
        /// result is stored, but the as-check treats it as absent, so the next call queries again.
        /// </summary>
        public static SiteInfo WorkingSiteInfo()
        {
            SiteInfo siteinfo = LoginLevelData["WorkingSiteInfo"] as SiteInfo;
            if (siteinfo != null)
            {
                return siteinfo;
            }

            IProvEngineConn conn = ConnectionManager.CurrentProvEngine();

            siteinfo = conn.GetSiteInfo((OUKey)null);

            LoginLevelData["WorkingSiteInfo"] = siteinfo;

            return siteinfo;
        }

        /// <summary>
        /// LoadMap runs before the map is stored, so any cached map has already been loaded. If
        /// LoadMap throws, nothing is cached and the next read tries again.
        /// </summary>
        public static SiteMap SiteMap
        {
            get
            {
                SiteMap sitemap = LoginLevelData["WorkingSiteMap"] as SiteMap;
                if (sitemap != null)
                {
                    return sitemap;
                }

                sitemap = new SiteMap();
                sitemap.LoadMap();

                LoginLevelData["WorkingSiteMap"] = sitemap;

                return sitemap;
            }
        }

        /// <summary>
        /// Fetched from the engine once per login-level table. Every caller gets the same array
        /// instance, so changing its elements changes the cached copy.
        /// </summary>
        public static ServiceInfo[] ServiceInfoList
        {
            get
            {
                ServiceInfo[] serviceInfos;
                serviceInfos = LoginLevelData["ServiceInfoList"] as ServiceInfo[];
                if (serviceInfos != null)
                {
                    return serviceInfos;
                }

                IProvEngineConn engineInstance = ConnectionManager.CurrentProvEngine();
                serviceInfos = engineInstance.GetServiceInfoList();
                LoginLevelData["ServiceInfoList"] = serviceInfos;

                return serviceInfos;
            }
        }

        /// <summary>
        /// Stores an empty Hashtable on first read. Entries that callers add therefore persist in
        /// login-level data for later reads instead of being rebuilt.
        /// </summary>
        public static IDictionary ServiceHelpURLMap
        {
            get
            {
                IDictionary map = LoginLevelData["ServiceHelpURLMap"] as IDictionary;
                if (map != null)
                {
                    return map;
                }

                LoginLevelData["ServiceHelpURLMap"] = new Hashtable();
                map = LoginLevelData["ServiceHelpURLMap"] as IDictionary;

                return map;
            }
        }

        /// <summary>
        /// On first call, builds a map from each site service's VirtualServiceID.ID to its
        /// VirtualService using WorkingSiteInfo, then answers every call by lookup. The map is not
        /// rebuilt while it stays cached. If two services share an id, the later one wins, and an
        /// unknown id makes the Hashtable indexer return null.
        /// </summary>
        public static VirtualServiceData GetSiteVSData(int vsid)
        {
            Hashtable vsmap = LoginLevelData["VSCacheMap"] as Hashtable;
            if (vsmap == null)
            {
                vsmap = new Hashtable();
                SiteInfo siteinfo = WorkingSiteInfo();
                foreach (VirtualServiceInfo vinfo in siteinfo.Services)
                {
                    vsmap[vinfo.VirtualService.VirtualServiceID.ID] = vinfo.VirtualService;
                }
                LoginLevelData["VSCacheMap"] = vsmap;
            }

            return (VirtualServiceData) vsmap[vsid];
        }

        /// <summary>
        /// Same scheme as GetSiteVSData, but flattens the components of every service into one map
        /// keyed by VirtualServiceComponentID.ID. For example, one service with components 5 and 6
        /// plus another with component 7 gives a map of three entries.
        /// </summary>
        public static VirtualServiceComponentData GetSiteVSCData(int vscid)
        {
            Hashtable vscmap = LoginLevelData["VSCCacheMap"] as Hashtable;
            if(vscmap == null)
            {
                vscmap = new Hashtable();
                SiteInfo siteinfo = WorkingSiteInfo();
                foreach(VirtualServiceInfo vinfo in siteinfo.Services)
                {
                    foreach(VirtualServiceComponentData vscdata in vinfo.VirtualServiceComponents)
                    {
                        vscmap[vscdata.VirtualServiceComponentID.ID] = vscdata;
                    }
                }
                LoginLevelData["VSCCacheMap"] = vscmap;
            }
            return (VirtualServiceComponentData) vscmap[vscid];
        }


        /// <summary>
        /// Uses a direct cast, so a value of another type under ResConsts.Culture throws, while a
        /// missing value gives DefaultCulture.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get
            {
                CultureInfo ci = (CultureInfo)LoginLevelData[ResConsts.Culture];
                if (ci == null)
                    return DefaultCulture;
                return ci;
            }
        }

        /// <summary>
        /// Any failure, such as a missing session entry (the null unbox throws) or no session at
        /// all, yields 0 instead of an exception.
        /// </summary>
        public static int ClientTimezoneOffset()
        {
            try
            {
                return (int)Session["timezoneOffset"];
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static String CssPath
        {
            get
            {
                return ApplicationPath + "/common/css";
            }
        }
        
        /// <summary>
        /// Each member is produced by LoginRole2LoginLevel from the LoginRole of the same name.
        /// </summary>
        public enum LoginLevel
        {
            ISPAdmin,
            ResellerAdmin,
            OrgAdmin,
            UserAdmin,
        };

        /// <summary>
        /// Only the org admin level has a frame page, so every other level throws. The local path
        /// is URL-encoded so that its own query string survives as the single DestUrl value.
        /// </summary>
        public static String GetFramePath(String localPath)
        {
            if (WorkingLoginLevel != LoginLevel.OrgAdmin)
            {
                throw new Exception("No frame supported on this level");
            }
            
            String framePage = OrgAdminPath + "/frame.aspx?DestUrl={0}";
            return String.Format(framePage, HtmlUtil.UrlEncode(localPath));
        }

        /// <summary>
        /// Virtual root of the application. Every path property below appends to it; for example, a
        /// root of /cp gives /cp/ispadmin for ISPAdminPath.
        /// </summary>
        public static String ApplicationPath
        {
            get
            {
                return HttpContext.Current.Request.ApplicationPath;
            }
        }

        /// <summary>
        /// Physical folder of the application root, obtained through Request.MapPath, unlike the
        /// virtual path that ApplicationPath returns.
        /// </summary>
        public static String ExactApplicationPath
        {
            get
            {
                return HttpContext.Current.Request.MapPath(HttpContext.Current.Request.ApplicationPath);
            }
        }

        public static String ISPAdminPath
        {
            get
            {
                return ApplicationPath + "/ispadmin";
            }
        }

        public static String ResellerAdminPath
        {
            get
            {
                return ISPAdminPath; // Share same folder
            } 
        }

        public static String OrgAdminPath
        {
            get
            {
                return ApplicationPath + "/siteadmin";
            } 
        }

        public static String UserAdminPath
        {
            get
            {
                return ApplicationPath + "/useradmin";
            } 
        }

        public static String ImagePath
        {
            get
            {
                return ApplicationPath + "/images";
            }
        }

        /// <summary>
        /// Chooses the admin folder from the role of the current engine login. The ISP and reseller
        /// roles both map to the ispadmin folder, and any other role throws InternalErrorException.
        /// </summary>
        public static String CurrentRootPath
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                switch(conn.Login.role)
                {
                case LoginRole.ISPAdmin:
                    return ISPAdminPath;
                case LoginRole.ResellerAdmin:
                    return ResellerAdminPath;
                case LoginRole.OrgAdmin:
                    return OrgAdminPath;
                case LoginRole.UserAdmin:
                    return UserAdminPath;
                default:
                    throw new InternalErrorException("Invalid login level");
                }
            }
        }

        /// <summary>
        /// Joins with a single slash, so localpath should not start with one; for example, x.gif
        /// gives ImagePath followed by /x.gif.
        /// </summary>
        public static String AddImagePath(String localpath)
        {
            return ImagePath + "/" + localpath;
        }

        public static String LogoutPath
        {
           get
           {
                return ApplicationPath + "/login/Logout.aspx";
           }
        }

        public static String LoginPath
        {
           get
           {
               return ApplicationPath + "/login/Login.aspx";
           }
        }

        public static String TimeOutPath
        {
            get
            {
                return ApplicationPath + "/timedout.aspx";
            }
        }

        public static String ClientScriptPath
        {
            get
            {
                return ApplicationPath + "/common/client_scripts";
            }
        }

        /// <summary>
        /// Each Is* role check asks the current engine connection again on every read; nothing is
        /// cached.
        /// </summary>
        public static bool IsOperations
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                return conn.Login.IsOperations;
            }
        }
        /// <summary>
        /// Method form returning the same value as IsOperations. The other _Is* and _Has* methods
        /// follow the same pattern for their properties.
        /// </summary>
        public static bool _IsOperations()
        {
            return IsOperations;
        }

        public static bool IsSystems
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                return conn.Login.IsSystems;
            }
        }
        public static bool _IsSystems()
        {
            return IsSystems;
        }

        public static bool IsMarketing
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                return conn.Login.IsMarketing;
            }
        }
        public static bool _IsMarketing()
        {
            return IsMarketing;
        }

        public static bool IsISP
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                return conn.Login.role == LoginRole.ISPAdmin;
            }
        }
        public static bool _IsISP()
        {
            return IsISP;
        }

        public static bool IsReseller
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                return conn.Login.role == LoginRole.ResellerAdmin;
            }
        }
        public static bool _IsReseller()
        {
            return IsReseller;
        }

        /// <summary>
        /// Differing working and master domains count as an automatic login at any role, but user
        /// names are also compared only at the UserAdmin role. For example, master a.com/bob with
        /// working a.com/ann gives true for a user admin and false for an org admin. Before any
        /// working values are stored, both fall back to the master values, so the result is false.
        /// </summary>
        public static bool IsAutoLoggedIn
        {
            get
            {
                bool autologin = (WorkingDomain != MasterDomain);
                if (!autologin && 
                    ConnectionManager.CurrentProvEngine().Login.role == LoginRole.UserAdmin)
                    autologin = (WorkingUsername != MasterUsername);

                return autologin;
            }
        }

        public static bool IsDirectLoggedIn
        {
            get
            {
                return !IsAutoLoggedIn;
            }
        }

        /// <summary>
        /// Direct cast of the stored entry, so it gives null when nothing has been stored.
        /// </summary>
        public static String AutoLoginReturnUrl
        {
            get
            {
                return (String)LoginLevelData["AutoLoginReturnUrl"];
            }
        }

        /// <summary>
        /// Throws InternalErrorException for any role outside the four handled, so MasterLoginLevel
        /// and WorkingLoginLevel never return an unmapped value.
        /// </summary>
        private static LoginLevel LoginRole2LoginLevel(LoginRole role)
        {
            switch (role)
            {
                case LoginRole.ISPAdmin:
                    return LoginLevel.ISPAdmin;
                case LoginRole.ResellerAdmin:
                    return LoginLevel.ResellerAdmin;
                case LoginRole.OrgAdmin:
                    return LoginLevel.OrgAdmin;
                case LoginRole.UserAdmin:
                    return LoginLevel.UserAdmin;
                default:
                    throw new InternalErrorException("Invalid login level");
            }
        }

        /// <summary>
        /// Uses ConnectionManager.FirstProvEngine, while WorkingLoginLevel uses CurrentProvEngine.
        /// The two levels differ whenever those connections carry different roles.
        /// </summary>
        public static LoginLevel MasterLoginLevel
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.FirstProvEngine();
                return LoginRole2LoginLevel(conn.Login.role);
            }
        }

        public static LoginLevel WorkingLoginLevel
        {
            get
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                return LoginRole2LoginLevel(conn.Login.role);
            }
        }

        public static int SessionTimeOutValue
        {
            get
            {
                return m_SessionTimeOut;
            }
            set
            {
                m_SessionTimeOut = value;
            }
        }

        /// <summary>
        /// Picks one of two fixed product names, depending on IsAppliance.
        /// </summary>
        public static string ProjectName
        {
            get 
            {
                if (!IsAppliance)
                    return "Unify";
                else
                    return "WEBppliance";
            }
        }

        /// <summary>
        /// Follows Constants.APPLIANCE_MODE, and the switches below derive from it. Hosting
        /// servers, admin roles, pools and services report true only outside appliance mode, while
        /// licensing and short names report true only inside it.
        /// </summary>
        public static bool IsAppliance
        {
            get
            {
                if(Constants.APPLIANCE_MODE)
                    return true;
                return false;
            }
        }

        public static bool _IsAppliance()
        {
            return IsAppliance;
        }

        public static bool IsNotAppliance
        {
            get
            {
                return !IsAppliance;
            }
        }

        public static bool _IsNotAppliance()
        {
            return IsNotAppliance;
        }

        public static bool _SupportsHostingServers()
        {
            return !IsAppliance;
        }

        public static bool HasAdminRoles
        {
            get
            {
                return !IsAppliance;
            }
        }

        public static bool _HasAdminRoles()
        {
            return HasAdminRoles;
        }

        public static bool HasPools
        {
            get
            {
                return !IsAppliance;
            }
        }

        public static bool _HasPools()
        {
            return HasPools;
        }

        public static bool HasServices
        {
            get
            {
                return !IsAppliance;
            }
        }

        public static bool HasLicensing
        {
            get
            {
                return IsAppliance;
            }
        }

        public static bool _HasServices()
        {
            return HasServices;
        }
        public static bool HasShortName
        {
            // used to display shortname and hostname on screen
            get
            {
                return IsAppliance;
            }
        }
    
   }

    /// <summary>
    /// Reseller-level members: a banner and a cached reseller lookup. The three site lookups from
    /// Globals are hidden by versions that always throw, so calls made through this class or its
    /// subclasses fail at once.
    /// </summary>
    public class ResellerAdminGlobals : Globals
    {
        public static String Banner
        {
            get
            {
                return ImagePath + "/banners/sdp_reselleradmin.gif";
            }
        }

        /// <summary>
        /// Cached like WorkingSiteInfo, under the key WorkingOU. The null OUKey selects the
        /// GetResellerInfo overload with no explicit key.
        /// </summary>
        public static ResellerInfo WorkingOU()
        {
            ResellerInfo resellerInfo = LoginLevelData["WorkingOU"] as ResellerInfo;
            if (resellerInfo != null)
                return resellerInfo;

            IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
            resellerInfo = conn.GetResellerInfo((OUKey)null);
            LoginLevelData["WorkingOU"] = resellerInfo;

            return resellerInfo;
        }

        /// <summary>
        /// Hides Globals.WorkingSiteInfo, and static calls bind by the class named in the call.
        /// Calls written through ResellerAdminGlobals, ISPAdminGlobals or their subclasses reach
        /// this throwing version, while Globals.WorkingSiteInfo still works.
        /// </summary>
        public static new SiteInfo WorkingSiteInfo()
        {
            throw new Exception("You shouldn't use this function at this login level");
        }

        public static new VirtualServiceData GetSiteVSData(int vsid)
        {
            throw new Exception("You shouldn't use this function at this login level");
        }

        public static new VirtualServiceComponentData GetSiteVSCData(int vscid)
        {
            throw new Exception("You shouldn't use this function at this login level");
        }

        public static bool HasNLevelResellers
        {
            get
            {
                return !IsAppliance;
            }
        }

        /// <summary>
        /// Returns false when no reseller info is available, instead of dereferencing null.
        /// </summary>
        public static bool SubResellersEnabled
        {
            get 
            {
                ResellerInfo resellerInfo = WorkingOU();
                return (resellerInfo != null) ? resellerInfo.Reseller.EnableSubResellers : false;
                
            }
        }

        public static bool _SubResellersEnabled()
        {
            return SubResellersEnabled;
        }

    }

    /// <summary>
    /// Inherits the reseller-level members, including the throwing site lookups, and replaces the
    /// banner.
    /// </summary>
    public class ISPAdminGlobals : ResellerAdminGlobals
    {
        public static new String Banner
        {
            get
            {
                return ImagePath + "/banners/wwp_ispadmin.gif";
            }
        }
        
        /// <summary>
        /// Resolves returnUrl and onErrorUrl against the current request URL and keeps only their
        /// absolute paths, which drops any host and query string. For example, from
        /// /cp/ispadmin/x/a.aspx, a returnUrl of b.aspx?y=1 becomes /cp/ispadmin/x/b.aspx.
        /// HistoryURL is the current page's file path, and OnErrorUrl is added only when one is
        /// given. Redirect with true ends the response, so code after a call does not run.
        /// </summary>
        public static void RedirectToAsyncStatusPage(string queueID, string returnUrl, string onErrorUrl)
        {
            Uri currentUrl = HttpContext.Current.Request.Url;
            Uri returnUri = new Uri(currentUrl, returnUrl);

            string redirectUrl = String.Format(
                "{0}/logs/async_status.aspx?QueueID={1}&ReturnURL={2}&HistoryURL={3}",
                CurrentRootPath,
                HtmlUtil.UrlEncode(queueID),
                HtmlUtil.UrlEncode(returnUri.AbsolutePath),
                HtmlUtil.UrlEncode(HttpContext.Current.Request.FilePath));

            if (onErrorUrl != null)
            {
                Uri errorUri = new Uri(currentUrl, onErrorUrl);
                redirectUrl += String.Format(
                    "&OnErrorUrl={0}",
                    HtmlUtil.UrlEncode(errorUri.AbsolutePath));
            }

            HttpContext.Current.Response.Redirect(redirectUrl, true);
        }

        /// <summary>
        /// Same redirect, without an error page.
        /// </summary>
        public static void RedirectToAsyncStatusPage(string queueID, string returnUrl)
        {
            RedirectToAsyncStatusPage(queueID, returnUrl, null);
        }
    }

    public class OrgAdminGlobals : Globals
    {
        public static String Banner
        {
            get
            {
                return ImagePath + "/banners/sdp_orgadmin.gif";
            }
        }
    }

    public class UserAdminGlobals : Globals
    {
        public static String Banner
        {
            get
            {
                return ImagePath + "/banners/sdp_useradmin.gif";
            }
        }
    }

    public class SGlobals : ISPAdminGlobals
    {        
        public static int ServiceID
        {
            get
            {
                // Unboxes the int stored under ServiceID, so the entry must exist before this is
                // read.
                return (int)LoginLevelData["ServiceID"];
            }
        }
    }

    /// <summary>
    /// Reads the service and component selections that pages store in login-level data. The direct
    /// casts throw if an entry holds another type.
    /// </summary>
    public class SCGlobals : ISPAdminGlobals
    {
        public static ServiceKey ServiceID
        {
            get
            {
                return (ServiceKey)LoginLevelData["SelectedService"];
            }
        }

        public static ServiceComponentKey ServiceComponentID
        {
            get
            {
                return (ServiceComponentKey)LoginLevelData["SelectedServiceComponentID"];
            }
        }
    }

    public class SCIGlobals : ISPAdminGlobals
    {
        public static int ResourceID
        {
            get
            {
                // Unboxes the int stored under SelectedResourceID, so the entry must exist before
                // this is read.
                return (int)LoginLevelData["SelectedResourceID"];
            }
        }
        
        public static ServiceComponentKey ServiceComponentID
        {
            get
            {
                return (ServiceComponentKey)LoginLevelData["SelectedServiceComponentID"];
            }
        }
    }

    public class VSGlobals : OrgAdminGlobals
    {
        public static ServiceKey ServiceID
        {
            get
            {
                return (ServiceKey)LoginLevelData["SelectedService"];
            }
        }

        public static VirtualServiceKey VirtualServiceID
        {
            get
            {
                return (VirtualServiceKey)LoginLevelData["SelectedVirtualService"];
            }
        }
    }

    public class VSCGlobals : OrgAdminGlobals
    {
        public static ServiceComponentKey ServiceComponentID
        {
            get
            {
                return (ServiceComponentKey)LoginLevelData["SelectedServiceComponent"];
            }
        }

        /// <summary>
        /// Delegates to VSCUGlobals, so it reads the same SelectedVirtualServiceComponent entry
        /// that SetVirtualServiceComponentUserContext writes.
        /// </summary>
        public static VirtualServiceComponentKey VirtualServiceComponentID
        {
            get
            {
                return VSCUGlobals.VirtualServiceComponentID;
            }
        }
    }

    public class VSCUOrgAdminGlobals : OrgAdminGlobals
    {
        public static VirtualServiceComponentUserKey VirtualServiceComponentUserID
        {
            get
            {
                return (VirtualServiceComponentUserKey)LoginLevelData["SelectedVirtualServiceComponentUser"];
            }
        }

        public static Minonex.WVH.UserKey CurrentUserID
        {
            get
            {
                // Builds a new UserKey on every read from the int stored under SelectedUser; that
                // entry must exist.
                return new Minonex.WVH.UserKey((int)LoginLevelData["SelectedUser"]);
            }
        }
    }

    public class VSCUGlobals : UserAdminGlobals
    {
        /// <summary>
        /// Stores the three ids of a component user under the keys read by
        /// VirtualServiceComponentUserID, VirtualServiceComponentID and
        /// VSCGlobals.ServiceComponentID. It must therefore run before those getters are read.
        /// </summary>
        public static void SetVirtualServiceComponentUserContext(VirtualServiceComponentUserData vscudata)
        {
            LoginLevelData["SelectedServiceComponent"] = vscudata.ServiceComponentID;
            LoginLevelData["SelectedVirtualServiceComponent"] = vscudata.VirtualServiceComponentID;
            LoginLevelData["SelectedVirtualServiceComponentUser"] = vscudata.VirtualServiceComponentUserID;
        }

        public static VirtualServiceComponentUserKey VirtualServiceComponentUserID
        {
            get
            {
                return (VirtualServiceComponentUserKey) LoginLevelData["SelectedVirtualServiceComponentUser"];
            }
        }

        public static VirtualServiceComponentKey VirtualServiceComponentID
        {
            get
            {
                return (VirtualServiceComponentKey)LoginLevelData["SelectedVirtualServiceComponent"];
            }
        }
    }

    /// <summary>
    /// Not derived from Globals, so it reaches login-level data through Globals.LoginLevelData.
    /// </summary>
    public class WWPGlobals
    {
        public static int DefaultPoolID
        {
            get
            {
                // Checks Contains rather than null, so the first query result is stored and reused
                // for as long as the table holds it.
                if (!Globals.LoginLevelData.Contains("DefaultPoolID"))
                {
                    Globals.LoginLevelData["DefaultPoolID"] = QueryDefaultPoolID();
                }

                return (int) Globals.LoginLevelData["DefaultPoolID"];
            }
        }

        public static int DefaultServerID
        {
            get
            {
                if (!Globals.LoginLevelData.Contains("DefaultServerID"))
                {
                    Globals.LoginLevelData["DefaultServerID"] = QueryDefaultServerID();
                }

                return (int)Globals.LoginLevelData["DefaultServerID"];
            }
        }

        public static string WebHostingServiceName
        {
            get
            {
                return "WebHosting";
            }
        }

        /// <summary>
        /// Asks the engine for the pool marked as default by searching with only isDefault set,
        /// then narrows its id to int.
        /// </summary>
        private static int QueryDefaultPoolID()
        {
            IProvEngineConn conn = ConnectionManager.CurrentProvEngine();

            Minonex.ResourceManager.PoolData search = new Minonex.ResourceManager.PoolData();
            search.isDefault = true;
            Minonex.ResourceManager.PoolData result = conn.GetPool(search);

            return (int)result.id;
        }

        /// <summary>
        /// Allowed only for an ISP admin in appliance mode; otherwise it throws before any query.
        /// It lists the master OU's resources and returns the id of the first whose service name is
        /// exactly WebHosting. If none matches it throws, so DefaultServerID caches nothing in that
        /// case.
        /// </summary>
        private static int QueryDefaultServerID()
        {
            if (!Globals.IsISP)
            {
                throw new Exception("Invalid operation: Only valid for ISP Admin");
            }
            else if (!Globals.IsAppliance)
            {
                throw new Exception("Invalid operation: Only valid for appliances");
            }

            int OUId = Globals.MasterOUID;
            IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
            ResourceDetailsList resourceDetailsList = conn.ListOUResources(
                                        (Minonex.Lib.DataBase.SearchObject)null,
                                        new OUKey(OUId),
                                        false,
                                        false,
                                        false);


            foreach (ResourceDetails resourceDetails in resourceDetailsList.items)
            {
                if (resourceDetails.Service.Name == WebHostingServiceName)
                {
                    return (int)(resourceDetails.Resource.id);
                }
            }
            throw new Exception("Could not find resource id: WebHosting service not found");
        }

        
        /// <summary>
        /// Static, so the settings are fetched once per application domain and shared by every
        /// user, instead of being kept in login-level data.
        /// </summary>
        static Minonex.Lib.WVH.EDictionary epwsettings=null;
        public static Minonex.Lib.WVH.EDictionary EPWSettings
        {
            get
            {
                if (epwsettings==null)
                {
                    IProvEngine conn = ConnectionManager.CurrentProvEngine();
                    // A failure loading the global config leaves an empty dictionary in place.
                    // Because the field is then non-null, the load is not attempted again.
                    try
                    {
                        epwsettings = conn.GetGlobalConfig("EPWSettings", "Global EPW Settings");
                    }
                    catch
                    {
                        epwsettings = new Minonex.Lib.WVH.EDictionary();
                    }
                }
                return epwsettings;
            }
        }
    }
}
