/*
 * Converts plan, service and site descriptions into the request objects that create reseller
 * services and per-user virtual services. Quota tables arrive as Hashtables whose values are boxed
 * doubles, where -1.0 means no limit. MapQuota, MapQuotaForService and QuotaHashAsQuotaData each
 * turn such a table into QuotaData records, and they differ mainly in how a key is resolved to a
 * group id and a type id. The reseller builders call these mappers and
 * CreateResellerServiceComponentInfo. The virtual-service builders match plan entries to a
 * SiteInfo, by id or by name and version, and copy the site's identifiers into new user data. All
 * methods are static and keep no state between calls.
 */
using System;
using System.Collections;
using System.Security.Principal;
using Minonex;
using Minonex.WVH;
using Minonex.Lib.WVH;
using System.Security;
namespace Minonex.Client
{
	internal class Util
	{
	
		/// <summary>
		/// Resolves each key by name against the component's QuotaTypes and gives every record the
		/// component's single QuotaGroupID. For example, an entry "disk" → 500.0, where QuotaTypes
		/// holds a type named "disk" with id 3, yields type id "3", limit 500 and isFinite true.
		/// </summary>
		public static ResourceManager.QuotaData[] MapQuota(ServiceComponentData component, Hashtable quotaHash)
		{
			// A null table maps to an empty array rather than null, so callers can assign the
			// result directly.
			if(quotaHash==null)
				return new ResourceManager.QuotaData[0];

			// The array is sized for one record per key. A key with no matching type writes
			// nothing, so the tail of the array stays at its default value and the array can be
			// longer than the number of records.
			ResourceManager.QuotaData[] data = new ResourceManager.QuotaData[quotaHash.Count];

			IDictionaryEnumerator e = quotaHash.GetEnumerator();

			int count = 0;
			while(e.MoveNext())
			{
				string key = e.Key as string;
				ResourceManager.QuotaData quotaData = new ResourceManager.QuotaData();

				int totalQuotaIndex;

				// This is a linear search for the first quota type whose name equals the key.
				// String.Compare is case-sensitive here, so "Disk" does not match "disk".
				for(totalQuotaIndex = 0;totalQuotaIndex< component.QuotaTypes.Length; totalQuotaIndex++)
				{
					if(String.Compare(component.QuotaTypes[totalQuotaIndex].name,e.Key.ToString()) == 0)
						break;
				}
				
				if (totalQuotaIndex < component.QuotaTypes.Length )
				{
					quotaData.quotaGroupId = component.QuotaGroupID;
					quotaData.quotaTypeId= component.QuotaTypes[totalQuotaIndex].id.ToString();
					quotaData.usage = 0.0;
					// Unboxing needs a boxed double; an int or string value throws
					// InvalidCastException.
					double ed = (double)e.Value;

					// -1.0 marks an unlimited quota: isFinite is cleared and limit is left
					// untouched.
					if(ed == -1.0)
					{
						quotaData.isFinite = false;
					}
					else
					{
						quotaData.isFinite = true;
						quotaData.limit = (double)e.Value;
					}
                    data[count++] = quotaData;
                }
			}
			return data;
		}

		/// <summary>
		/// Works like MapQuota but searches every quota group of the service, so one key can
		/// produce several records, one for each group that defines a type with that name, each
		/// with that group's id. With keys "disk" and "mail", and "disk" defined in two groups,
		/// three records result and the array grows from two slots to three.
		/// </summary>
		public static ResourceManager.QuotaData[] MapQuotaForService(ServiceInfo serviceinfo, Hashtable quotaHash)
		{
			if(quotaHash==null)
				return new ResourceManager.QuotaData[0];

			ResourceManager.QuotaData[] data = new ResourceManager.QuotaData[quotaHash.Count];

			IDictionaryEnumerator e = quotaHash.GetEnumerator();

			int count = 0;
			while(e.MoveNext())
			{
				string key = e.Key as string;

				ResourceManager.QuotaGroupDetails[] quotaGroups = serviceinfo.QuotaGroups;

				// The result array has one slot per key. When a name occurs in several groups,
				// the array is grown so that each extra record still gets a slot.
				for (int quotaGroupIndex =0; quotaGroupIndex<quotaGroups.Length; quotaGroupIndex++)

				{
	
						ResourceManager.QuotaData quotaData = new ResourceManager.QuotaData();


						int totalQuotaIndex;

						// Only the first matching type within a group counts; the search then
						// moves on to the next group.
						for(totalQuotaIndex = 0;totalQuotaIndex< quotaGroups[quotaGroupIndex].quotaTypes.Length; totalQuotaIndex++)
						{
							if(String.Compare(quotaGroups[quotaGroupIndex].quotaTypes[totalQuotaIndex].name,e.Key.ToString()) == 0)
								break;
						}
				
						if (totalQuotaIndex < quotaGroups[quotaGroupIndex].quotaTypes.Length )
						{
							quotaData.quotaGroupId = quotaGroups[quotaGroupIndex].quotaGroup.id;
							quotaData.quotaTypeId= quotaGroups[quotaGroupIndex].quotaTypes[totalQuotaIndex].id.ToString();
							quotaData.usage = 0.0;
							double ed = (double)e.Value;

							if(ed  == -1.0)
							{
								quotaData.isFinite = false;
							}
							else
							{
								quotaData.isFinite = true;

								quotaData.limit = (double)e.Value;
							}
		
							// count only advances on a match, so records stay packed from index 0.
							// The array grows only after every pre-sized slot is used, and if
							// fewer records than keys are produced, the tail stays at default
							// values.
							if(count == data.Length)
							{
								ResourceManager.QuotaData[] grown = new ResourceManager.QuotaData[count + 1];
								data.CopyTo(grown, 0);
								data = grown;
							}
							data[count++] = quotaData;
						}
				}
			}

			return data;
		}


