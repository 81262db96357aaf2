/*
 * Edits one provisioning user and its services in memory and sends the changes to the server only
 * when Save runs. Constructors either load an existing user, keeping a cloned snapshot of its
 * services and their server ids, or start a new one, empty or from a user template. The service
 * and component methods change the in-memory arrays and record per-service status letters. Save
 * then deletes the user, adds it, or compares the status list with the snapshot to remove, add and
 * update services, and finally reloads from the server so snapshot and statuses start fresh.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.WVH;

namespace Minonex.Client
{
	public class UserObject
	{
		/// <summary>
		/// The name as given to the constructor; when it has no @, the login domain is appended at
		/// each server lookup.
		/// </summary>
		string userid="";
		UserInfo userinfo;
		public UserData userdata;
		/// <summary>
		/// Snapshot of the services as last loaded; Save looks up services marked for removal here.
		/// </summary>
		ServiceBundle vsinf;
		private SiteInfo si;
		/// <summary>
		/// Server ids of the loaded services, in the same order as vsinf.ServiceList, so Save can
		/// use one position for both.
		/// </summary>
		private ArrayList _vsid;
		/// <summary>
		/// True once the user exists on the server: Save then updates instead of calling AddUser,
		/// and AddService records status letters.
		/// </summary>
		private bool flagUserCreated; 
		/// <summary>
		/// Set by RemoveUser; makes the next Save delete the user.
		/// </summary>
		private bool removefalg;
		/// <summary>
		/// Each UserObject keeps its own status list, and each constructor replaces it.
		/// Each entry is a service name plus one trailing letter: O for present on the server, A
		/// for added locally, R for removed locally.
		/// </summary>
		ArrayList userservicesstatus;

		/// <summary>
		/// Starts blank through NullifyThisObject; flagUserCreated keeps its default false.
		/// </summary>
		public UserObject()
		{
			NullifyThisObject();
		}
		public UserObject(string UserName)
		{
			// A name with its own domain is looked up as given; otherwise the login domain is
			// appended, so LogIn must have run first.
			if(UserName.IndexOf("@")>0)
			{
				userinfo=Backend.ProvEngine.GetUserInfo(new UserKey(UserName));
			}
			else
			{
				try
				{
					userinfo=Backend.ProvEngine.GetUserInfo(new UserKey(UserName+"@"+Backend.login.domain));
				}
				catch
				{
				}
			}

			userid=UserName;

			// Cloned before any edits so Save can compare against what the server held.
			vsinf=((ServiceBundle)userinfo).Clone();
			si=Backend.ProvEngine.GetSiteInfo(userinfo.User.OUID);
			_vsid=new ArrayList();
			for(int i=0;i<((ServiceBundle)userinfo).ServiceList.Length;i++)
			{
				_vsid.Add(((Key)userinfo.Services[i].User.VirtualServiceUserID).ID);
			}
			userdata=userinfo.User;
			flagUserCreated=true;
			removefalg=false;
			userservicesstatus=new ArrayList();
			// Every loaded service starts marked O.
			for(int j=0;j<userinfo.Services.Length;j++)
			{
				userservicesstatus.Add(((GenericServiceData)userinfo.Services[j].User).ServiceName+"O");
			}
		}

		/// <summary>
		/// Builds a user that does not exist yet. flagUserCreated stays false, so Save calls
		/// AddUser instead of updating.
		/// </summary>
		public UserObject(UserData userdata)
		{
			userinfo=new UserInfo();
			userinfo.User=userdata; 
			this.userdata=userdata ;
			userid=userinfo.User.UserName;
			// An empty array, so AddService can copy and extend it.
			userinfo.Services=new VirtualServiceUserInfo[0];
			si=Backend.ProvEngine.GetSiteInfo(new OUKey(Backend.login.domain));
			userservicesstatus=new ArrayList();
			_vsid=new ArrayList();
			flagUserCreated=false;
		}

		/// <summary>
		/// An empty template name throws before any server call. The services come from the plan
		/// for the login domain's site, and since flagUserCreated stays false, Save sends them all
		/// with AddUser.
		/// </summary>
		public UserObject(string TemplateName,UserData userdata)
		{
			UserPlanInfo p;
			if(TemplateName!="")
			{	p=Backend.ProvEngine.GetUserTemplateInfo( new PlanDefKey(TemplateName,"User"));	}
			else
			{	throw new Exception("Invalid Template Name");}
			_vsid=new ArrayList();
			userinfo=new UserInfo();
			userinfo.User=userdata;
			this.userdata=userdata;

			userid=userdata.UserName;

			flagUserCreated=false;
			si=Backend.ProvEngine.GetSiteInfo(new OUKey(Backend.login.domain));
			userinfo.Services=Util.PlanToVirtualServiceUserInfo(p,si);
			userservicesstatus=new ArrayList();
			for(int i=0;i<userinfo.Services.Length;i++)
			{
				userservicesstatus.Add(((ComponentBundle)userinfo.Services[i]).Name+"O");
			}
		}

		/// <summary>
		/// Removes the first service matching both name and version, then marks the first status
		/// entry with that name as R; the version plays no part in the status match. When no
		/// service matches it throws and nothing changes.
		/// </summary>
		public void RemoveService(string ServiceName,string ServiceVer)
		{
			bool flag=false;
			// Removing from a copy at i is safe because the loop breaks right after.
			ArrayList a=new ArrayList(userinfo.Services);
			for(int i=0;i<userinfo.Services.Length;i++)
			{
				if(((GenericServiceData)userinfo.Services[i].User).ServiceName==ServiceName && ((GenericServiceData)userinfo.Services[i].User).ServiceVersion==ServiceVer)
				{
					a.RemoveAt(i);
					flag=true;
					break;
				}
			}
			if(!flag)
			{
				throw new Exception("Either Service Name or Service Version is wrong");
			}
			userinfo.Services=new VirtualServiceUserInfo[a.Count];
			for(int j=0;j<a.Count;j++)
			{
				userinfo.Services[j]=(VirtualServiceUserInfo)a[j];
			}
			int index=0;
			foreach(string t in userservicesstatus.ToArray())
			{
				// The last character is the status letter, so only the part before it is compared
				// with the name.
				if(t.Substring(0,t.Length-1)==ServiceName)
				{
					userservicesstatus[index]=ServiceName+"R";
					break;
				}
				index+=1;
			}
		}

		/// <summary>
		/// Rejects a duplicate name plus version and appends a new service with the given config
		/// and no components. For a user on the server, a name with no status entry becomes A,
		/// while a name already listed returns to O: removing mail and then adding it again turns
		/// mailR back into mailO, so the two cancel out.
		/// </summary>
		public void AddService(string ServiceName,string ServiceVer,Hashtable SerConfig)
		{
			for(int i=0;i<userinfo.Services.Length;i++)
			{
				if(((GenericServiceData)userinfo.Services[i].User).ServiceName==ServiceName && ((GenericServiceData)userinfo.Services[i].User).ServiceVersion==ServiceVer)
				{
					throw new Exception("Service all ready exist");
				}
			}
			VirtualServiceUserInfo[] tem=new VirtualServiceUserInfo[userinfo.Services.Length+1];
			userinfo.Services.CopyTo(tem,0);
			tem[userinfo.Services.Length]=Util.CreateVirtualServiceUserInfo(ServiceName,ServiceVer,new EDictionary(SerConfig),new VirtualServiceComponentUserData[0]);
			userinfo.Services=tem;
			if(flagUserCreated)
			{
				int index=0;
				bool flagava=false;
				foreach(string t in (string [])userservicesstatus.ToArray(typeof(string)))
				{
					if(t.Substring(0,t.Length-1)==ServiceName)
					{
						flagava=true;
						break;
					}
					index+=1;					
				}
				if(!flagava)
				{
					userservicesstatus.Add(ServiceName+"A");
				}
				else if(userservicesstatus.Count>0)
				{
					userservicesstatus[index]=(ServiceName+"O");
				}
				else
				{
					userservicesstatus.Add(ServiceName+"O");
				}
			}
		}

		/// <summary>
		/// The service is matched by name only; the duplicate check covers every service with that
		/// name, and when several match, the last one gets the component. The service's
		/// VirtualServiceID is then set to that of the new component.
		/// </summary>
		public void AddServiceComponent(string ServiceName,string ServiceVer,string CompName,string CompVer,Hashtable CompConfig)
		{
			bool flag=false;
			int index=-1;
			for(int i=0;i<userinfo.Services.Length;i++)
			{
				if(((ComponentBundle)userinfo.Services[i]).Name==ServiceName)
				{
					flag=true;
					index=i;
					for(int j=0;j<userinfo.Services[i].Components.Length;j++)
					{
						if(((ComponentData)userinfo.Services[i].Components[j]).ComponentName==CompName && ((ComponentData)userinfo.Services[i].Components[j]).ComponentVersion==CompVer)
						{
							throw new Exception("Service component all ready exist");
						}
					}
				}
			}
			if(!flag)
			{
				throw new Exception("Service not found");
			}
			VirtualServiceComponentUserData[] temp=new VirtualServiceComponentUserData[userinfo.Services[index].Components.Length+1];
			userinfo.Services[index].Components.CopyTo(temp,0);
			VirtualServiceComponentUserData c=Util.CreateVirtualServiceUserComponent(ServiceName,ServiceVer,CompName,CompVer,new EDictionary(CompConfig),si);
			temp[userinfo.Services[index].Components.Length]=c;
			userinfo.Services[index].Components=temp;
			userinfo.Services[index].User.VirtualServiceID=c.VirtualServiceID;
		}

		/// <summary>
		/// Throws only when a service matching name and version lacks the component; if no service
		/// matches, it returns without doing anything.
		/// </summary>
		public void RemoveServiceComponent(string serviceName, string serviceVer, string serviceComponentName, string serviceComponentVer)
		{
			bool flag=false;
			foreach(VirtualServiceUserInfo vsf in userinfo.Services)
			{
				if(((GenericServiceData)vsf.User).ServiceName==serviceName && ((GenericServiceData)vsf.User).ServiceVersion==serviceVer)
				{
					ArrayList al=new ArrayList((ICollection)vsf.Components);

					for(int i=0;i<vsf.Components.Length;i++)
					{
						if(((ComponentData)vsf.Components[i]).ComponentName==serviceComponentName && ((ComponentData)vsf.Components[i]).ComponentVersion==serviceComponentVer)
						{
							al.RemoveAt(i);
							flag=true;
							break;
						}
					}
					if(!flag)
					{
						throw new Exception("Either Service Component Name or Service Component Version is wrong");
					}
					vsf.Components=new VirtualServiceComponentUserData[al.Count];
					for(int j=0;j<al.Count;j++)
					{
						vsf.Components[j]=(VirtualServiceComponentUserData)al[j];
					}
				}
			}
		}

		/// <summary>
		/// Returns null when nothing matches; otherwise the stored config object itself, cast
		/// rather than copied.
		/// </summary>
		public Hashtable GetServiceComponentConfig(string serviceName, string serviceVer, string serviceComponentName, string serviceComponentVer)
		{
			foreach(VirtualServiceUserInfo vsf in userinfo.Services)
			{
				if(((GenericServiceData)vsf.User).ServiceName==serviceName && ((GenericServiceData)vsf.User).ServiceVersion==serviceVer)
				{
					for(int i=0;i<vsf.Components.Length;i++)
					{
						if(((ComponentData)vsf.Components[i]).ComponentName==serviceComponentName && ((ComponentData)vsf.Components[i]).ComponentVersion==serviceComponentVer)
						{
							return (Hashtable)((ConfigData)vsf.Components[i]).config;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Wraps the table in a new EDictionary on the first match; false when nothing matches.
		/// </summary>
		public bool SetServiceComponentConfig(string serviceName, string serviceVer, string serviceComponentName, string serviceComponentVer, Hashtable config)
		{
			foreach(VirtualServiceUserInfo vsf in userinfo.Services)
			{
				if(((GenericServiceData)vsf.User).ServiceName==serviceName && ((GenericServiceData)vsf.User).ServiceVersion==serviceVer)
				{
					for(int i=0;i<vsf.Components.Length;i++)
					{
						if(((ComponentData)vsf.Components[i]).ComponentName==serviceComponentName && ((ComponentData)vsf.Components[i]).ComponentVersion==serviceComponentVer)
						{
							((ConfigData)vsf.Components[i]).config=new EDictionary(config);
							return true;
						}
					}
				}
			}
			return false;
		}
		public Hashtable GetServiceConfig(string serviceName, string serviceVer)
		{
			foreach(VirtualServiceUserInfo vsf in userinfo.Services)
			{
				if(((GenericServiceData)vsf.User).ServiceName==serviceName && ((GenericServiceData)vsf.User).ServiceVersion==serviceVer)
				{
					return (Hashtable)((ConfigData)vsf.User).config;
				}
			}
			return null;
		}

		public bool SetServiceConfig(string serviceName, string serviceVer, Hashtable config)
		{
			foreach(VirtualServiceUserInfo vsf in userinfo.Services)
			{
				if(((GenericServiceData)vsf.User).ServiceName==serviceName && ((GenericServiceData)vsf.User).ServiceVersion==serviceVer)
				{
					((ConfigData)vsf.User).config=new EDictionary(config);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Goes to the server at once rather than waiting for Save.
		/// </summary>
		public void ChangeUserPassword(string password)
		{
			Backend.ProvEngine.ChangeUserPassword(userinfo.User.UserID,null,password);
		}
		/// <summary>
		/// Sends the data passed in, not this object's userdata.
		/// </summary>
		public void ChangePasswordHintData(UserData userData)
		{
			Backend.ProvEngine.SetUserData(userData,null);
		}

		/// <summary>
		/// Only flags the user; deletion happens on the next Save.
		/// </summary>
		public void RemoveUser()
		{
			removefalg=true;
		}

		public void Save()
		{
			try
			{
				if(removefalg)
				{
					// Deletion uses the login domain unless the name given to the constructor
					// had its own.
					Backend.ProvEngine.DeleteUser(new UserKey(userid.IndexOf("@")>0?userid:userid+"@"+Backend.login.domain),true);
					// The object is reset to blank, and the early return skips reloading a user
					// that no longer exists.
					NullifyThisObject();
					return ;
				}
				if(removefalg)
				{
					throw new Exception("Can't perform operation. This object is Removed");
				}
				if(!flagUserCreated)
				{

					// A new user goes up in one call, with all its services.
					Backend.ProvEngine.AddUser(userinfo);
				}
				else
				{
					// The user record is saved first, then the service changes are worked out from
					// the status list.
					Backend.ProvEngine.SetUserData(userinfo.User,userinfo.User.Password);
					ArrayList RemoveServiceList=new ArrayList();
					ArrayList VDuser=new ArrayList();
					int maxLength=(userservicesstatus.Count>vsinf.ServiceList.Length)?userservicesstatus.Count:vsinf.ServiceList.Length;

					for(int i=0;i<maxLength;i++)
					{
						// An entry picked by Utility.needToRemove is matched to a snapshot service
						// by name plus R, and the id at that same position is queued. With
						// snapshot web, mail, ids 11, 12 and status webO, mailR, id 12 is queued.
						if(Utility.needToRemove(userservicesstatus[i].ToString(),userservicesstatus))
						{
							for(int j=0;j<vsinf.ServiceList.Length;j++)
							{
								if( (vsinf.ServiceList[j].Name+"R")==(string)userservicesstatus[i])
								{
									VirtualServiceUserKey vsfk=new VirtualServiceUserKey((int)_vsid[j]);
									VDuser.Add(vsfk);
									break;
								}
							}
						
						}
						// An entry picked by Utility.needToAdd is matched to an in-memory service
						// by name plus A, and the whole service is queued for adding.
						if(Utility.needToAdd(userservicesstatus[i].ToString(),userservicesstatus))
						{
							for(int j=0;j<userinfo.Services.Length;j++)
							{
								if( (((ComponentBundle)userinfo.Services[j]).Name+"A") == (string)userservicesstatus[i])
								{
									RemoveServiceList.Add(userinfo.Services[j]);
									break;
								}
							}
						}
					}

					// Removals are sent before additions.
					if(VDuser.Count>0)
					{
						Backend.ProvEngine.UserRemoveServices(userinfo.User.UserID,(VirtualServiceUserKey[])VDuser.ToArray(typeof(VirtualServiceUserKey)));
					}
					if(RemoveServiceList.Count>0)
					{
						Backend.ProvEngine.UserAddServices(userinfo.User.UserID,(VirtualServiceUserInfo[])RemoveServiceList.ToArray(typeof(VirtualServiceUserInfo)));
					}
					VirtualServiceUserInfo[] newservice=(VirtualServiceUserInfo[])RemoveServiceList.ToArray(typeof(VirtualServiceUserInfo));
					ArrayList List=new ArrayList();
					bool flagn=false;
					// Every remaining service is sent as an update unless it was just queued for
					// adding (matched by name) or its VirtualServiceID matches a queued removal
					// id; flagn is reset at the end of each pass.
					for(int i=0;i<userinfo.Services.Length;i++)
					{
						bool flagUpdate=false;
						for(int j=0;j<VDuser.Count;j++)
						{
							if(((VirtualServiceKey)VDuser[j]).ID==((Key)userinfo.Services[i].User.VirtualServiceID).ID)
							{
								flagUpdate=true;
							}
						}
						for(int j=0;j<newservice.Length;j++)
						{
							if(((GenericServiceData)newservice[j].User).ServiceName==((GenericServiceData)userinfo.Services[i].User).ServiceName)
							{
								flagn=true;
							}
						}
						if(!flagn && !flagUpdate)
						{
							VirtualServiceUserInfo tm=userinfo.Services[i];
							List.Add(tm);
						}
						flagn=false;
					}
					if(List.Count>0)
					{
						Backend.ProvEngine.UserUpdateServices(userinfo.User.UserID,(VirtualServiceUserInfo[])List.ToArray(typeof(VirtualServiceUserInfo)));
					}
				}
				// Both the new-user and update paths end here, so flags, snapshot and statuses
				// match the server afterwards.
				ReInitializeThisObject();
			}
			catch(Exception se)
			{throw se;}
		}

		/// <summary>
		/// Reloads the user by the same rule the constructor uses, then rebuilds the snapshot, the
		/// id list and the status list, with every service marked O; the lists are cleared in
		/// place, not replaced.
		/// </summary>
		void ReInitializeThisObject()
		{
			if(userid.IndexOf("@")>0)
			{
				userinfo=Backend.ProvEngine.GetUserInfo(new UserKey(userid));
			}
			else
			{
				userinfo=Backend.ProvEngine.GetUserInfo(new UserKey(userid+"@"+Backend.login.domain));
			}
			vsinf=((ServiceBundle)userinfo).Clone();
			_vsid.Clear();
			for(int i=0;i<((ServiceBundle)userinfo).ServiceList.Length;i++)
			{
				_vsid.Add(((Key)userinfo.Services[i].User.VirtualServiceUserID).ID);
			}
			userdata=userinfo.User;
			flagUserCreated=true;
			userservicesstatus.Clear();
			for(int i=0;i<userinfo.Services.Length;i++)
			{
				userservicesstatus.Add(((GenericServiceData)userinfo.Services[i].User).ServiceName+"O");
			}
		}

		/// <summary>
		/// Resets the fields to blank values; flagUserCreated is left as it was.
		/// </summary>
		void NullifyThisObject()
		{
			userinfo=new UserInfo();
			userdata=new UserData();
			vsinf=null;
			si=new SiteInfo();
			_vsid=new ArrayList();
			userid="";
			removefalg=false;
			userservicesstatus=new ArrayList();
		}
	}
}
