/*
 * Keeps one provisioning-engine SOAP proxy and the current login result in static fields that
 * every caller shares. LogIn puts the credentials into the proxy's auth header so later calls
 * carry them, verifies them with the server, rejects roles not in the allowed list, records the
 * login domain and then asks for license validation. LogOut clears the header and the login. The
 * remaining helpers look up a pool id by name or fill new site, user and reseller records with
 * fixed defaults.
 */
using System;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Client.MinonexWeb;
namespace Minonex.Client
{
	public class Backend
	{
		/// <summary>
		/// Created once by the static constructor and reused for every call, so the auth header set
		/// here applies to all later requests from any caller.
		/// </summary>
		static ProvEngineSoap PE;
		public static LoginInfo login;

		public static ProvEngineSoap ProvEngine
		{
			get
			{
				return PE;
			}
		}
		static Backend()
		{
			PE=new ProvEngineSoap() ;
		}

		public static void LogIn(string UserName,string Password,LoginRole[] validloginroles)
		{
			AuthInfoHeader ainfoh=new AuthInfoHeader();
			ainfoh.username=UserName;
			ainfoh.password=Password;
			ProvEngine.AuthInfoHeaderValue=ainfoh;
			// VerifyLogin takes no arguments, so the credentials reach it only through the header
			// set just above. login is assigned before the role check, so a rejected login still
			// leaves the server's answer stored here.
			login=ProvEngine.VerifyLogin();
			CheckValidLogin(login,validloginroles);
			// The domain is everything after the first @, and only when some text comes before it;
			// a name with no @ or starting with @ keeps whatever domain the server returned.
			int i=UserName.IndexOf("@");
			if(i>0)
			{
				login.domain=UserName.Substring(i+1);
			}
			ProvEngine.ValidateLicenseForCLI() ;
		}
		private static void CheckValidLogin(LoginInfo login,LoginRole[] validloginroles)
		{
			// An empty role list always throws; the first matching role returns at once.
			foreach(LoginRole lr in validloginroles)
			{
				if(login.role==lr)
				{
					return ;
				}
			}
			throw new Exception("User is not allowed to perform this operation");
		}
		public static void LogOut()
		{
			AuthInfoHeader ainfoh=new AuthInfoHeader();
			ainfoh.username="";
			ainfoh.password="";
			ProvEngine.AuthInfoHeaderValue=ainfoh;
			login=new LoginInfo();
		}

		/// <summary>
		/// Returns -1 when no pool name matches exactly (case-sensitive); when names repeat, the
		/// first match wins.
		/// </summary>
		public static int GetPoolId(string PoolName)
		{
			Minonex.ResourceManager.PoolData[] p= ProvEngine.ListPools(null).items ;
			int poolId=-1;
			foreach(Minonex.ResourceManager.PoolData pool in p)
			{
				if(pool.name==PoolName)
				{
					poolId=(int)pool.id;
					break;
				}
			}
			return poolId;
		}
		public static SiteData CreateSiteData(string SiteDomain,string Displayname)
		{
			SiteData si=new SiteData();
			si.Name=SiteDomain;
			si.DisplayName=Displayname;
			si.ContactEmail="xy@xysx.xxx"; 
			si.IsSuspended=false;
			si.EnableServices=true;
			si.EnableDNSAccess=true;
			si.AdministrativeAccess=true;
			return si;
		}

		public static UserData CreateUserData(string UserName,string FullName,string Password,bool isAdmin,string Email)
		{
			UserData u=new UserData();
			FullName=FullName.Trim();
			u.FullName=FullName;
			u.UserName=UserName;
			u.Description="" ;
			u.Password=Password;
			u.IsAdmin=isAdmin;
			u.Role=UserRole.Customer;
			u.Enabled=true;
			u.Email=Email;
			// FullName is trimmed first, so leading spaces don't yield an empty first name. "Ann
			// Marie Lee" gives first Ann, middle Marie, last Lee; "Ann Lee" gives last Lee; a
			// fourth word is dropped.
			string[] t=FullName.Split(' ');
			u.FirstName=t[0];
			if(t.Length>1)
			{
				if(t.Length>2)
				{
					u.MiddleName=t[1];
					u.LastName=t[2];
				}
				else
				{
					u.LastName=t[1];
				}
			}
			return u;
		}
		
		private SiteInfoList ListSites(bool FullDetails)
		{
			return ProvEngine.GetSiteInfoList(new Minonex.Lib.DataBase.SearchObject(),FullDetails);
		}
		private UserInfoList ListUsers(bool FullDetails)
		{
			return ProvEngine.GetUserInfoList(new Minonex.Lib.DataBase.SearchObject(),FullDetails);
		}

		/// <summary>
		/// Same defaults as CreateSiteData, plus sub-resellers enabled.
		/// </summary>
		public static ResellerData CreateResellerData(string ResellerDomain,string DisplayName)
		{
			ResellerData re=new ResellerData();
			re.Name=ResellerDomain;
			re.DisplayName=DisplayName;
			re.ContactEmail="xy@xysx.xxx"; 
			re.IsSuspended=false;
			re.EnableServices=true;
			re.EnableDNSAccess=true;
			re.AdministrativeAccess=true;
			re.EnableSubResellers=true;
			return re;

		}
		private ResellerInfoList ListResellers()
		{
			return ProvEngine.GetResellerInfoList(new Minonex.Lib.DataBase.SearchObject());
		}
	}
}