		/// <summary>
		/// Builds the service-level data for a virtual service. name doubles as the display name
		/// and, together with version, forms the ServiceKey. components pass unchanged to the
		/// VirtualServiceInfo constructor.
		/// </summary>
		public static VirtualServiceInfo CreateVirtualServiceInfo(string name, string version, int poolID,EDictionary config, params VirtualServiceComponentData[] components)
		{
			//create virtual service user data
			VirtualServiceData data = new VirtualServiceData();
			data.ServiceID = new ServiceKey(name, version);
			data.config = config;
			data.PoolID = poolID;
			data.ServiceName = name;
			data.ServiceVersion = version;
			data.ServiceDisplayName = name;

			//create virtual service info
			VirtualServiceInfo info = new VirtualServiceInfo(data, components);
			return info;
		}


		/// <summary>
		/// The ServiceComponentKey takes the component's name and version first, then the owning
		/// service's name and version. name is reused as the display name.
		/// </summary>
		public static VirtualServiceComponentData CreateVirtualServiceComponent(string svcname, string svcversion, string name, string version, EDictionary config)
		{
			//create virtual service component user data
			VirtualServiceComponentData data = new VirtualServiceComponentData();

			data.ServiceComponentID = new ServiceComponentKey(name, version, svcname, svcversion);
			data.config = config;
			data.Name = name;
			data.Version = version;
			data.DisplayName = name;
			return data;
		}

		/// <summary>
		/// Produces one creation request per ServiceList entry and reads ServicePlanConfigs at the
		/// same index, so the two arrays are treated as parallel and ServicePlanConfigs must be at
		/// least as long. Service quotas come from the plan config's config table and component
		/// quotas from each component's config. Both are parsed by QuotaHashAsQuotaData, so their
		/// keys must have the form "group;type".
		/// </summary>
		public static CreateResellerServiceInfo[] CreateResellerServiceInfo(ResellerPlanInfo resellerplaninfo)
		{
			CreateResellerServiceInfo[] resellerserviceinfo = new CreateResellerServiceInfo[resellerplaninfo.ServiceList.Length];

			for(int serviceListCounter = 0; serviceListCounter < resellerplaninfo.ServiceList.Length; serviceListCounter++ )
			{
				// The pool id is looked up by its default pool name through Backend, once per
				// service entry.
				int poolID = Backend.GetPoolId(resellerplaninfo.ServicePlanConfigs[serviceListCounter].ServicePlanConfig.DefaultPoolName);

				resellerserviceinfo[serviceListCounter] = new CreateResellerServiceInfo();
	
				resellerserviceinfo[serviceListCounter].Pool = new ResourceManager.PoolData(poolID);
		
				resellerserviceinfo[serviceListCounter].Service = new ServiceKey(resellerplaninfo.ServicePlanConfigs[serviceListCounter].ServicePlanConfig.Name,resellerplaninfo.ServicePlanConfigs[serviceListCounter].ServicePlanConfig.Version);

				// The explicit cast throws InvalidCastException if config is not a Hashtable. A
				// null config passes through and yields an empty quota array.
				Hashtable hsService = (Hashtable)resellerplaninfo.ServicePlanConfigs[serviceListCounter].ServicePlanConfig.config;

				resellerserviceinfo[serviceListCounter].Quotas = QuotaHashAsQuotaData(hsService);
				// The component array is sized from ServiceList, while the owning service's name
				// and version come from ServicePlanConfigs at the same index.
				resellerserviceinfo[serviceListCounter].ServiceComponents = new CreateResellerServiceComponentInfo[resellerplaninfo.ServiceList[serviceListCounter].ComponentList.Length];


				for(int j=0;j<resellerplaninfo.ServiceList[serviceListCounter].ComponentList.Length;j++)
				{
					resellerserviceinfo[serviceListCounter].ServiceComponents[j] = new CreateResellerServiceComponentInfo();
			
					resellerserviceinfo[serviceListCounter].ServiceComponents[j] = Util.CreateResellerServiceComponentInfo(resellerplaninfo.ServicePlanConfigs[serviceListCounter].ServicePlanConfig.Name
						, resellerplaninfo.ServicePlanConfigs[serviceListCounter].ServicePlanConfig.Version
						, resellerplaninfo.ServiceList[serviceListCounter].ComponentList[j].ComponentName
						, resellerplaninfo.ServiceList[serviceListCounter].ComponentList[j].ComponentVersion
						, QuotaHashAsQuotaData((Hashtable)resellerplaninfo.ServiceList[serviceListCounter].ComponentList[j].config));
				}
			}
			return resellerserviceinfo;
		}

