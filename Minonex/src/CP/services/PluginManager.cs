/*
 * Finds front-end plugin classes in assemblies listed under two local-machine registry keys and
 * hands out new instances of them by ServiceComponentID. The first access to Instance runs
 * LoadRegistry, which walks each key's subkeys and loads the assembly named in each subkey's
 * "frontend" values. RegisterType files each IPlugin class it finds in one of seven hashtables,
 * chosen by its PluginType, wrapped in a PluginAssemblyHandler that carries the "path" from those
 * same values. Virtual services also record their user-level and site-level provisioning ids, and
 * virtual services and their components get VersionInfo entries. The Get* methods look up a
 * handler and instantiate a fresh object, and each handler subclass picks the admin base directory
 * that prefixes the plugin's page path.
 */
using System;
using Minonex.WVH;
using ServicePlugin = Minonex.WVH.ServicePlugin;
using System.Diagnostics;
using System.Collections;
using System.Reflection;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.Backend;

namespace Minonex.CP.services
{
	public class PluginManager
	{
		/// <summary>
		/// Maps the assembly name from the registry to the loaded Assembly; the entry is stored
		/// before the types are scanned.
		/// </summary>
		private Hashtable    _Assemblies;
		/// <summary>
		/// VersionInfo keyed by the plugin id's string form followed by its PluginType name; only
		/// virtual service and virtual service component plugins get entries.
		/// </summary>
		private Hashtable	 _Versions;
		/// <summary>
		/// Provisioning-engine ServiceInfo entries that have a matching virtual service
		/// VersionInfo; LoadInstalledPluginsInformation fills it once.
		/// </summary>
		private ArrayList	 _InstalledPlugins;
		/// <summary>
		/// The seven type tables map ServiceComponentID to PluginAssemblyHandler, so lookups depend
		/// on ServiceComponentID's Equals and GetHashCode.
		/// </summary>
		private Hashtable    _ServiceTypes;
		private Hashtable    _ServiceComponentTypes;
		private Hashtable    _ServiceComponentInstanceTypes;
		private Hashtable    _VirtualServiceTypes;
		private Hashtable    _VirtualServiceComponentTypes;
		private Hashtable    _VirtualServiceUserTypes;
		private Hashtable    _VirtualServiceComponentUserTypes;
		/// <summary>
		/// Ids of virtual services whose ProvisioningLevelAttribute includes SITELEVEL; the same id
		/// can appear more than once.
		/// </summary>
		private ArrayList    _SiteLevelVirtualServiceIds;
		/// <summary>
		/// Ids of virtual services marked USERLEVEL, checked by GetUserProvisionableServices.
		/// </summary>
		private ArrayList    _UserLevelVirtualServiceIds;

