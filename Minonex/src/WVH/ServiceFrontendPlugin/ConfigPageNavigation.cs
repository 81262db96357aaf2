using System;
using System.Reflection;
using CP = Minonex.CP.Lib;
using Minonex.CP;
using Minonex.Lib.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This class provides the Config handling methods for the inheriting
	/// classes
	/// </summary>
	public abstract class ConfigPageNavigation : PageNavigation
	{
		/// <summary>
		/// Unlike the wrapper's copy, this takes the field name first. The rule is the same: only
		/// fields typed as an interface that extends IPluginConfig are returned.
		/// </summary>
		internal static FieldInfo GetConfigField(string fieldName, Type t)
		{
			FieldInfo f = t.GetField(fieldName, BindingFlags.Instance |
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
		/// Keeping the reference to the configuration data
		/// </summary>
		private ConfigData _cdata = null;

		/// <summary>
		/// Prepare the Configuration data all of the classes that inherit from
		/// this one
		/// </summary>
		/// <param name="data">The data with the user's configuration</param>
		protected void prepareConfig(ConfigData data)
		{
			// Maps onto the field named "Config" by default. Subclasses can target another field
			// through the overload.
			prepareConfig("Config", data);
		}

		/// <summary>
		/// Prepare the Configuration data in the plugin's internal field for
		/// this plugin
		/// </summary>
		/// <param name="fieldName">field name of the plugin config</param>
		/// <param name="data">the data with the user's configuration</param>
		protected void prepareConfig(string fieldName, ConfigData data)
		{
			// Each call replaces the stored data, so the most recent prepareConfig wins.
			_cdata = data;
			FieldInfo f = GetConfigField(fieldName, this.GetType());
			if (f != null)
			{
				// When the leaf class has no matching field, nothing is mapped, but the data is
				// still stored.
				IPluginConfig ic = (IPluginConfig)data.config.GetMapper(
					f.FieldType);
				f.SetValue(this, ic);
			}
		} // prepareConfig
	} // class ConfigPageNavigation
} // namespace Minonex.WVH.ServiceFrontendPlugin