		public static CreateResellerServiceComponentInfo CreateResellerServiceComponentInfo(string svcName, string svcVersion, string scName, string scVersion, ResourceManager.QuotaData[] quotas )	
		{
			CreateResellerServiceComponentInfo scinfo = new CreateResellerServiceComponentInfo();
			scinfo.Quotas = quotas;
			scinfo.ServiceComponent = new ServiceComponentKey(scName, scVersion, svcName, svcVersion);
			return scinfo;
		}
	
		/// <summary>
		/// Turns existing reseller service descriptions back into creation requests. The Quotas
		/// arrays are assigned by reference, so each request shares them with its source, and Pool
		/// is not set here.
		/// </summary>
		public static CreateResellerServiceInfo[] ResellerServiceInfoToCreateResellerServiceInfo(ResellerServiceInfo[] resellerserviceinfo)
		{
			CreateResellerServiceInfo[] retinfo = new CreateResellerServiceInfo[resellerserviceinfo.Length];
			for(int i = 0; i < resellerserviceinfo.Length ; i++)
			{
				retinfo[i] = new CreateResellerServiceInfo();
				retinfo[i].Service = resellerserviceinfo[i].Service.ServiceID;
				retinfo[i].Quotas = resellerserviceinfo[i].Quotas;
				retinfo[i].ServiceComponents = new CreateResellerServiceComponentInfo[resellerserviceinfo[i].ServiceComponents.Length];
				for( int j=0 ; j < resellerserviceinfo[i].ServiceComponents.Length ; j++ )
				{
					retinfo[i].ServiceComponents[j] = new CreateResellerServiceComponentInfo();
					// Each component key combines the owning service's name and version with the
					// component's own name and version.
					retinfo[i].ServiceComponents[j] = Util.CreateResellerServiceComponentInfo(resellerserviceinfo[i].Service.ServiceName, resellerserviceinfo[i].Service.ServiceVersion
						, resellerserviceinfo[i].ServiceComponents[j].ComponentName, resellerserviceinfo[i].ServiceComponents[j].ComponentVersion
						, resellerserviceinfo[i].ServiceComponents[j].Quotas );
				}
			}
			return retinfo;
		}