		// thread safe singleton
		public static PluginManager Instance
		{
			get
			{
				if (_instance == null) 
				{
					lock (typeof(PluginManager)) 
					{
						if (_instance == null) 
						{
							// LoadRegistry runs before _instance is published to the outer check,
							// so no thread ever sees a partly loaded manager.
							PluginManager manager = new PluginManager();

							//initalize registry only once
							manager.LoadRegistry();
							// If LoadRegistry throws, _instance stays null and the next access
							// tries again.
							_instance = manager;
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Guards the one-time fill of _InstalledPlugins; volatile so the unlocked first check sees
		/// the write made under the lock.
		/// </summary>
		volatile bool _PluginsLoaded = false;
		//construtor that initializes private variables
		protected PluginManager()
		{
			_ServiceTypes = new Hashtable();
			_ServiceComponentTypes = new Hashtable();
			_ServiceComponentInstanceTypes = new Hashtable();
			_VirtualServiceTypes = new Hashtable();
			_VirtualServiceComponentTypes = new Hashtable();
			_VirtualServiceUserTypes = new Hashtable();
			_VirtualServiceComponentUserTypes = new Hashtable();
			
			_Assemblies = new Hashtable();
			_Versions = new Hashtable();
			_InstalledPlugins = new ArrayList();

			_SiteLevelVirtualServiceIds = new ArrayList();
			_UserLevelVirtualServiceIds = new ArrayList();
		} 

		//function that gets an assembly for a given name
		public Assembly GetAssembly(string assemblyName)
		{
			if (_Assemblies.ContainsKey(assemblyName))
				return (Assembly) _Assemblies[assemblyName];
			else
				return null;
		}

		//function that gests the version info for a given id
		public VersionInfo GetVersionInfo(string id)
		{
			// The id must be the concatenated key that AddVersionInfo builds: the plugin id's
			// string followed by a type name such as "VIRTUALSERVICE".
			if(_Versions.ContainsKey(id))
				return (VersionInfo)_Versions[id];
			else
				return null;
		}
		
		//function that gets a collection of installed services
		public ICollection GetInstalledServices()
		{
			// The list is built on the first call and reused, so services installed in the engine
			// afterwards are not picked up by this instance.
			LoadInstalledPluginsInformation();
			
			if (_InstalledPlugins.Count == 0)
			{
				// Returns null rather than an empty collection; the non-empty case hands back the
				// internal list itself, so a caller that changes it changes the cached state.
				return null;
			}

			return _InstalledPlugins;
		}

		// returns a list of user_level provisionable serives
		public VirtualServiceInfo[] GetUserProvisionableServices(
			VirtualServiceInfo[] input_vsinfos)
		{
			ArrayList vslist = new ArrayList();

			// Keeps, in input order, only the entries whose name and version are registered as
			// user-level; e.g. inputs A 1.0 and B 2.0 with only A 1.0 marked USERLEVEL give a
			// one-element array. It never returns null.
			if (input_vsinfos == null || input_vsinfos.Length == 0)
			{
				return (new VirtualServiceInfo[0]);
			}

			if (_UserLevelVirtualServiceIds.Count == 0)
			{
				return (new VirtualServiceInfo[0]);
			}
				
			ServiceComponentID vsid;

			foreach (VirtualServiceInfo vsinfo in input_vsinfos)
			{
				vsid = new ServiceComponentID(
					vsinfo.VirtualService.ServiceName,
					vsinfo.VirtualService.ServiceVersion);

				if (_UserLevelVirtualServiceIds.Contains(vsid))
				{
					vslist.Add(vsinfo);
				}
			}

			if (vslist.Count > 0)
			{
				return ((VirtualServiceInfo[])vslist.ToArray(
					typeof(VirtualServiceInfo)));
			}

			return (new VirtualServiceInfo[0]);
		}
		
		//function that loads installed plugins information
		private void LoadInstalledPluginsInformation()
		{

			if (!_PluginsLoaded)
			{
				// Uses the same lock(this) as registration and the Get* methods.
				lock (this)
				{
					if (!_PluginsLoaded)
					{
						IProvEngine provEngine = (IProvEngine)ConnectionManager.CurrentProvEngine();
						ServiceInfo[] installed_plugins_infos = provEngine.GetServiceInfoList(); 

						ServiceComponentID id;
						foreach(ServiceInfo sinfo in installed_plugins_infos)
						{
							id = new ServiceComponentID(sinfo.Service.Name, sinfo.Service.Version);
							// An installed service counts only if a VIRTUALSERVICE plugin with the
							// same name and version recorded version info, so the key is built
							// exactly as in AddVersionInfo.
							if (_Versions.ContainsKey(id + ServicePlugin.PluginType.VIRTUALSERVICE.ToString()))
								_InstalledPlugins.Add(sinfo);
						}
					
						// Set only after the loop; if the engine call throws, the flag stays false
						// and the next call retries.
						_PluginsLoaded = true;
					}
				}
			}
		}

		/// <summary>
		/// Services are read before service components; both feed the same tables, so an id
		/// registered again with the same type keeps the later handler.
		/// </summary>
		public void LoadRegistry()
		{          
			//1)
			//for all services

			//Force to be local machine since registry does not work over the network
			_LoadRegistry(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Minonex.WVH.Constants.SVCKEY));

			//2) 
			//for all service components
			_LoadRegistry(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Minonex.WVH.Constants.SVCCOMPKEY));
		}

		private void _LoadRegistry(Microsoft.Win32.RegistryKey root)
		{
			// OpenSubKey returns null for a key that does not exist, so a missing key just
			// registers nothing.
			if(root == null)           
				return;

			foreach(string servicename in root.GetSubKeyNames())
			{
				Microsoft.Win32.RegistryKey key = root.OpenSubKey(servicename);
				// These "frontend" values become the config for every handler built from this
				// assembly, so their "path" entry becomes the plugin's page path.
				IDictionary frontend = RegistryManager.Registry2Hashtable(key, "frontend");
				if(frontend == null)
					continue;
				
				string frontEndAssemblyName = (string)frontend["assembly"];
				string frontEndAssemblyPath = (string)frontend["assemblyPath"];

				if(frontEndAssemblyName != null && frontEndAssemblyPath != null)
				{
					try 
					{
						LoadAssembly(frontEndAssemblyPath, frontEndAssemblyName, frontend);
					} 
					catch (Exception e) 
					{ 
						// Each assembly's failure is traced and dropped, so one broken plugin does
						// not stop the rest of the key from loading.
						Trace.WriteLine(e.ToString());
						//swallow it
					}       
				}                        
			}
		}	

		//function to load an assembly
		protected void LoadAssembly(string assemblyPath,
			string assemblyName, IDictionary config)
		{
			try
			{
				Trace.WriteLine(
					string.Format("Appending assembly path [{0}]", assemblyPath));
				// The directory joins the probing path before Load, so Load can resolve the
				// assembly by name from there.
				AppDomain.CurrentDomain.AppendPrivatePath(assemblyPath);					
				    
				Trace.WriteLine(string.Format("Loading assembly [{0}]",
					assemblyName));
				Assembly newAssembly = AppDomain.CurrentDomain.Load(assemblyName);
				if(newAssembly == null)
					return;
            
				// Stored before the type scan, so GetAssembly still returns an assembly even when
				// registering its types later fails.
				_Assemblies[assemblyName] = newAssembly;
			
				//for each type
				foreach(Type type in newAssembly.GetTypes())
				{	    
					//if it's a IPlugin, then we are interested
					if(type.IsClass && _isIPlugin(type))
					{
						// A throw from either call abandons the remaining types of this assembly,
						// but types already registered stay in the tables.
						RegisterType(type, config);
						AddVersionInfo(newAssembly, assemblyName, type);
					}
				}
				Trace.WriteLine(
					string.Format("Done Loading assembly [{0}]", assemblyName));
			}
			catch(Exception e)
			{
				// Wrapped with the assembly name; _LoadRegistry catches and traces it.
				throw new Exception(
					string.Format("Failed to load {0}: {1}", assemblyName, e.Message), e);
			}			
		}

		protected void RegisterType(Type t, IDictionary config)
		{
            // Each plugin class needs a public parameterless constructor; this instance is only
            // read for its id and type.
            IPlugin tempplugin = (IPlugin)Activator.CreateInstance(t);

            ServiceComponentID id = tempplugin.PluginID; 
            Hashtable handlerHashTable = null;
            PluginAssemblyHandler pHandler = null;           
			ServicePlugin.PluginType pluginType = tempplugin.PluginType;

		    switch (pluginType)
            {                
                case ServicePlugin.PluginType.SERVICE:
                    handlerHashTable = _ServiceTypes;
                    pHandler = new SPluginAssemblyHandler(t, config);
                    break;
                case ServicePlugin.PluginType.SERVICECOMPONENT:
                    handlerHashTable = _ServiceComponentTypes;
                    pHandler = new SCPluginAssemblyHandler(t, config);
                    break;
                case ServicePlugin.PluginType.SERVICECOMPONENTINSTANCE:
                    handlerHashTable = _ServiceComponentInstanceTypes;
                    pHandler = new SCPluginAssemblyHandler(t, config);
                    break;
                case ServicePlugin.PluginType.VIRTUALSERVICE:
                    handlerHashTable = _VirtualServiceTypes;
                    pHandler = new VSPluginAssemblyHandler(t, config);
                    // Reads the provisioning levels from the class's attributes before the handler
                    // is stored.
                    RegisterProvisioningTypes(t, id);
                    break;
                case ServicePlugin.PluginType.VIRTUALSERVICECOMPONENT:
                    handlerHashTable = _VirtualServiceComponentTypes;
                    pHandler = new VSCPluginAssemblyHandler(t, config);
                    break;
                case ServicePlugin.PluginType.VIRTUALSERVICEUSER:
                    handlerHashTable = _VirtualServiceUserTypes;
                    pHandler = new VSUPluginAssemblyHandler(t, config);
                    break;
                case ServicePlugin.PluginType.VIRTUALSERVICECOMPONENTUSER:
                    handlerHashTable = _VirtualServiceComponentUserTypes;
                    pHandler = new VSCUPluginAssemblyHandler(t, config);
                    break;
                default:
                    // This exception passes through LoadAssembly's wrapper and ends up traced in
                    // _LoadRegistry.
                    throw new Exception("Fatal error: Incorrect plugin type");
            }

            // A later plugin with the same id and type replaces the earlier handler.
            lock (this)
                handlerHashTable[id] = pHandler;
        }

		private void RegisterProvisioningTypes(Type t, ServiceComponentID id)
		{
			ServicePlugin.ProvisioningLevelAttribute[] plts;

			// Looks first at attributes declared on the class itself and falls back to inherited
			// ones only when there are none.
			plts = (ServicePlugin.ProvisioningLevelAttribute[])
				t.GetCustomAttributes
				(typeof (ServicePlugin.ProvisioningLevelAttribute), false);
			
			if (plts.Length == 0)
			{
				plts = (ServicePlugin.ProvisioningLevelAttribute[])
					t.GetCustomAttributes
				(typeof (ServicePlugin.ProvisioningLevelAttribute), true);	
			}

			if (plts.Length > 0)
			{
				foreach(ServicePlugin.ProvisioningLevelAttribute plt in plts)
				{
					// provType is a flag set: a value holding both USERLEVEL and SITELEVEL adds
					// the id to both lists, and several attributes can add it repeatedly.
					if ((plt.provType & ServicePlugin.PROVISIONINGTYPE.USERLEVEL)
						!= (ServicePlugin.PROVISIONINGTYPE)0)
					{
						_UserLevelVirtualServiceIds.Add(id);                        
					}

					if ((plt.provType & ServicePlugin.PROVISIONINGTYPE.SITELEVEL)
						!= (ServicePlugin.PROVISIONINGTYPE)0)
					{
						_SiteLevelVirtualServiceIds.Add(id);
					}
				}
			}
		}

		//function that adds the version information to the version hashtable
		private void AddVersionInfo(Assembly assembly, 
			string assemblyname, Type t)
		{
			IPlugin tempplugin = (IPlugin)Activator.CreateInstance(t);

			// Only virtual services and virtual service components get version info; every other
			// type returns here.
			switch (tempplugin.PluginType)
			{
				case ServicePlugin.PluginType.VIRTUALSERVICE:
					break;
				case ServicePlugin.PluginType.VIRTUALSERVICECOMPONENT:
					break;
				default:
					return;
			}

			object[] all_attribs = assembly.GetCustomAttributes(true);
			
			VersionInfo vInfo = new VersionInfo();
			vInfo.m_uid = tempplugin.PluginID;
			
			// The first assembly to register a given id and type keeps its entry, and later ones
			// are ignored.
			if (!_Versions.ContainsKey(
				tempplugin.PluginID + tempplugin.PluginType.ToString()))
			{
				vInfo.m_assemblyname = assemblyname;
				vInfo.m_componenttype = tempplugin.PluginType;

				foreach(Attribute a in all_attribs)
				{
					if(a is AssemblyProductAttribute)
						vInfo.m_assemblyproduct = ((AssemblyProductAttribute)a).Product;
					if (a is AssemblyCopyrightAttribute)
						vInfo.m_assemblycopyright = ((AssemblyCopyrightAttribute)a).Copyright;
					if (a is AssemblyDescriptionAttribute)
						vInfo.m_assemblydescription = ((AssemblyDescriptionAttribute)a).Description;
				}
				// Taken from the assembly name, so every plugin in one assembly reports the same
				// version.
				vInfo.m_assemblyversion = assembly.GetName().Version.ToString();
				lock (this)
					_Versions[tempplugin.PluginID + tempplugin.PluginType.ToString()] = vInfo;
			}
		}
		
		//service manager functions
		public IService GetService(ServiceComponentID id)
		{
			// Each Get* call takes the registration lock and builds a new plugin object; nothing
			// is cached between calls.
			lock (this)
			{
				object o = _getInstance(_ServiceTypes, id);
				return (IService)o;
			}
		}		
		
		public IServiceComponent GetServiceComponent(ServiceComponentID id)
		{
			lock (this)
			{
				object o = _getInstance(_ServiceComponentTypes, id);
				return (IServiceComponent)o;
			}
		}
		
		public IServiceComponentInstance 
			GetServiceComponentInstance(ServiceComponentID id)
		{
			lock (this)
			{
				object o = 
					_getInstance(_ServiceComponentInstanceTypes, id);
				
				return (IServiceComponentInstance)o;
			}
		}

		public IVirtualService GetVirtualService(ServiceComponentID id)
		{
			lock (this)
			{
				object o = _getInstance(_VirtualServiceTypes, id);
				return (IVirtualService)o;
			}
		}

		public IVirtualServiceComponent GetVirtualServiceComponent
			(ServiceComponentID id)
		{
			lock (this)
			{
				object o = _getInstance(_VirtualServiceComponentTypes, 
					id);
				return (IVirtualServiceComponent)o;
			}
		}

		public IVirtualServiceUser GetVirtualServiceUser
			(ServiceComponentID id)
		{
			lock (this)
			{
				object o = _getInstance(_VirtualServiceUserTypes, 
					id);
				return (IVirtualServiceUser)o;
			}
		}

		public IVirtualServiceComponentUser GetVirtualServiceComponentUser
			(ServiceComponentID id)
		{
			lock (this)
			{
				object o = _getInstance(_VirtualServiceComponentUserTypes, 
					id);
				return (IVirtualServiceComponentUser)o;
			}
		}

		private static object _getInstance(Hashtable ht, ServiceComponentID id)
		{
			PluginAssemblyHandler pHandler = 
				(PluginAssemblyHandler) ht[id];
			
			// ServiceManager catches this exception and turns it into a null result.
			if (pHandler == null)
			{
				throw new PluginAssemblyHandlerNotFoundException(id.ToString());
			}

			return pHandler.Instantiate();
		}

		//function that returns true if it is an IPlugin
		private static bool _isIPlugin(Type t)
		{
			// GetInterface matches by full name and includes interfaces inherited from base
			// classes.
			return (null != t.GetInterface(typeof(IPlugin).FullName));
		}		

		// singleton variables
		static volatile PluginManager _instance = null;
	}


	
	//mainly used to store a handle to a class object which implements IPlugin
	public class PluginAssemblyHandler
	{
		private Type _type;
		private string _rawpath;

		/// <summary>
		/// When config holds no "path" value, _rawpath is null and PreparePath later yields null.
		/// </summary>
		public PluginAssemblyHandler(Type type, IDictionary config)
		{
			_type = type;
			_rawpath = (string)config["path"];
		}

		/// <summary>
		/// Builds a new instance on every call and reads Path and ParentPath at that moment, so
		/// their base directories are read on each call.
		/// </summary>
		public virtual object Instantiate()
		{
			if (null == Type)
			{
				return null;
			}
			
			object inst = Activator.CreateInstance(Type);
			if(inst is IPageNavigation)
			{
				IPageNavigation pageNav = inst as IPageNavigation;
				pageNav.Path = Path;
			}

			if(inst is IParentActions)
			{
				IParentActions parentActions = inst as IParentActions;
				parentActions.ParentPath = ParentPath;
			}
			return inst;
		}

		protected string RawPath
		{
			get
			{
				return _rawpath;
			}
		}

		/// <summary>
		/// e.g. base "admin" and raw path "mail/edit.aspx" give "admin/mail/edit.aspx"; a null raw
		/// path gives null rather than the base plus a slash.
		/// </summary>
		protected string PreparePath(string baseDir)
		{
			if (RawPath == null)
			{
				return null;
			}
			
			return baseDir + "/" + RawPath;
		}

		/// <summary>
		/// The base handler has no path; subclasses choose which admin directory prefixes the raw
		/// path.
		/// </summary>
		public virtual string Path
		{
			get
			{
				return null;
			}
		}

		public virtual string ParentPath
		{
			get
			{
				return null;
			}
		}

		public Type Type
		{
			get
			{
				return _type;
			}
		}
	}

	// plugin handler for service
	public class SPluginAssemblyHandler : PluginAssemblyHandler
	{
		/// <summary>
		/// Service pages sit under ISPAdminPath.
		/// </summary>
		public SPluginAssemblyHandler(Type type, IDictionary config) :
			base(type, config)
		{
		}
		
		public override string Path
		{
			get
			{
				return PreparePath(Minonex.CP.Lib.Globals.ISPAdminPath);
			}
		}
	}
	
	// plugin handler for service component
	public class SCPluginAssemblyHandler : PluginAssemblyHandler
	{
		/// <summary>
		/// Service component and component instance pages both sit under ISPAdminPath.
		/// </summary>
		public SCPluginAssemblyHandler (Type type, IDictionary config) :
			base(type, config)
		{}

		public override string Path
		{
			get
			{
				return PreparePath(Minonex.CP.Lib.Globals.ISPAdminPath);
			}
		}
	}

	// plugin handler for virtual service
	public class VSPluginAssemblyHandler : PluginAssemblyHandler
	{
		/// <summary>
		/// Virtual service pages sit under OrgAdminPath.
		/// </summary>
		public VSPluginAssemblyHandler (Type type, IDictionary config) :
			base(type, config)
		{}

		public override string Path
		{
			get
			{
				return PreparePath(Minonex.CP.Lib.Globals.OrgAdminPath);
			}
		}
	}

	// plugin handler for virtual service component
	public class VSCPluginAssemblyHandler : PluginAssemblyHandler
	{
		public VSCPluginAssemblyHandler (Type type, IDictionary config) :
			base(type, config)
		{}

		public override string Path
		{
			get
			{
				return PreparePath(Minonex.CP.Lib.Globals.OrgAdminPath);
			}
		}

		/// <summary>
		/// The parent page for a virtual service component is under ISPAdminPath, while its own
		/// page is under OrgAdminPath.
		/// </summary>
		public override string ParentPath
		{
			get
			{
				return PreparePath(Minonex.CP.Lib.Globals.ISPAdminPath);
			}
		}
	}

	// plugin handler for virtual service user
	public class VSUPluginAssemblyHandler : PluginAssemblyHandler
	{
		/// <summary>
		/// Virtual service user pages sit under UserAdminPath.
		/// </summary>
		public VSUPluginAssemblyHandler (Type type, IDictionary config) :
			base(type, config)
		{}

		public override string Path
		{
			get
			{
				return PreparePath(Minonex.CP.Lib.Globals.UserAdminPath);
			}
		}
	}
}
