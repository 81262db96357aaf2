/*
 * Indexes public types from plugin assemblies by simple type name and creates component instances
 * by that name. LoadAllPlugins loads every DLL in a folder before descending into its subfolders,
 * and it skips a missing folder silently.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Minonex.WVH
{
	
	public class ServicePluginCollection
	{
		Hashtable m_Plugins;

		public ServicePluginCollection()
		{
			this.m_Plugins = new Hashtable();
		}

		/// <summary>
		/// Keys by Type.Name without the namespace, so a later public type with the same name, from
		/// this or another assembly, replaces the earlier one.
		/// </summary>
		public void LoadPlugin(string path)
		{
			Assembly assm = Assembly.LoadFrom(path);
			Type[] types = assm.GetTypes();
			foreach (Type type in types)
			{
				if (type.IsPublic)
				{
					this.m_Plugins[type.Name] = type;
				}
			}
		}

		public void LoadAllPlugins(string dirpath)
		{
			if (!System.IO.Directory.Exists(dirpath))
			{
				return;
			}
			
			string[] dlls = System.IO.Directory.GetFiles(dirpath, "*.dll");
			foreach (string dll in dlls)
			{
				this.LoadPlugin(dll);
			}

			dlls = System.IO.Directory.GetDirectories(dirpath);
			foreach (string dll in dlls)
			{
				this.LoadAllPlugins(dll);
			}
		}

		/// <summary>
		/// The type needs a public parameterless constructor. An unregistered name leaves type
		/// null, which Activator.CreateInstance rejects, and a type that does not implement
		/// IServiceComponentInstance fails the cast.
		/// </summary>
		public ServiceFrontendPlugin.IServiceComponentInstance GetServiceComponentInstance(string name)
		{
			Type type = (Type)m_Plugins[name];
			object componentinstance = Activator.CreateInstance(type);
			return (ServiceFrontendPlugin.IServiceComponentInstance) componentinstance;
		}
	}
}