		/// <summary>
		/// Parses keys of the form "group;type": the part before the first ';' becomes the quota
		/// group id, the next part becomes the quota type id, and any further parts are ignored.
		/// For example, "G1;T7" → 250.0 gives group "G1", type "T7", limit 250 and isFinite true. A
		/// key without ';' throws IndexOutOfRangeException at keyParts[1], and a non-string key
		/// leaves Key null, which throws NullReferenceException.
		/// </summary>
		public static ResourceManager.QuotaData[] QuotaHashAsQuotaData(Hashtable quotaHash)
		{
			if(quotaHash==null)
				return new ResourceManager.QuotaData[0];

			ResourceManager.QuotaData[] data = new ResourceManager.QuotaData[quotaHash.Count];

			IDictionaryEnumerator e = quotaHash.GetEnumerator();

			int count = 0;
			while(e.MoveNext())
			{
				string Key = e.Key as string;
				string[] keyParts = Key.Split(new char[] {';'});
				ResourceManager.QuotaData quotaData = new ResourceManager.QuotaData();

				quotaData.quotaGroupId = keyParts[0];
				quotaData.quotaTypeId= keyParts[1];
				quotaData.usage = 0.0;
				double ed = (double)e.Value;

				if(ed == -1.0)
				{
					quotaData.isFinite = false;
				}
				else
				{
					quotaData.isFinite = true;
					quotaData.limit = (double)e.Value;
				}
		
				data[count++] = quotaData;
			}

			return data;
		}
		/// <summary>
		/// Builds a reseller creation request from a service description. Service quotas are
		/// resolved against all of the service's quota groups through MapQuotaForService, and
		/// component quotas against each component's own types through MapQuota. SerCompConfig maps
		/// component names to per-component quota tables and must not be null, since Contains is
		/// called on it.
		/// </summary>
		public static CreateResellerServiceInfo ServiceInfoToCreateResellerServiceInfo(ServiceInfo serviceinfo, int poolId, Hashtable SerConfig, Hashtable SerCompConfig)
		{
			//Create resellerserviceinfo from serviceinfo 
			CreateResellerServiceInfo CrResellerServiceInfo = new CreateResellerServiceInfo();
			CrResellerServiceInfo.Service = serviceinfo.Service.ServiceID;
			CrResellerServiceInfo.Pool = new ResourceManager.PoolData(poolId);
			CrResellerServiceInfo.Quotas = MapQuotaForService(serviceinfo,SerConfig);

			// service components

			ArrayList SerCompList = new ArrayList();
			foreach(ServiceComponentData scData in serviceinfo.ServiceComponents)
			{
				string serviceCompName = scData.Name;

				// Only components named in SerCompConfig are included, in the order of
				// serviceinfo.ServiceComponents; any other component is left out of the request.
				if(SerCompConfig.Contains(serviceCompName))
				{
					// Create resellerservicecomponentinfo from servicecomponentdata
					CreateResellerServiceComponentInfo resellerServiceCompInfo = new CreateResellerServiceComponentInfo();
					resellerServiceCompInfo.ServiceComponent = scData.ServiceComponentID;
					// as yields null for a value that is not a Hashtable, and MapQuota turns that
					// into an empty quota array.
					Hashtable srvComp = SerCompConfig[serviceCompName] as Hashtable;
					resellerServiceCompInfo.Quotas = MapQuota(scData, srvComp);
					SerCompList.Add(resellerServiceCompInfo);
				}
			}

			CrResellerServiceInfo.ServiceComponents = (CreateResellerServiceComponentInfo[])SerCompList.ToArray(typeof(CreateResellerServiceComponentInfo));
			return CrResellerServiceInfo;
		}

		/// <summary>
		/// Matches each plan service to a site service by ServiceID.ID and builds user data from
		/// the site's virtual service ids plus the plan's config. A plan service with no match
		/// leaves its result slot null, and if several site services match, the last one wins.
		/// ServicePlanConfigs is read at the plan service's index, as a parallel array.
		/// </summary>
		public static VirtualServiceUserInfo[] PlanToVirtualServiceUserInfo(UserPlanInfo userplaninfo, SiteInfo si)
		{
			VirtualServiceUserInfo[] retvalue = new VirtualServiceUserInfo[userplaninfo.ServiceList.Length];

			//create virtual service user data

			VirtualServiceUserData vsud = null;
			VirtualServiceComponentUserData scud = null;

			for(int i=0; i < userplaninfo.ServiceList.Length; i++)
			{
				for(int j=0; j < si.Services.Length ; j++)
				{
					if(userplaninfo.ServiceList[i].ServiceID.ID == si.Services[j].ServiceID.ID)
					{
						vsud = new VirtualServiceUserData();
						vsud.VirtualServiceID = si.Services[j].VirtualService.VirtualServiceID;
						vsud.config = userplaninfo.ServicePlanConfigs[i].ServicePlanConfig.config;
						vsud.ServiceName = si.Services[j].VirtualService.ServiceName;
						vsud.ServiceVersion = si.Services[j].VirtualService.ServiceVersion;

						VirtualServiceComponentUserData[] vscud = new VirtualServiceComponentUserData[userplaninfo.ServiceList[i].ComponentList.Length];

						for(int k=0; k < userplaninfo.ServiceList[i].ComponentList.Length; k++)
						{
							for(int l=0;l < si.Services[j].ComponentList.Length ; l++)
							{
								// ComponentList and VirtualServiceComponents are read with the
								// same index l, so the site's two arrays are treated as parallel.
								// A plan component with no match leaves its vscud slot null.
								if (si.Services[j].ComponentList[l].ComponentID.ID == userplaninfo.ServiceList[i].ComponentList[k].ComponentID.ID)
								{
									scud = new VirtualServiceComponentUserData();
									scud.config = userplaninfo.ServiceList[i].ComponentList[k].config;
									scud.VirtualServiceID = si.Services[j].VirtualServiceComponents[l].VirtualServiceID;
									scud.ServiceID = si.Services[j].VirtualServiceComponents[l].ServiceID;
									scud.DisplayName = si.Services[j].VirtualServiceComponents[l].DisplayName;
									scud.ServiceComponentID = si.Services[j].VirtualServiceComponents[l].ServiceComponentID;
									scud.VirtualServiceComponentID = si.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;
									scud.Name = si.Services[j].VirtualServiceComponents[l].Name;
									scud.Version = si.Services[j].VirtualServiceComponents[l].Version;
									scud.VirtualServiceComponentID = si.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;

									vscud[k] = scud;
								}
							}
						}

						VirtualServiceUserInfo vsui = new VirtualServiceUserInfo(vsud, vscud);
						retvalue[i] = vsui;
					}
				}
			}
			return retvalue;
		}

