using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using Minonex.Lib.Backend;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Backend
{
	/// <summary>
	/// Installs, edits, exports, imports and removes power tools on a site's host. A tool is a
	/// package folder &lt;PowerToolsPath&gt;/&lt;key&gt;/ (registry value PowerToolsPath of the product's
	/// key) holding its archive and powertool.xml, the descriptor also kept in PowerToolType.Data:
	/// &lt;options&gt;&lt;option name="…" default="…" /&gt;… and one element per job (install, edit,
	/// uninstall, changepassword, export, import, aspnet) listing the 038 actions to run in order,
	/// each &lt;action name="UnpackArchive"&gt; with its constructor's &lt;arg&gt;s: text, or conf="name" (the
	/// instance's setting; "*": all of them). A job the tool doesn't list does nothing. When an
	/// action fails, it and those before it are rolled back, last first, and the failure is thrown.
	/// The instance's settings are the options' defaults and what the caller gives; install_loc
	/// becomes the tool's folder: &lt;site home&gt;/Inetpub/wwwroot/&lt;url_path&gt;, where the site's home
	/// is its web-hosting service's "homedir" and its IIS index the w3svc component's "Index".
	/// </summary>
	public class PowerToolsBackendServer : PowerToolsRemotingInterface
	{
		/// <summary>Refuses a site that lacks a component the tool depends on, as the plug-in does when the tool is given to the site.</summary>
		public void Install(string key, SiteInfo site, IDictionary conf)
		{
			foreach (XmlNode needed in Descriptor(key).SelectNodes("dependinglist/*"))
				if (!(site.Services ?? new VirtualServiceInfo[0]).Any(vs => (vs.VirtualServiceComponents ?? new VirtualServiceComponentData[0]).Any(c => c.Name == needed.Name)))
					throw new Exception("Powertool depends on " + needed.Name + " which is not selected");
			Run(key, "install", site, conf, null);
		}

		public void Edit(string key, SiteInfo site, IDictionary conf) { Run(key, "edit", site, conf, null); }
		public void Uninstall(string key, SiteInfo site, IDictionary conf) { Run(key, "uninstall", site, conf, null); }

		public void ChangePassword(string key, SiteInfo site, string userName, string password, IDictionary conf)
		{
			Run(key, "changepassword", site, conf, new Hashtable { { "username", userName }, { "password", password } });
		}

		public void Export(string path, PowerToolInstanceData instance, string key, SiteInfo site)
		{
			Run(key, "export", site, Settings(instance), new Hashtable { { "path", path } });
		}

		public void Import(string path, PowerToolInstanceData instance, string key, SiteInfo site)
		{
			Run(key, "import", site, Settings(instance), new Hashtable { { "path", path } });
		}

		public void HandleASPNetVersionChange(string key, SiteInfo site, IDictionary conf, bool enable)
		{
			Run(key, "aspnet", site, conf, new Hashtable { { "enable", enable } });
		}

		/// <summary>The settings a new instance starts from: the options' defaults.</summary>
		public IDictionary GetInstanceConfiguration(string key, SiteInfo site)
		{
			Hashtable conf = new Hashtable();
			foreach (XmlElement o in Descriptor(key).SelectNodes("options/option"))
				if (o.HasAttribute("default")) conf[o.GetAttribute("name")] = o.GetAttribute("default");
			return conf;
		}

		static IDictionary Settings(PowerToolInstanceData instance)
		{
			return (IDictionary)Minonex.Lib.WVH.MinonexFormatter.Deserialize(instance.InstanceData);
		}

		static string Package(string key)
		{
			string root = RegistryManager.GetValue(Registry.LocalMachine, Constants.SDPKEY, "PowerToolsPath");
			if (root == null) throw new Exception("No power tools folder (registry value PowerToolsPath)");
			return Path.Combine(root, key);
		}

		static XmlElement Descriptor(string key)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(Path.Combine(Package(key), "powertool.xml"));
			return doc.DocumentElement;
		}

		void Run(string key, string job, SiteInfo site, IDictionary conf, IDictionary vars)
		{
			XmlElement descriptor = Descriptor(key);
			XmlNodeList actions = descriptor.SelectNodes(job + "/action");
			if (actions.Count == 0) return;
			PowerTool pt = new PowerTool();
			foreach (XmlElement o in descriptor.SelectNodes("options/option"))
			{
				System.Collections.Generic.Dictionary<string, string> attrs = new System.Collections.Generic.Dictionary<string, string>();
				foreach (XmlAttribute a in o.Attributes) attrs[a.Name] = a.Value;
				pt.options[o.GetAttribute("name")] = attrs;
				if (o.HasAttribute("default") && !conf.Contains(o.GetAttribute("name"))) conf[o.GetAttribute("name")] = o.GetAttribute("default");
			}
			foreach (VirtualServiceInfo vs in site.Services ?? new VirtualServiceInfo[0])
			{
				if (pt.Homedir == null && vs.VirtualService.config != null) pt.Homedir = (string)vs.VirtualService.config["homedir"];
				foreach (VirtualServiceComponentData c in vs.VirtualServiceComponents ?? new VirtualServiceComponentData[0])
					if (c.Name == "w3svc" && c.config != null && c.config["Index"] != null) pt.siteIndex = Convert.ToInt32(c.config["Index"]);
			}
			if (pt.Homedir == null) throw new Exception("Site " + site.Site.Name + " has no home folder (homedir)");
			pt.archiveSrcPath = Package(key);
			if (pt.options.ContainsKey("archive_target")) pt.archiveTarget = pt.options["archive_target"]["default"];
			pt.toolPath = Path.Combine(pt.Homedir, "Inetpub", "wwwroot", (string)conf["url_path"]);
			conf["install_loc"] = pt.toolPath;
			// The site's web root, which the web-hosting back end would have made (none is built here).
			if (job == "install") Directory.CreateDirectory(Path.GetDirectoryName(pt.toolPath));
			pt.InstanceData = conf;

			Hashtable values = new Hashtable(conf);
			if (vars != null) foreach (DictionaryEntry e in vars) values[e.Key] = e.Value;
			ArrayList done = new ArrayList();
			foreach (XmlElement a in actions)
			{
				ArrayList args = new ArrayList();
				foreach (XmlElement arg in a.SelectNodes("arg"))
					args.Add(!arg.HasAttribute("conf") ? arg.InnerText : arg.GetAttribute("conf") == "*" ? values : values[arg.GetAttribute("conf")]);
				Type type = typeof(BaseAction).Assembly.GetType("Minonex.Services.PowerTools." + a.GetAttribute("name"), true);
				BaseAction action = (BaseAction)Activator.CreateInstance(type, args.ToArray());
				done.Add(action);
				try
				{
					ActionLog.Info("PowerTools: {0} {1}: {2}", job, key, type.Name);
					action.Execute(pt);
				}
				catch (Exception e)
				{
					for (int i = done.Count - 1; i >= 0; i--)
					{
						try { ((BaseAction)done[i]).Rollback(pt); }
						catch (Exception r) { ActionLog.Warn("PowerTools: rollback of {0} failed: {1}", done[i].GetType().Name, r.Message); }
					}
					throw new Exception(string.Format("PowerTools: {0} of {1} failed: {2}", job, key, e.Message), e);
				}
			}
		}
	}
}
