/*
 * Provisions a site with the WebHosting service and one plug-in component through the engine, then
 * checks what the plug-in leaves on this machine. WithSite registers a web server, adds the
 * reseller "pw.test" and its site "s.pw.test", runs the test body, and then deletes the reseller
 * and unregisters the server in nested finally blocks, the reverse of the order they were made.
 * The ColdFusion test checks a file named after the site under COLDFUSION_ROOT. The ODBC test
 * gives ConnectionManager a session-backed HttpContext, signs in and selects the site's ODBC
 * component, then drives ODBCVSCBackend and checks the ODBC.INI registry keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Microsoft.Win32;
using Minonex.CP;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ResourceManager;
using Minonex.Services.ODBC;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The "WebHosting" service's plug-ins that scripts/setup installs, through the engine as the
	// control panel calls it (each on a site with the service's w3svc beside it): ColdFusion (001, on the ColdFusion stand-in, whose folder is set here)
	// and ODBC (the ODBC back end, reached through 054's ODBCVSCBackend in a control-panel session).
	public class PluginsTests
	{
		/// <summary>
		/// Every QuotaData built here carries this quota group id, and the server registers under
		/// the same id.
		/// </summary>
		const string Group = "a053b184-325c-4f0b-9f45-0a3e095667ce";
		static readonly string coldfusion = Path.Combine(Path.GetTempPath(), "coldfusion-test");

		static PluginsTests()
		{
			// Set once in this process's environment, before any test of the class runs; the
			// ColdFusion test looks for the site's file in this folder.
			Environment.SetEnvironmentVariable("COLDFUSION_ROOT", coldfusion);
		}

		// Every quota type of the service's (WebHosting) quota group.
		static QuotaData[] Quotas(ServiceInfo service, double limit)
		{
			// With limit 10000, each quota type of each quota group becomes a finite quota of
			// 10000. The server gets 10000 and the reseller 5000, so the reseller's quotas fit
			// inside the server's.
			return service.QuotaGroups.SelectMany(g => g.quotaTypes).Select(t => new QuotaData { quotaGroupId = Group, quotaTypeId = t.id, limit = limit, isFinite = true }).ToArray();
		}

		// A registered web server of the WebHosting service and the reseller "pw.test", who sells it; the
		// site "s.pw.test" gets the service with its components w3svc and the one named, the component
		// configured of the configuration given.
		internal static void WithSite(string named, string component, EDictionary config, Action<ProvEngineConn, OUKey> body)
		{
			ProvEngineConn c = SignIn(admin, password);
			ServiceInfo web = c.GetServiceInfoList().Single(s => s.Service.Name == "WebHosting");
			ServiceComponentData[] ours = web.ServiceComponents;
			// The component ids and the empty configurations come from the same list, so the two
			// arrays line up by index, one configuration per component.
			ResourceData server = c.RegisterServer(new ResourceData { name = "web", poolId = 1, quotaGroupId = Group }, ours.Select(s => s.ServiceComponentID).ToArray(),
				ours.Select(s => new EDictionary()).ToArray(), Quotas(web, 10000));
			try
			{
				// The reseller gets no resources to delegate, and each component gets no quotas of
				// its own.
				AddReseller(c, "pw.test", new CreateResellerServiceInfo { Service = web.Service.ServiceID, Pool = new PoolData(1), Quotas = Quotas(web, 5000), ResourceDelegates = new ResourcesToDelegateInfo[0],
					ServiceComponents = ours.Select(s => new CreateResellerServiceComponentInfo { ServiceComponent = s.ServiceComponentID, Quotas = new QuotaData[0] }).ToArray() });
				try
				{
					// Only w3svc and the named component go on the site, and only the component
					// equal to `component` gets `config`. In the ColdFusion test that is w3svc, so
					// coldfusion itself gets an empty configuration.
					AddSite("s.pw.test", "pw.test", new VirtualServiceInfo(new VirtualServiceData { ServiceID = web.Service.ServiceID, PoolID = 1, Status = true, config = new EDictionary() },
						ours.Where(s => s.Name == "w3svc" || s.Name == named).Select(s => new VirtualServiceComponentData { ServiceComponentID = new ServiceComponentKey(s.Name, s.Version, "WebHosting", web.Service.Version), Status = true, config = s.Name == component ? config : new EDictionary() }).ToArray()));
					body(c, c.GetSiteInfo(new OUKey("s.pw.test")).Site.OUID);
				}
				finally { DeleteReseller(c, "pw.test"); }
			}
			finally
			{
				// Runs even when reseller creation or the body throws, so the registered server
				// does not outlive the test.
				c.UnregisterServer(server);
			}
		}

		[Fact]
		public void ASiteGivenColdfusionHasItInstalledUntilTheServiceIsRemoved()
		{
			// The site's web server has no subdomains: the list its w3svc back end would write.
			EDictionary w3svc = new EDictionary();
			w3svc["SubDomainList"] = "";
			WithSite("coldfusion", "w3svc", w3svc, (c, site) =>
			{
				Assert.True(File.Exists(Path.Combine(coldfusion, "s.pw.test")));
				// Removes the site's only service; the next line expects the ColdFusion file to go
				// with it.
				c.SiteRemoveServices(site, new[] { c.GetSiteInfo(site).Services.Single().VirtualService.VirtualServiceID }, true);
				Assert.False(File.Exists(Path.Combine(coldfusion, "s.pw.test")));
			});
		}

		static RegistryKey ODBCINI(string key = "")
		{
			// An empty key opens ODBC.INI itself, and a suffix such as @"\shop" opens one data
			// source's subkey. OpenSubKey returns null when the key is missing, which the
			// Assert.Null checks rely on.
			return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI" + key);
		}

		static EDictionary Fields(ODBCDataSource dsn)
		{
			return new EDictionary(EDictionary.Class2Hashtable(dsn));
		}

		// A control-panel request of the ISP administrator on the site (ConnectionManager's login and
		// child login), on the site's ODBC component as a plug-in page selects it (scid, vscid).
		static ODBCVSCBackend Backend(VirtualServiceComponentData odbc)
		{
			// Sets a current request on this thread, with an in-process session added on the next
			// line, for ConnectionManager to work in; the test clears it in its finally block.
			HttpContext.Current = new HttpContext(new HttpRequest("list.aspx", "http://127.0.0.1/cp/odbc/list.aspx", ""), new HttpResponse(TextWriter.Null));
			SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("odbc", new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
				20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			ConnectionManager.ProvEngineType = typeof(ProvEngineConn);
			ConnectionManager.Login(admin, password);
			// The child login onto the site is made on top of the ISP administrator's login from
			// the line before, so it must come after it.
			ConnectionManager.AutoLogin("s.pw.test");
			ConnectionManager.CurrentLoginLevelData()["SelectedServiceComponent"] = new ServiceComponentKey(odbc.ServiceComponentID.ID);
			ConnectionManager.CurrentLoginLevelData()["SelectedVirtualServiceComponent"] = new VirtualServiceComponentKey(odbc.VirtualServiceComponentID.ID);
			return new ODBCVSCBackend();
		}

		[Fact]
		public void ASitesODBCDataSourcesAreListedAddedReadEditedAndDeleted()
		{
			EDictionary oneSQL = new EDictionary();
			// Allows one SQL data source. "shop" uses it, so adding "shop2" further down is
			// refused with a quota message.
			oneSQL["TotalSQLDSNCount"] = 1;
			WithSite("odbc", "odbc", oneSQL, (c, site) =>
			{
				ODBCVSCBackend odbc = Backend(c.GetSiteInfo(site).Services.Single().VirtualServiceComponents.Single(x => x.Name == "odbc"));
				try
				{
					Assert.Empty(odbc.GetAllDataSource());
					odbc.AddODBCDataSource(Fields(new SQLServerDataSource { DataSourceName = "shop", Driver = "sql", Desc = "Shop", SQLServer = "db.example.com", DefaultDatabase = "shop" }));
					odbc.AddODBCDataSource(Fields(new AccessDataSource { DataSourceName = "books", Driver = "access", FileName = @"C:\data\books.mdb", PageTimeout = 5, MaxBufferSize = 2048,
						ReadOnly = true, Login = "", Password = "pw", NumThreads = 3, MaxScanRows = 8, ImplicitCommitSync = true, UserCommitSync = true }));
					EDictionary all = odbc.GetAllDataSource();
					// Each key is a data source name and each value its driver; sorting by key
					// puts "books access" before "shop sql".
					Assert.Equal(new[] { "books access", "shop sql" }, all.Keys.Cast<string>().OrderBy(k => k).Select(k => k + " " + all[k]));
					using (RegistryKey sources = ODBCINI(@"\ODBC Data Sources"))
						Assert.Equal(new[] { "Microsoft Access Driver (*.mdb)", "SQL Server" }, new[] { sources.GetValue("books"), sources.GetValue("shop") });
					EDictionary books = odbc.GetODBCDataSource("books", "access");
					// "Exclusive" was never set on the Access data source, yet it reads back as
					// false.
					Assert.Equal(new object[] { @"C:\data\books.mdb", 5, true, false }, new[] { books["DBQ"], books["PageTimeout"], books["ReadOnly"], books["Exclusive"] });

					odbc.SetODBCDataSource(Fields(new SQLServerDataSource { DataSourceName = "shop", Driver = "sql", SQLServer = "db2.example.com", DefaultDatabase = "shop" }));
					using (RegistryKey shop = ODBCINI(@"\shop"))
						Assert.Equal(new object[] { "db2.example.com", null }, new[] { shop.GetValue("Server"), shop.GetValue("Description") });
					odbc.DeleteDataSource("books", "access");
					Assert.Equal(new[] { "shop" }, odbc.GetAllDataSource().Keys.Cast<string>());
					Assert.Null(ODBCINI(@"\books"));

					Assert.Contains("quota", Refusal(() => odbc.AddODBCDataSource(Fields(new SQLServerDataSource { DataSourceName = "shop2", Driver = "sql", SQLServer = "db" }))));
					Assert.Contains("Invalid data source name", Refusal(() => odbc.AddODBCDataSource(Fields(new AccessDataSource { DataSourceName = "", Driver = "access" }))));
					// "books" was deleted above, so reading it again is refused.
					Assert.Contains("no access data source books", Refusal(() => odbc.GetODBCDataSource("books", "access")));
				}
				finally
				{
					HttpContext.Current = null;
				}
				c.SiteRemoveServices(site, new[] { c.GetSiteInfo(site).Services.Single().VirtualService.VirtualServiceID }, true);
				// Removing the service also removes the remaining data source's registry key.
				Assert.Null(ODBCINI(@"\shop"));
			});
		}
	}
}