		/// <summary>
		/// Works like CreateVirtualServiceInfo but builds user data, which carries no pool id.
		/// </summary>
		public static VirtualServiceUserInfo CreateVirtualServiceUserInfo(string name, string version, EDictionary config, params VirtualServiceComponentUserData[] components)
		{
			//create virtual service user data
			VirtualServiceUserData data = new VirtualServiceUserData();
			data.ServiceID = new ServiceKey(name, version);
			data.config = config;
			data.ServiceName = name;
			data.ServiceVersion = version;
			data.ServiceDisplayName = name;

			//create virtual service info
			VirtualServiceUserInfo info = new VirtualServiceUserInfo(data, components);
			return info;
		}

		/// <summary>
		/// Finds a virtual service by name and version, then its component by name and version. It
		/// copies the site's identifiers and placement fields into new user data, together with the
		/// caller's config and Enabled set to true. The first match wins at each step, and a
		/// missing service or component throws a plain Exception.
		/// </summary>
		public static VirtualServiceComponentUserData CreateVirtualServiceUserComponent(string svcname, string svcversion, string name, string version, EDictionary config, SiteInfo si)
		{
			int i = -1;
			// The loop bound comes from ServiceList while Services is indexed, so the two arrays
			// are read as having the same length. Names and versions are compared with ==, which
			// is ordinal and case-sensitive.
			for(int serviceIndex=0; serviceIndex < si.ServiceList.Length; serviceIndex++)
			{
				if(si.Services[serviceIndex].VirtualService.ServiceName == svcname && si.Services[serviceIndex].VirtualService.ServiceVersion == svcversion)
				{
					i = serviceIndex;
					break;
				}
			}
			if( i == -1 )
				throw new Exception("Service not found");
			int j = -1;
			// This loop is likewise bounded by ComponentList but indexes into
			// VirtualServiceComponents.
			for(int componentIndex=0; componentIndex < si.Services[i].ComponentList.Length ; componentIndex++)
			{
				if(si.Services[i].VirtualServiceComponents[componentIndex].ComponentName == name && 
					si.Services[i].VirtualServiceComponents[componentIndex].ComponentVersion == version)
				{
					j = componentIndex;
					break;
				}
			}
			if( j == -1 )
				throw new Exception("Service Component not found");
			//create virtual service component user data
			VirtualServiceComponentUserData data = new VirtualServiceComponentUserData();
			data.ADPath = si.Services[i].VirtualServiceComponents[j].ADPath;
			data.config = config;
			data.Enabled = true;
			data.OUID = si.Services[i].VirtualServiceComponents[j].OUID;
			data.ServerName = si.Services[i].VirtualServiceComponents[j].ServerName;
			data.ServiceComponentID = si.Services[i].VirtualServiceComponents[j].ServiceComponentID;
			data.ServiceID = si.Services[i].VirtualServiceComponents[j].ServiceID;
			data.ServiceName = si.Services[i].VirtualServiceComponents[j].ServiceName;
			data.ServiceVersion = si.Services[i].VirtualServiceComponents[j].ServiceVersion;
			data.SiteName = si.Services[i].VirtualServiceComponents[j].SiteName;
			data.VirtualServiceComponentID = si.Services[i].VirtualServiceComponents[j].VirtualServiceComponentID;
			data.VirtualServiceID = si.Services[i].VirtualServiceComponents[j].VirtualServiceID;
			data.DisplayName = si.Services[i].VirtualServiceComponents[j].DisplayName;
			data.Name = si.Services[i].VirtualServiceComponents[j].Name;
			data.Version = si.Services[i].VirtualServiceComponents[j].Version;
			return data;
		}
	}
}
