/*
 * Takes the guestbook tool through its life on a reseller's sites: refused without w3svc, listed,
 * installed, read, edited, refused on a second site sharing the web directory, and uninstalled.
 * The test registers a server with the w3svc and powertools components and adds reseller pt.test
 * on it. It then creates sites p1 to p3, whose WebHosting service is built by WebHosting. Plug-in
 * methods are called by name through InvokeSvcMethodOnSite, with arguments of the plug-in's own
 * types made by New and read back by Field. The finally blocks remove the reseller, unregister the
 * server and delete the home folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ResourceManager;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The PowerTools plug-in (055, running 038's actions) through ProvEngineConn, on the "WebHosting"
	// service, its components w3svc and powertools and the tool "guestbook" that scripts/setup installs.
	public class PowerToolsTests
	{
		/// <summary>
		/// Ids of the quota group that the server and reseller share, and of the quota types for
		/// w3svc and powertools instances.
		/// </summary>
		const string Group = "a053b184-325c-4f0b-9f45-0a3e095667ce", W3svcInstances = "8514373b-846e-4469-9808-8a4e913b1181",
			PowerToolsInstances = "3f6b1d20-7c4e-4a8b-9e21-5d0a6c7b8e23";

		/// <summary>
		/// A finite quota of the given type and limit in Group.
		/// </summary>
		static QuotaData Q(string type, double limit) { return new QuotaData { quotaGroupId = Group, quotaTypeId = type, limit = limit, isFinite = true }; }

		// The site's WebHosting service with the components named, its home folder and the tools it may install.
		static VirtualServiceInfo WebHosting(string home, int tool, params string[] components)
		{
			EDictionary config = new EDictionary();
			config["homedir"] = home;
			return new VirtualServiceInfo(new VirtualServiceData { ServiceID = new ServiceKey("WebHosting", "2.0.0"), PoolID = 1, Status = true, config = config },
				components.Select(n =>
				{
					EDictionary c = new EDictionary();
					// Tool 0 gives an empty PowerToolList, so the site may install no tool.
					if (n == "powertools") c["PowerToolList"] = tool == 0 ? new int[0] : new[] { tool };
					// w3svc gets version 5.0 and IIS site index 1, which all three sites share;
					// the other components are version 1.0.0.
					if (n == "w3svc") c["Index"] = 1;
					return new VirtualServiceComponentData { ServiceComponentID = new ServiceComponentKey(n, n == "w3svc" ? "5.0" : "1.0.0", "WebHosting", "2.0.0"), Status = true, config = c };
				}).ToArray());
		}

		// The plug-in's own types, from the assembly the engine loaded.
		static object New(string type, params object[] args)
		{
			// Takes the last assembly of that name loaded in this domain, so keys and other
			// arguments are of the types the engine's plug-in uses.
			Assembly backend = AppDomain.CurrentDomain.GetAssemblies().Last(a => a.GetName().Name == "Minonex.Services.PowerTools.Backend");
			return Activator.CreateInstance(backend.GetType("Minonex.Services.PowerTools.Backend." + type), args);
		}

		/// <summary>
		/// Reads a public field by reflection, because the plug-in's types aren't known to this
		/// code at compile time.
		/// </summary>
		static object Field(object o, string name) { return o.GetType().GetField(name).GetValue(o); }

		[Fact]
		public void AToolIsListedInstalledReadEditedAndUninstalledOnASite()
		{
			ProvEngineConn c = SignIn(admin, password);
			ServiceInfo web = c.GetServiceInfoList().Single(s => s.Service.Name == "WebHosting");
			ServiceComponentData[] components = web.ServiceComponents.Where(s => s.Name == "w3svc" || s.Name == "powertools").ToArray();
			// The server offers both components with empty configs and a limit of 10 instances
			// each; the reseller below gets 5 of each.
			ResourceData server = c.RegisterServer(new ResourceData { name = "web", poolId = 1, quotaGroupId = Group }, components.Select(s => s.ServiceComponentID).ToArray(),
				components.Select(s => new EDictionary()).ToArray(), new[] { Q(W3svcInstances, 10), Q(PowerToolsInstances, 10) });
			string home = Path.Combine(Path.GetTempPath(), "pt-" + Guid.NewGuid().ToString("N"));
			try
			{
				AddReseller(c, "pt.test", new CreateResellerServiceInfo { Service = web.Service.ServiceID, Pool = new PoolData(1), Quotas = new[] { Q(W3svcInstances, 5), Q(PowerToolsInstances, 5) },
					ResourceDelegates = new ResourcesToDelegateInfo[0], ServiceComponents = components.Select(s => new CreateResellerServiceComponentInfo { ServiceComponent = s.ServiceComponentID, Quotas = new QuotaData[0] }).ToArray() });
				try
				{
					// Single requires exactly one installed tool named guestbook.
					int guestbook = c.GetPowertoolsListForCLI("guestbook").Single().TypeID;
					// The guestbook depends on w3svc: a site without it can't be given the tool, nor install it.
					Assert.StartsWith("ServiceProvisionErrorException", Refusal(() => AddSite("p1.pt.test", "pt.test", WebHosting(home, guestbook, "powertools"))));
					// Without the tool in its list, the same site is accepted, so the install call
					// itself can be tried and refused.
					AddSite("p1.pt.test", "pt.test", WebHosting(home, 0, "powertools"));
					SiteInfo bare = c.GetSiteInfo(new OUKey("p1.pt.test"));
					Assert.Equal("Powertool depends on w3svc which is not selected", Refusal(() => c.InvokeSvcMethodOnSite(bare.Services.Single().VirtualServiceComponents.Single().VirtualServiceComponentID,
						"Install", new object[] { New("PowerToolTypeKey", guestbook), bare, new Hashtable() })));

					AddSite("p2.pt.test", "pt.test", WebHosting(home, guestbook, "w3svc", "powertools"));
					SiteInfo site = c.GetSiteInfo(new OUKey("p2.pt.test"));
					VirtualServiceComponentKey vsc = site.Services.Single().VirtualServiceComponents.Single(x => x.Name == "powertools").VirtualServiceComponentID;
					Array tools = (Array)c.InvokeSvcMethodOnSite(vsc, "GetPowerToolsList", new object[] { null });
					Assert.Equal("guestbook", Field(tools.Cast<object>().Single(), "Name"));

					object type = New("PowerToolTypeKey", guestbook);
					// The tool's default configuration is fetched, filled in and passed back to
					// Install, which writes the title into config.php.
					IDictionary conf = (IDictionary)c.InvokeSvcMethodOnSite(vsc, "GetInstanceConfiguration", new object[] { type, site });
					conf["title"] = "Our guests";
					conf["inst_description"] = "first";
					c.InvokeSvcMethodOnSite(vsc, "Install", new object[] { type, site, conf });
					string config = Path.Combine(home, "Inetpub", "wwwroot", "guestbook", "config.php");
					Assert.Contains("$title = 'Our guests';", File.ReadAllText(config));
					Assert.True(File.Exists(Path.Combine(home, "Inetpub", "wwwroot", "guestbook", "index.php")));

					object instance = ((Array)c.InvokeSvcMethodOnSite(vsc, "GetPowerToolInstanceDataList", new object[] { null })).Cast<object>().Single();
					Assert.Equal("first", Field(instance, "InstanceDescription"));
					// InstanceID keys the later read, edit and uninstall calls.
					object key = Field(instance, "InstanceID");
					Assert.Contains("Our guests", (string)Field(c.InvokeSvcMethodOnSite(vsc, "GetPowerToolInstanceData", new object[] { key }), "InstanceData"));

					// Edit is given only the title and rewrites config.php with it.
					c.InvokeSvcMethodOnSite(vsc, "Edit", new object[] { key, site, new Hashtable { { "title", "Visitors" } } });
					Assert.Contains("$title = 'Visitors';", File.ReadAllText(config));

					// Another site on the same IIS web site (index 1): the guestbook's web dir is taken, so its
					// install fails after the files were unpacked, and they are rolled back; no instance is kept.
					string home3 = home + "-3";
					AddSite("p3.pt.test", "pt.test", WebHosting(home3, guestbook, "w3svc", "powertools"));
					SiteInfo site3 = c.GetSiteInfo(new OUKey("p3.pt.test"));
					VirtualServiceComponentKey vsc3 = site3.Services.Single().VirtualServiceComponents.Single(x => x.Name == "powertools").VirtualServiceComponentID;
					Assert.Contains("Failed to create WebDir: 'guestbook'", Refusal(() => c.InvokeSvcMethodOnSite(vsc3, "Install", new object[] { type, site3, new Hashtable() })));
					// Nothing is left under the third site's wwwroot. Its home is then removed by
					// hand, since finally deletes only the first home.
					Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(home3, "Inetpub", "wwwroot")));
					Assert.Empty((Array)c.InvokeSvcMethodOnSite(vsc3, "GetPowerToolInstanceDataList", new object[] { null }));
					Directory.Delete(home3, true);

					c.InvokeSvcMethodOnSite(vsc, "Uninstall", new object[] { key, site });
					Assert.False(Directory.Exists(Path.Combine(home, "Inetpub", "wwwroot", "guestbook")));
					Assert.Empty((Array)c.InvokeSvcMethodOnSite(vsc, "GetPowerToolInstanceDataList", new object[] { null }));
				}
				finally { DeleteReseller(c, "pt.test"); }
			}
			finally
			{
				c.UnregisterServer(server);
				// The check allows for the home folder never having been created.
				if (Directory.Exists(home)) Directory.Delete(home, true);
			}
		}
	}
}
