using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceBackendPlugin
{
	#region Contracts

	public interface IPlugin
	{
		string Name { get; }
		ConfigData Data { get; }
		void Refresh();
		void VerifyAccessible();
	}

	/// <summary>
	/// A plug-in inside a container. Update takes the new data's configuration (as far as mode may
	/// change it: PluginBase.TakeConfig); unless mode has
	/// OMIT_DELETE or WriteConfig it then applies the configuration items changed since the last
	/// application.
	/// </summary>
	public interface IComponent : IPlugin
	{
		void Update(ComponentData data, IDictionary topChanges, UpdateMode mode, OuterRollbackList rollback);
		void Provision();
		void Destroy();
		void Start();
		void Stop();
	}

	public interface IComponentContainer : IPlugin
	{
		ComponentBundle Info { get; }
		IComponent[] ComponentList(bool ascending);
		IComponent GetComponent(Key key);
		void Validate();
		void ProvisionService(OuterRollbackList rollback);
		void DestroyService();
		void Update(UpdateInfo info, UpdateMode mode, OuterRollbackList rollback);
		void Start();
		void Stop();
	}

	public interface IService : IComponentContainer
	{
		bool SelectResource { get; }
		ResourceQuotaData[] MapQuota(VirtualServiceInfo vs, bool validate);
		ResourceDetails[] PickResource(ResourceDetails[] resources);
		void RegisterListeners(ITriggerManager triggers);
	}

	public interface IServiceComponent : IComponent {}

	public interface IServiceComponentInstance : IComponent
	{
		void Restart();
		void Register();
		EDictionary Monitor(string[] monitorTypes);
		OrgStatisticMap GetOrgStatistics(string[] organizations, string[] statistics);
		ServerStatisticMap GetServerStatistics(string[] statistics);
	}

	public interface IVirtualService : IComponentContainer
	{
		new VirtualServiceInfo Info { get; }
		new VirtualServiceData Data { get; }
		Hashtable GetBandwidthUsage(DateTime from, DateTime to);
		void InvokeGetUsageAndAllocations(QuotaData[] quotas);
		void ChangeMainAdminPassword(string userName, string password);
		void PrepareMoveIn(IVirtualService from);
		void PrepareMoveOut(IVirtualService to);
		void MoveDataFrom(IVirtualService from);
		void FinishMoveOut();
	}

	public interface IVirtualServiceComponent : IComponent
	{
		new VirtualServiceComponentData Data { get; }
		Hashtable GetBandwidthUsage(DateTime from, DateTime to);
		void InvokeGetUsageAndAllocations(QuotaData[] quotas);
		void ChangeMainAdminPassword(string userName, string password);
		void Export(string path);
		void Import(string path);
	}

	public interface IVirtualServiceUser : IComponentContainer
	{
		new VirtualServiceUserData Data { get; }
		void ChangePassword(string password);
		void Export(string path);
		void Import(string path);
	}

	public interface IVirtualServiceComponentUser : IComponent
	{
		new VirtualServiceComponentUserData Data { get; }
		void ChangePassword(string password);
		void Export(string path);
		void Import(string path);
	}

	/// <summary>Creates the plug-ins of a service's components (052 SvcManager).</summary>
	public interface SCInstantiator
	{
		IServiceComponent GetComponent(ServiceComponentData data, IService service);
	}

	/// <summary>Creates a site's component plug-ins and finds its other services and their users (052 SiteManager).</summary>
	public interface VSCInstantiator
	{
		IVirtualServiceComponent GetComponent(VirtualServiceComponentData data, IVirtualService service);
		IVirtualService GetService(string name);
		IDictionary GetUsers(IVirtualService service);
	}

	/// <summary>Creates a user's component plug-ins and finds the user's other services (052 UserManager).</summary>
	public interface VSCUInstantiator
	{
		IVirtualServiceComponentUser GetComponent(VirtualServiceComponentUserData data, IVirtualServiceComponent component, IVirtualService service, IVirtualServiceUser user);
		IVirtualServiceUser GetService(string name);
	}

	public delegate UserData ConfigGetMainAdminData(OUKey site);
	/// <summary>The engine's database connection of the call (ConfigManager.GetDBConnection).</summary>
	public delegate Minonex.Lib.DataBase.DBManager ConfigGetDBConnection();

	/// <summary>The method may be called through InvokeSvcMethod* by callers holding at least requiredMode.</summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public class SvcMethodAttribute : Attribute
	{
		public readonly UpdateMode requiredMode;
		public SvcMethodAttribute(UpdateMode requiredMode) { this.requiredMode = requiredMode; }
	}

	public enum ExecutionTimeoutType { ServiceComponent, HighMedium, Large, XLarge }

	/// <summary>The time class a plug-in operation may take.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExecutionTimeoutAttribute : Attribute
	{
		public readonly ExecutionTimeoutType Type;
		public ExecutionTimeoutAttribute(ExecutionTimeoutType type) { Type = type; }
	}

	/// <summary>What a container's Update is asked to do (052 PluginBundleManager).</summary>
	public class UpdateInfo
	{
		/// <summary>The service's new data, or null.</summary>
		public GenericServiceData data;
		/// <summary>Changed fields of the owner (site or user).</summary>
		public IDictionary topChanges;
		/// <summary>PKID -> new data (null: unchanged) of the components kept.</summary>
		public Hashtable existing = new Hashtable();
		/// <summary>PKID -> data of the components to add.</summary>
		public Hashtable provisioning = new Hashtable();
		/// <summary>PKIDs of the components to destroy.</summary>
		public ArrayList destroying = new ArrayList();
	}

	/// <summary>The undo steps of one engine operation; Rollback runs them last first.</summary>
	public class OuterRollbackList
	{
		readonly string name;
		readonly ArrayList steps = new ArrayList();

		public OuterRollbackList(string name) { this.name = name; }

		public void Add(string description, Action undo) { steps.Add(new DictionaryEntry(description, undo)); }

		/// <summary>Undoes every step; a step that fails is logged and added to cause as a warning.</summary>
		public void Rollback(SDPException cause)
		{
			for (int i = steps.Count - 1; i >= 0; i--)
			{
				DictionaryEntry step = (DictionaryEntry)steps[i];
				try { ((Action)step.Value)(); }
				catch (Exception e)
				{
					ActionLog.Warn("Rollback of {0} ({1}) failed: {2}", step.Key, name, e.Message);
					if (cause != null) cause.AddWarning(e);
				}
			}
			steps.Clear();
		}
	}

	#endregion

	#region Base classes

	/// <summary>
	/// Base of every plug-in. On creation each field typed as a configuration interface gets a
	/// typed view of Data.config.
	/// </summary>
	public abstract class PluginBase : IPlugin
	{
		readonly ConfigData data;
		internal readonly ArrayList unresolved = new ArrayList();

		protected PluginBase(ConfigData data)
		{
			this.data = data;
			if (data.config == null) data.config = new EDictionary();
			foreach (FieldInfo f in Fields())
				if (f.FieldType.IsInterface && f.FieldType != typeof(IPluginConfig) && typeof(IPluginConfig).IsAssignableFrom(f.FieldType))
					f.SetValue(this, PluginConfig.Map(f.FieldType, data.config));
		}

		ConfigData IPlugin.Data { get { return data; } }

		public string Name
		{
			get { GenericComponentData c = data as GenericComponentData; return c != null ? c.Name : ((GenericServiceData)data).ServiceName; }
		}

		public virtual void Refresh() {}
		public virtual void VerifyAccessible() {}

		internal FieldInfo[] Fields()
		{
			ArrayList list = new ArrayList();
			for (Type t = GetType(); t != typeof(PluginBase); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return (FieldInfo[])list.ToArray(typeof(FieldInfo));
		}

		/// <summary>Unbound non-optional imports and configuration values below their [MinLimit].</summary>
		internal ArrayList Problems()
		{
			ArrayList problems = new ArrayList();
			foreach (string i in unresolved) problems.Add(Name + ": no source for import " + i);
			foreach (FieldInfo f in Fields())
				if (f.FieldType.IsInterface && typeof(IPluginConfig).IsAssignableFrom(f.FieldType))
					foreach (string p in PluginConfig.BelowMinLimit(f.FieldType, data.config))
						problems.Add(Name + ": " + p + " is below its minimum");
			return problems;
		}

		/// <summary>
		/// Takes the configuration given into Data.config as far as mode may change it, and returns
		/// the names changed. As its configuration interfaces mark a value: [SystemGenerated], no
		/// update sets it; [ParentModifiable], only the OU's parent; [OUModifiable], the OU itself
		/// and its parent; unmarked (or named by no interface), every update. A change that is not
		/// taken leaves the value as it was, as the engine leaves what Data.UpdateFrom does not take.
		/// </summary>
		internal ArrayList TakeConfig(EDictionary given, UpdateMode mode)
		{
			EDictionary own = data.config;
			ArrayList changed = new ArrayList();
			Hashtable keys = new Hashtable();
			foreach (object k in own.Keys) keys[k] = k;
			foreach (object k in given.Keys) keys[k] = k;
			foreach (object k in keys.Keys)
			{
				if (SameValue(own[k], given[k]) || !MayChange(Convert.ToString(k), mode)) continue;
				if (given.ContainsKey(k)) own[k] = given[k]; else own.Remove(k);
				changed.Add(k);
			}
			return changed;
		}

		internal static bool SameValue(object a, object b)
		{
			return Equals(a, b) || a != null && b != null && a.ToString() == b.ToString();
		}

		// The levels (UpdateMode's low byte) of an update by the OU's parent: a reseller or the
		// provider on a site (SiteManager: Create, Edit; CHILD when it adds one), on a reseller
		// (CHILD, SELFOWNED), a site's administrator on its user (admin); and by the OU itself: a
		// site's own administrator on its site (Modify), a reseller on itself (SELF), a user (write).
		static readonly UpdateMode[] ParentLevels = { UpdateMode.admin, UpdateMode.CHILD, UpdateMode.SELFOWNED, UpdateMode.Create, UpdateMode.Edit };
		static readonly UpdateMode[] OULevels = { UpdateMode.write, UpdateMode.SELF, UpdateMode.Modify };

		bool MayChange(string name, UpdateMode mode)
		{
			UpdateMode level = mode & (UpdateMode)0xFF;
			foreach (FieldInfo f in Fields())
			{
				PropertyInfo p = f.FieldType.IsInterface && typeof(IPluginConfig).IsAssignableFrom(f.FieldType) ? f.FieldType.GetProperty(name) : null;
				if (p == null) continue;
				if (Attribute.IsDefined(p, typeof(SystemGeneratedAttribute))) return false;
				if (Attribute.IsDefined(p, typeof(ParentModifiableAttribute))) return Array.IndexOf(ParentLevels, level) >= 0;
				if (Attribute.IsDefined(p, typeof(OUModifiableAttribute))) return Array.IndexOf(ParentLevels, level) >= 0 || Array.IndexOf(OULevels, level) >= 0;
			}
			return true;
		}

		/// <summary>
		/// Binds the [Import] delegate fields: to the method of that name of the source, else (for
		/// a delegate without parameters) to the source's configuration value of that name.
		/// </summary>
		internal void BindImports(ContainerBase container)
		{
			foreach (FieldInfo f in Fields())
			{
				ImportAttribute a = (ImportAttribute)Attribute.GetCustomAttribute(f, typeof(ImportAttribute));
				if (a == null || !typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				Delegate d = Bind(f.FieldType, Source(a, container), a.Name);
				if (d != null) f.SetValue(this, d);
				else if (!a.optional) unresolved.Add(a.Name + " from " + (a.Source ?? a.Type.ToString()));
			}
		}

		static object Source(ImportAttribute a, ContainerBase container)
		{
			if (a.Source != null && ThreadStorage.GetData(a.Source) != null) return ThreadStorage.GetData(a.Source);
			if (a.Type == PluginType.DefaultConfManager)
				return a.Source == null || string.Compare(a.Source, container.Name, true) == 0 ? container : null;
			foreach (IComponent c in container.components)
				if (string.Compare(c.Name, a.Source, true) == 0) return c;
			return null;
		}

		static Delegate Bind(Type type, object source, string name)
		{
			if (source == null) return null;
			Delegate d = Delegate.CreateDelegate(type, source, name, false, false);
			MethodInfo invoke = type.GetMethod("Invoke");
			if (d != null || !(source is IPlugin) || invoke.GetParameters().Length != 0 || invoke.ReturnType == typeof(void)) return d;
			object value = Activator.CreateInstance(typeof(ConfigValue<>).MakeGenericType(invoke.ReturnType), ((IPlugin)source).Data, name);
			return Delegate.CreateDelegate(type, value, "Get");
		}

		class ConfigValue<T>
		{
			readonly ConfigData data;
			readonly string name;
			public ConfigValue(ConfigData data, string name) { this.data = data; this.name = name; }
			public T Get()
			{
				object v = data.config == null ? null : data.config[name];
				return v == null ? default(T) : v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
			}
		}
	}

	/// <summary>A leaf plug-in; Update keeps the configuration and calls UpdateItems with the changed names.</summary>
	public abstract class ComponentBase : PluginBase, IComponent
	{
		readonly ArrayList pending = new ArrayList();

		protected ComponentBase(ComponentData data) : base(data) {}

		public virtual void Update(ComponentData data, IDictionary topChanges, UpdateMode mode, OuterRollbackList rollback)
		{
			EDictionary own = ((IPlugin)this).Data.config;
			if (data != null && data.config != null && !ReferenceEquals(data.config, own))
				foreach (object k in TakeConfig(data.config, mode))
					if (!pending.Contains(k)) pending.Add(k);
			if ((mode & (UpdateMode.OMIT_DELETE | UpdateMode.WriteConfig)) != 0 || pending.Count == 0) return;
			string[] items = new string[pending.Count];
			for (int i = 0; i < items.Length; i++) items[i] = Convert.ToString(pending[i]);
			pending.Clear();
			UpdateItems(items);
		}

		/// <summary>Applies the configuration items named (their new values are in the configuration).</summary>
		protected virtual void UpdateItems(string[] items) {}

		public virtual void Provision() {}
		public virtual void Destroy() {}
		public virtual void Start() {}
		public virtual void Stop() {}
	}

	/// <summary>A plug-in holding components, created through its instantiator when it is created.</summary>
	public abstract class ContainerBase : PluginBase, IComponentContainer
	{
		readonly ComponentBundle info;
		internal readonly ArrayList components = new ArrayList();

		protected ContainerBase(ComponentBundle info) : base(info.Data) { this.info = info; }

		ComponentBundle IComponentContainer.Info { get { return info; } }

		protected abstract IComponent Create(ComponentData data);

		/// <summary>Creates the components of the bundle, then binds their imports.</summary>
		protected void LoadComponents()
		{
			if (info.ComponentList != null)
				foreach (ComponentData d in info.ComponentList) components.Add(Create(d));
			foreach (PluginBase c in components) c.BindImports(this);
		}

		/// <summary>The components, each after those it depends on (ascending) or the reverse.</summary>
		public IComponent[] ComponentList(bool ascending)
		{
			IDepComparable[] deps = new IDepComparable[components.Count];
			for (int i = 0; i < deps.Length; i++) deps[i] = ((IPlugin)components[i]).Data as GenericServiceData;
			IComponent[] list = (IComponent[])GenericServiceData.DependencySort(deps, components.ToArray(), typeof(IComponent));
			if (!ascending) Array.Reverse(list);
			return list;
		}

		public IComponent GetComponent(Key key)
		{
			foreach (IComponent c in components)
			{
				Key k = c.Data.PK;
				if (k != null && key != null && k.GetType() == key.GetType() && k.ID == key.ID) return c;
			}
			return null;
		}

		IComponent Find(int pkid)
		{
			foreach (IComponent c in components) if (c.Data.PKID == pkid) return c;
			return null;
		}

		/// <summary>Throws when an import has no source or a configuration value is below its minimum.</summary>
		public virtual void Validate()
		{
			ArrayList problems = Problems();
			foreach (PluginBase c in components) problems.AddRange(c.Problems());
			if (problems.Count > 0)
				throw new SDPException("Invalid configuration of " + Name, string.Join("; ", (string[])problems.ToArray(typeof(string))));
		}

		public virtual void ProvisionService(OuterRollbackList rollback)
		{
			foreach (IComponent c in ComponentList(true))
			{
				c.Provision();
				if (rollback != null) rollback.Add(c.Name, c.Destroy);
			}
		}

		public virtual void DestroyService()
		{
			foreach (IComponent c in ComponentList(false)) c.Destroy();
		}

		/// <summary>
		/// Passes the kept components their new data; unless mode has OMIT_DELETE or WriteConfig,
		/// then provisions the added components and destroys the dead ones (which Info keeps: the
		/// engine then releases their quotas, found there, and leaves them out when it saves).
		/// </summary>
		public virtual void Update(UpdateInfo update, UpdateMode mode, OuterRollbackList rollback)
		{
			ConfigData own = ((IPlugin)this).Data;
			if (update.data != null && update.data != own && update.data.config != null)
				TakeConfig(update.data.config, mode);
			foreach (DictionaryEntry e in update.existing)
			{
				IComponent c = Find((int)e.Key);
				if (c != null) c.Update((ComponentData)e.Value, update.topChanges, mode, rollback);
			}
			if ((mode & (UpdateMode.OMIT_DELETE | UpdateMode.WriteConfig)) != 0) return;

			ArrayList added = new ArrayList(update.provisioning.Values);
			IDepComparable[] deps = (IDepComparable[])added.ToArray(typeof(IDepComparable));
			foreach (ComponentData d in GenericServiceData.DependencySort(deps, added.ToArray(), typeof(ComponentData)))
			{
				if (Find(d.PKID) != null) continue;
				IComponent c = Create(d);
				components.Add(c);
				SetInfoList(d, true);
				((PluginBase)c).BindImports(this);
				try { c.Provision(); }
				catch { components.Remove(c); SetInfoList(d, false); throw; }
				if (rollback != null) rollback.Add(c.Name, c.Destroy);
			}
			foreach (int id in update.destroying)
			{
				IComponent c = Find(id);
				if (c == null) continue;
				c.Destroy();
				components.Remove(c);
			}
		}

		/// <summary>Adds the component's data to, or removes it from, the bundle (keeping the array's element type).</summary>
		void SetInfoList(ComponentData d, bool add)
		{
			ArrayList list = new ArrayList(info.ComponentList ?? new ComponentData[0]);
			if (add) list.Add(d); else list.Remove(d);
			Type element = info.ComponentList == null ? d.GetType() : info.ComponentList.GetType().GetElementType();
			info.ComponentList = (ComponentData[])list.ToArray(element);
		}

		public virtual void Start() { foreach (IComponent c in ComponentList(true)) c.Start(); }
		public virtual void Stop() { foreach (IComponent c in ComponentList(false)) c.Stop(); }
		public override void VerifyAccessible() { foreach (IComponent c in ComponentList(true)) c.VerifyAccessible(); }
		public override void Refresh() { foreach (IComponent c in ComponentList(true)) c.Refresh(); }
	}

	/// <summary>
	/// An installed service; it holds its service components. MapQuota turns a site's service into
	/// the quotas it needs from the components' configurations (see PluginConfig.ReadQuota): one
	/// instance of each component, and the limits its [Quota] properties hold.
	/// </summary>
	public class Service : ContainerBase, IService
	{
		protected readonly SCInstantiator instantiator;

		public Service(ServiceInfo info, SCInstantiator instantiator) : base(info)
		{
			Info = info;
			this.instantiator = instantiator;
			LoadComponents();
		}

		public ServiceInfo Info { get; }

		protected override IComponent Create(ComponentData data) { return instantiator.GetComponent((ServiceComponentData)data, this); }

		public virtual bool SelectResource { get { return false; } }

		public virtual ResourceQuotaData[] MapQuota(VirtualServiceInfo vs, bool validate)
		{
			ArrayList quotas = new ArrayList();
			Hashtable seen = new Hashtable();
			// A component's quota types are its own, counted when the site holds the component.
			foreach (ServiceComponentData s in Info.ServiceComponents ?? new ServiceComponentData[0])
				foreach (QuotaTypeData t in s.QuotaTypes ?? new QuotaTypeData[0]) seen[t.id.ToLower()] = null;
			foreach (VirtualServiceComponentData vsc in vs.VirtualServiceComponents ?? new VirtualServiceComponentData[0])
			{
				ServiceComponentData sc = null;
				foreach (ServiceComponentData s in Info.ServiceComponents ?? new ServiceComponentData[0])
					if (s.ServiceComponentID.ID == vsc.ServiceComponentID.ID) sc = s;
				if (sc == null || sc.QuotaTypes == null) continue;
				foreach (QuotaTypeData t in sc.QuotaTypes)
				{
					ResourceQuotaData q = new ResourceQuotaData();
					q.quotaGroupId = sc.QuotaGroupID;
					q.quotaTypeId = t.id;
					if (string.Compare(t.id, sc.InstanceQuotaTypeID, true) == 0) { q.limit = 1; q.isFinite = true; }
					else if (!PluginConfig.ReadQuota(t.id, vsc.config, q)) continue;
					seen[t.id.ToLower()] = q;
					quotas.Add(q);
				}
			}
			if (Info.QuotaGroups != null)
				foreach (QuotaGroupDetails g in Info.QuotaGroups)
					foreach (QuotaTypeData t in g.quotaTypes ?? new QuotaTypeData[0])
					{
						ResourceQuotaData q = new ResourceQuotaData();
						q.quotaGroupId = g.quotaGroup.id;
						q.quotaTypeId = t.id;
						if (seen.ContainsKey(t.id.ToLower()) || !PluginConfig.ReadQuota(t.id, vs.VirtualService.config, q)) continue;
						seen[t.id.ToLower()] = q;
						quotas.Add(q);
					}
			if (validate)
				foreach (ResourceQuotaData q in quotas)
					if (q.isFinite && q.usage > q.limit)
						throw new SDPException("Quota below usage", string.Format("{0}: quota {1} is {2}, {3} in use", Name, q.quotaTypeId, q.limit, q.usage));
			return (ResourceQuotaData[])quotas.ToArray(typeof(ResourceQuotaData));
		}

		/// <summary>Orders the resources the service may be placed on; by default as offered.</summary>
		public virtual ResourceDetails[] PickResource(ResourceDetails[] resources) { return resources; }

		public virtual void RegisterListeners(ITriggerManager triggers) {}
	}

	public class ServiceComponent : ComponentBase, IServiceComponent
	{
		protected readonly IService service;

		public ServiceComponent(ServiceComponentData data) : this(data, null) {}
		public ServiceComponent(ServiceComponentData data, IService service) : base(data) { Data = data; this.service = service; }

		public ServiceComponentData Data { get; }
	}

	/// <summary>A service component on one server. Monitor and the statistics return null: no figures.</summary>
	public class ServiceComponentInstance : ComponentBase, IServiceComponentInstance
	{
		public ServiceComponentInstance(ServiceComponentInstanceData data) : base(data) { Data = data; }

		public ServiceComponentInstanceData Data { get; }

		public virtual void Restart() { Stop(); Start(); }
		public virtual void Register() {}
		public virtual EDictionary Monitor(string[] monitorTypes) { return null; }
		public virtual OrgStatisticMap GetOrgStatistics(string[] organizations, string[] statistics) { return null; }
		public virtual ServerStatisticMap GetServerStatistics(string[] statistics) { return null; }
	}

	/// <summary>A site's service; it holds the site's components of the service.</summary>
	public class VirtualService : ContainerBase, IVirtualService
	{
		readonly VirtualServiceInfo info;
		protected readonly SiteData site;
		protected readonly VSCInstantiator instantiator;

		public VirtualService(VirtualServiceInfo info, SiteData site, VSCInstantiator instantiator) : base(info)
		{
			this.info = info;
			this.site = site;
			this.instantiator = instantiator;
			LoadComponents();
		}

		public VirtualServiceInfo Info { get { return info; } }
		public VirtualServiceData Data { get { return info.VirtualService; } }

		protected override IComponent Create(ComponentData data) { return instantiator.GetComponent((VirtualServiceComponentData)data, this); }

		/// <summary>Bandwidth per key the service measured in the period; by default none.</summary>
		public virtual Hashtable GetBandwidthUsage(DateTime from, DateTime to) { return new Hashtable(); }

		/// <summary>Fills each quota's limit and usage from the service's configuration.</summary>
		public virtual void InvokeGetUsageAndAllocations(QuotaData[] quotas)
		{
			foreach (QuotaData q in quotas) if (q.quotaTypeId != null) PluginConfig.ReadQuota(q.quotaTypeId, Data.config, q);
		}

		public virtual void ChangeMainAdminPassword(string userName, string password) {}
		public virtual void PrepareMoveIn(IVirtualService from) {}
		public virtual void PrepareMoveOut(IVirtualService to) {}
		public virtual void MoveDataFrom(IVirtualService from) {}
		public virtual void FinishMoveOut() {}
	}

	/// <summary>A site's component. Export and Import write and read its data under the path given.</summary>
	public class VirtualServiceComponent : ComponentBase, IVirtualServiceComponent
	{
		readonly VirtualServiceComponentData data;
		protected readonly IVirtualService virtualService;
		protected readonly SiteData siteData;

		public VirtualServiceComponent(VirtualServiceComponentData data, IVirtualService vs, SiteData site) : base(data)
		{
			this.data = data;
			virtualService = vs;
			siteData = site;
		}

		public VirtualServiceComponentData Data { get { return data; } }

		public virtual Hashtable GetBandwidthUsage(DateTime from, DateTime to) { return new Hashtable(); }

		public virtual void InvokeGetUsageAndAllocations(QuotaData[] quotas)
		{
			foreach (QuotaData q in quotas) if (q.quotaTypeId != null) PluginConfig.ReadQuota(q.quotaTypeId, data.config, q);
		}

		public virtual void ChangeMainAdminPassword(string userName, string password) {}
		public virtual void Export(string path) {}
		public virtual void Import(string path) {}
	}

	/// <summary>A user's service; it holds the user's components of the service.</summary>
	public class VirtualServiceUser : ContainerBase, IVirtualServiceUser
	{
		readonly VirtualServiceUserInfo info;
		protected readonly IVirtualService service;
		protected readonly UserData user;
		protected readonly VSCUInstantiator instantiator;

		public VirtualServiceUser(VirtualServiceUserInfo info, IVirtualService service, UserData user, VSCUInstantiator instantiator) : base(info)
		{
			this.info = info;
			this.service = service;
			this.user = user;
			this.instantiator = instantiator;
			LoadComponents();
		}

		public VirtualServiceUserData Data { get { return info.User; } }

		protected override IComponent Create(ComponentData data)
		{
			VirtualServiceComponentUserData d = (VirtualServiceComponentUserData)data;
			IVirtualServiceComponent vsc = (IVirtualServiceComponent)service.GetComponent(d.VirtualServiceComponentID);
			return instantiator.GetComponent(d, vsc, service, this);
		}

		public virtual void ChangePassword(string password) {}
		public virtual void Export(string path) {}
		public virtual void Import(string path) {}
	}

	public class VirtualServiceComponentUser : ComponentBase, IVirtualServiceComponentUser
	{
		readonly VirtualServiceComponentUserData data;
		protected readonly IVirtualServiceComponent component;
		protected readonly IVirtualService service;
		protected readonly IVirtualServiceUser serviceUser;
		protected readonly UserData user;

		public VirtualServiceComponentUser(VirtualServiceComponentUserData data, IVirtualServiceComponent component, IVirtualService service, IVirtualServiceUser serviceUser, UserData user) : base(data)
		{
			this.data = data;
			this.component = component;
			this.service = service;
			this.serviceUser = serviceUser;
			this.user = user;
		}

		public VirtualServiceComponentUserData Data { get { return data; } }

		public virtual void ChangePassword(string password) {}
		public virtual void Export(string path) {}
		public virtual void Import(string path) {}
	}

	#endregion
}

namespace Minonex.WVH
{
	/// <summary>Statistic name -> value, as a plug-in reports them.</summary>
	[Serializable]
	public class StatisticMap : NamedList
	{
		public void Add(string name, long value) { Put(name, value); }
		public long[] ValueArray() { return (long[])values.ToArray(typeof(long)); }
	}

	/// <summary>Organization name -> its statistics.</summary>
	[Serializable]
	public class OrgStatisticMap : NamedList
	{
		public void Add(string organization, StatisticMap statistics) { Put(organization, statistics); }
		public StatisticMap[] ValueArray() { return (StatisticMap[])values.ToArray(typeof(StatisticMap)); }
	}

	/// <summary>Server name -> its statistics.</summary>
	[Serializable]
	public class ServerStatisticMap : NamedList
	{
		public void Add(string server, StatisticMap statistics) { Put(server, statistics); }
		public StatisticMap[] ValueArray() { return (StatisticMap[])values.ToArray(typeof(StatisticMap)); }
	}

	/// <summary>Names with values, in the order added; adding a name again replaces its value.</summary>
	[Serializable]
	public abstract class NamedList
	{
		readonly ArrayList names = new ArrayList();
		protected readonly ArrayList values = new ArrayList();

		protected void Put(string name, object value)
		{
			int i = names.IndexOf(name);
			if (i < 0) { names.Add(name); values.Add(value); } else values[i] = value;
		}

		public int Length { get { return names.Count; } }
		public string[] KeysArray() { return (string[])names.ToArray(typeof(string)); }
	}
}
