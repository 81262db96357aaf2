using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Minonex.WVH.ServicePlugin
{
	/// <summary>
	/// Kinds of plug-in, and of source an [Import] pulls from. The upper-case spellings (008
	/// PluginManager) and Component are other names of the same values.
	/// </summary>
	public enum PluginType
	{
		Service, SERVICE = Service,
		ServiceComponent, SERVICECOMPONENT = ServiceComponent,
		ServiceComponentInstance, SERVICECOMPONENTINSTANCE = ServiceComponentInstance,
		VirtualService, VIRTUALSERVICE = VirtualService,
		VirtualServiceComponent, VIRTUALSERVICECOMPONENT = VirtualServiceComponent, Component = VirtualServiceComponent,
		VirtualServiceUser, VIRTUALSERVICEUSER = VirtualServiceUser,
		VirtualServiceComponentUser, VIRTUALSERVICECOMPONENTUSER = VirtualServiceComponentUser,
		/// <summary>A command (method) another component exports.</summary>
		Cmd,
		/// <summary>The virtual service the importing component belongs to.</summary>
		DefaultConfManager,
		/// <summary>An object the engine exports by name for the call (e.g. "ConfigManager").</summary>
		ConfigManager
	}

	/// <summary>Marks an interface whose properties are a plug-in's configuration values.</summary>
	public interface IPluginConfig {}

	public delegate string StringProperty();
	public delegate int IntProperty();
	public delegate bool BoolProperty();

	[Flags]
	public enum PROVISIONINGTYPE { USERLEVEL = 1, SITELEVEL = 2 }

	/// <summary>The short spellings of PROVISIONINGTYPE.</summary>
	public static class ProvType
	{
		public const PROVISIONINGTYPE Site = PROVISIONINGTYPE.SITELEVEL;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class ProvisioningLevelAttribute : Attribute
	{
		public PROVISIONINGTYPE provType;
		public ProvisioningLevelAttribute(PROVISIONINGTYPE provType) { this.provType = provType; }
	}

	/// <summary>The plug-in type cannot be moved to another server.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class ImmovableAttribute : Attribute {}

	/// <summary>The value may be read by other plug-ins through [Import].</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public class ExportAttribute : Attribute {}

	/// <summary>
	/// On a delegate field: binds it to the member <c>Name</c> of the source, the engine object or
	/// sibling component named <c>Source</c>, or the enclosing virtual service
	/// (PluginType.DefaultConfManager); a field left unbound fails Validate unless optional. On a
	/// method: offers the method to the source as the callback <c>Name</c>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
	public class ImportAttribute : Attribute
	{
		public readonly string Name;
		public readonly PluginType Type;
		public readonly string Source;
		public bool optional;

		public ImportAttribute(string name, string source) : this(name, PluginType.VirtualServiceComponent, source) {}
		public ImportAttribute(string name, PluginType type) : this(name, type, null) {}
		public ImportAttribute(string name, PluginType type, string source) { Name = name; Type = type; Source = source; }
	}

	/// <summary>The value a configuration property has while the configuration holds none.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DefaultAttribute : Attribute
	{
		public readonly object Value;
		public DefaultAttribute(object value) { Value = value; }
	}

	[AttributeUsage(AttributeTargets.Property)] public class ParentModifiableAttribute : Attribute {}
	[AttributeUsage(AttributeTargets.Property)] public class OUModifiableAttribute : Attribute {}
	[AttributeUsage(AttributeTargets.Property)] public class SystemGeneratedAttribute : Attribute {}
	[AttributeUsage(AttributeTargets.Property)] public class OptionalAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Property)]
	public class DescriptionAttribute : Attribute
	{
		public readonly string Text;
		public DescriptionAttribute(string text) { Text = text; }
	}

	/// <summary>The property is the limit of quota type TypeID, in quota group Group (else the interface's QuotaGroup).</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class QuotaAttribute : Attribute
	{
		public readonly string TypeID;
		public readonly string Group;
		public QuotaAttribute(string typeID) : this(typeID, null) {}
		public QuotaAttribute(string typeID, string group) { TypeID = typeID; Group = group; }
	}

	[AttributeUsage(AttributeTargets.Interface)]
	public class QuotaGroupAttribute : Attribute
	{
		public readonly string ID;
		public QuotaGroupAttribute(string id) { ID = id; }
	}

	/// <summary>The quota type counting instances of the component.</summary>
	[AttributeUsage(AttributeTargets.Interface)]
	public class InstanceQuotaAttribute : Attribute
	{
		public readonly string TypeID;
		public InstanceQuotaAttribute(string typeID) { TypeID = typeID; }
	}

	/// <summary>The value may not be set below Value, or below the current value of property Property (the usage it limits).</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class MinLimitAttribute : Attribute
	{
		public readonly string Property;
		public readonly long Value;
		public MinLimitAttribute(string property) { Property = property; }
		public MinLimitAttribute(int value) { Value = value; }
	}

	/// <summary>
	/// Reads configuration interfaces: the typed view of a configuration dictionary
	/// (a property reads the entry of its name, else its [Default], else the type's default),
	/// the [MinLimit] check, and the quota values the [Quota] properties hold.
	/// </summary>
	public static class PluginConfig
	{
		public static IPluginConfig Map(Type iface, IDictionary values)
		{
			return (IPluginConfig)new Mapper(iface, values).GetTransparentProxy();
		}

		/// <summary>The property's value in values, converted to its type.</summary>
		public static object Get(PropertyInfo p, IDictionary values)
		{
			object v = values == null ? null : values[p.Name];
			if (v == null)
			{
				DefaultAttribute d = (DefaultAttribute)Attribute.GetCustomAttribute(p, typeof(DefaultAttribute));
				v = d == null ? null : d.Value;
			}
			Type t = p.PropertyType;
			if (v == null || t.IsInstanceOfType(v)) return v ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
			return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}

		/// <summary>Properties of iface and of the interfaces it extends (a redeclared name counts once).</summary>
		public static PropertyInfo[] Properties(Type iface)
		{
			Hashtable seen = new Hashtable();
			ArrayList list = new ArrayList();
			ArrayList types = new ArrayList(iface.GetInterfaces());
			types.Insert(0, iface);
			foreach (Type t in types)
				foreach (PropertyInfo p in t.GetProperties())
					if (!seen.ContainsKey(p.Name)) { seen[p.Name] = p; list.Add(p); }
			return (PropertyInfo[])list.ToArray(typeof(PropertyInfo));
		}

		/// <summary>Names of the properties of iface whose value in values is below its [MinLimit].</summary>
		public static string[] BelowMinLimit(Type iface, IDictionary values)
		{
			ArrayList bad = new ArrayList();
			foreach (PropertyInfo p in Properties(iface))
			{
				MinLimitAttribute m = (MinLimitAttribute)Attribute.GetCustomAttribute(p, typeof(MinLimitAttribute));
				if (m == null) continue;
				PropertyInfo count = m.Property == null ? null : Find(iface, m.Property);
				long min = count == null ? m.Value : ToLong(Get(count, values));
				if (ToLong(Get(p, values)) < min) bad.Add(p.Name);
			}
			return (string[])bad.ToArray(typeof(string));
		}

		/// <summary>
		/// Sets the limit (and, where [MinLimit] names the count it limits, the usage) of quota
		/// type typeID from the configuration holding it. A negative limit is unlimited. Returns
		/// false when no loaded configuration interface declares the quota type.
		/// </summary>
		public static bool ReadQuota(string typeID, IDictionary values, Minonex.ResourceManager.QuotaData q)
		{
			PropertyInfo p = (PropertyInfo)QuotaIndex()[typeID.ToLower()];
			if (p == null) return false;
			q.limit = ToLong(Get(p, values));
			q.isFinite = q.limit >= 0;
			MinLimitAttribute m = (MinLimitAttribute)Attribute.GetCustomAttribute(p, typeof(MinLimitAttribute));
			if (m != null && m.Property != null)
			{
				PropertyInfo count = Find(p.DeclaringType, m.Property);
				if (count != null) q.usage = ToLong(Get(count, values));
			}
			return true;
		}

		static PropertyInfo Find(Type iface, string name)
		{
			foreach (PropertyInfo p in Properties(iface)) if (p.Name == name) return p;
			return null;
		}

		static long ToLong(object v) { return v == null ? 0 : Convert.ToInt64(v, CultureInfo.InvariantCulture); }

		static Hashtable quotaIndex;
		static int indexedAssemblies;

		/// <summary>Quota type id (lower case) -> [Quota] property, over every loaded configuration interface.</summary>
		static Hashtable QuotaIndex()
		{
			lock (typeof(PluginConfig))
			{
				Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
				if (quotaIndex != null && indexedAssemblies == all.Length) return quotaIndex;
				Hashtable index = new Hashtable();
				foreach (Assembly a in all)
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t == null || !t.IsInterface || !typeof(IPluginConfig).IsAssignableFrom(t)) continue;
						foreach (PropertyInfo p in t.GetProperties())
						{
							QuotaAttribute q = (QuotaAttribute)Attribute.GetCustomAttribute(p, typeof(QuotaAttribute));
							if (q != null) index[q.TypeID.ToLower()] = p;
						}
					}
				}
				quotaIndex = index;
				indexedAssemblies = all.Length;
				return index;
			}
		}

		class Mapper : RealProxy
		{
			readonly IDictionary values;

			public Mapper(Type iface, IDictionary values) : base(iface) { this.values = values; }

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				string name = call.MethodName;
				object result = null;
				if (name.StartsWith("set_"))
					values[name.Substring(4)] = call.InArgs[0];
				else if (name.StartsWith("get_"))
					result = Get(Find(call.MethodBase.DeclaringType, name.Substring(4)), values);
				else
					result = call.MethodBase.Invoke(this, call.InArgs);
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
