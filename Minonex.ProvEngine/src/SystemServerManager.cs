using System;
using System.Collections;
using System.Resources;
using System.Runtime.Remoting;
using System.Security.Principal;
using System.Web;
using System.Web.Services;

using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Microsoft.Win32;

namespace Minonex.ProvEngine
{
	public class SystemServerManager
	{
		private class NameTypePair
		{
			public string Name;
			public string Type;
			public NameTypePair(string name,  string type) {
				this.Name = name;
				this.Type = type;
			}
			public override int GetHashCode() {
				// Halving each hash before adding keeps the sum from overflowing; equal Name and
				// Type always give equal hashes, as Equals needs.
				return Name.GetHashCode() / 2 + Type.GetHashCode() / 2;
			}
			public override bool Equals(object o) {
				if (o is NameTypePair) {
					// Name and Type must be non-null here, since Equals is called on them
					// directly.
					if (!((NameTypePair) o).Name.Equals (this.Name))
					{
						return false;
					}
					if (!((NameTypePair) o).Type.Equals (this.Type))
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}

		

		//
		// this method will make sure that system is consitent wrt compatible versions of 
		// plugins and all that jazz. The following list of para
		// 	1. All servers are same major version
		//  2. All installed plugins have compatible version numbers working properly
		//
		//
		public static void PerformSystemConsistencyCheck (ISPConfigManager cm) 
		{
			SearchObject search = new SearchObject();
			search.AddComparison("IsEnabled", 1);
			
			SystemServerList list = 
				cm.GetSystemServerList(search);

			// -1 marks "no server seen yet"; the first enabled server's major version becomes the
			// reference all others must match.
			int majorVersion = -1;
			string serverName = null;
			foreach (SystemServerData server in list.servers) 
			{
				if (majorVersion == -1) 
				{
					majorVersion = server.MajorVersion; 
					serverName = server.Name;
				}
				else if (server.MajorVersion != majorVersion)
				{
					// Names the mismatched server together with the first server seen, which set
					// the reference version.
					throw new IncompatibleSystemServerVersionException (
						server.Name, serverName);
				}
			}


			//
			// two things
			// for each plugin that's available and enabled on a running system server
			// there should be an exact match amongst all the plugins of the same name
			// 
			int serverCount = list.servers.Length;

			search = new SearchObject();
			// Only running plugins on enabled servers are listed, so the per-name count below
			// compares against the enabled server count.
			search.AddComparison ("ServiceStatus", 1); 
			search.AddComparison ("ServerIsEnabled", 1);

			//
			// get the list of plugins
			//
			SystemServerPluginData[] plugins = cm.GetSystemServerPluginList (search);

			Hashtable pm = new Hashtable();
			foreach (SystemServerPluginData plugin in plugins) 
			{
				object name = plugin.Name;

				// Groups plugins by name; each list holds that plugin as found on every server.
				if (pm [name] == null) 
				{
					ArrayList list1 = new ArrayList();
					list1.Add (plugin);
					pm [name] = list1;
				}
				else 
				{
					((ArrayList) pm [name]).Add (plugin);
				}
			}



			IDictionaryEnumerator pme = pm.GetEnumerator();
			while (pme.MoveNext()) 
			{
				string pluginName = (string) pme.Key;
				ArrayList pluginList = (ArrayList) pme.Value;

				//
				// verify the number of the plugins
				//
				if (pluginList.Count != serverCount) 
				{
					//
					// missing plugin exception
					//
					throw new PluginMissingException (pluginName);
				}

				//
				// do the id verification now
				IEnumerator sysListEnum = pluginList.GetEnumerator();
				// -1 marks "no copy seen yet"; the first copy's major version and server become
				// the reference for this plugin name.
				int id = -1;
				string previousServerName = null;
				while (sysListEnum.MoveNext()) 
				{
					SystemServerPluginData __data = (SystemServerPluginData) sysListEnum.Current;
					if (id == -1) 
					{
						previousServerName = __data.ServerName;
						id = __data.MajorVersion;
					}
					else if (id != __data.MajorVersion)
					{
						// major version conflict between plugins
						// of the same name from different servers
						throw new IncompatiblePluginVersionException(
							__data.Name,
							__data.ServerName,
							previousServerName);
					}
				}
			}
		}
	}
}
