using System;
using System.Reflection;
using Minonex.CP;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This class wraps the backend of a CP plugin and provides some commonly
	/// needed methods to it.
	/// <para>
	/// <b>
	/// This class is meant to be inherited by other classes that roughly refer
	/// to a particular type of backend.  Please refer to the class below that
	/// extends this class to do what you need.
	/// </b>
	/// </para>
	/// </summary>
	public abstract class GenericBackendWrapper
	{
		private ConfigData _cdata;

		/// <summary>
		/// Saves the config changes you've made to the backend
		/// </summary>
		public abstract void SaveConfigChanges();
		
		/// <summary>
		/// Invokes a WS/DiffUpdate method of the plugin
		/// </summary>
		/// <param name="method">method to be invoked</param>
		/// <param name="args">method arguments</param>
		/// <returns>return value of the method being invoked</returns>
		public abstract object Invoke(string method, params object[] args);

		/// <summary>
		/// Looks up an instance field by name, whether public or not. It is returned only when its
		/// declared type is an interface that extends IPluginConfig, so a field typed as a class is
		/// ignored, and so is IPluginConfig itself, whose GetInterfaces does not list itself.
		/// </summary>
		internal static FieldInfo GetConfigField(Type t, string name)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance |
				BindingFlags.Public |
				BindingFlags.NonPublic);
			if (f != null)
			{
				Type ft = f.FieldType;

				// Only update IPluginConfig-type fields
				if (ft.IsInterface && Array.IndexOf(ft.GetInterfaces(),
					typeof(IPluginConfig)) != -1)
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// This method prepares a configuration blob
		/// <para>
		/// You can pass the first field of the class here if its not using the
		/// internal "Config" field.
		/// </para>
		/// </summary>
		/// <param name="config">configuration blob</param>
		/// <param name="name">variable name that this will map to in the leaf
		/// class</param>
		protected void _prepareConfig(EDictionary config, string name)
		{
			// When no suitable field named "name" exists, nothing is set and the leaf class's
			// field stays as it was.
			FieldInfo f = GetConfigField(this.GetType(), name);
			if (f != null)
			{
				// The mapper is created for the field's declared interface type, so the leaf class
				// sees the blob through its own typed view.
				IPluginConfig ic = (IPluginConfig)config.GetMapper(f.FieldType);
				f.SetValue(this, ic);
			}
		}

		/// <summary>
		/// Prepare the Configuration data all of the classes that inherit from
		/// this one
		/// </summary>
		/// <param name="data">the data with the user's configuration</param>
		protected void prepareConfig(ConfigData data)
		{
			// The data is kept before the field is mapped, so it is stored even when the leaf
			// class has no matching field.
			_cdata = data;
			_prepareConfig(data.config, "Config");
		}

		private IProvEngine _ProvEngine;

		/// <summary>
		/// The property to access the Provisioning Engine with. This simply
		/// calls into <see cref="Minonex.CP.ConnectionManager">
		/// Minonex.CP.ConnectionManager</see>'s
		/// <a href="ECL 2_CP_ConnectionManager_CurrentProvEngine_M.htm">
		/// CurrentProvEngine()</a> method. This allows us to use the same
		/// login information from all of the wrapper classes. Also this
		/// property keeps the reference to the Engine, so that its
		/// only fetched once per instance, when the first invocation occurs
		/// </summary>
		protected IProvEngine ProvEngine
		{
			get
			{
				// This is double-checked locking on the instance. The engine is fetched at most
				// once per wrapper and then reused by every call on it.
				if (_ProvEngine == null)
				{
					lock (this)
					{
						if (_ProvEngine == null)
						{
							_ProvEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
						}
					}
				}
				return _ProvEngine;
			}
		}
	} // class GenericBackendWrapper
} // namespace Minonex.WVH.ServiceFrontendPlugin
