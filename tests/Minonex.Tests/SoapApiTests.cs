/*
 * Starts the web app once for the "web" collection and exercises the SOAP API over HTTP in three
 * ways: a hand-written SOAP client for the hosting service, the command-line programs run under
 * mono with an XML property file, and the client library's objects signed in through the static
 * Backend. WebApp stops any running instance, starts it, and requires an exit code of 0; its
 * Dispose stops it again. Most tests run inside WithWebHostingPlan, which registers a server and
 * adds two site plans and a reseller plan, runs the body, and removes them in reverse order.
 * Results are checked through a ProvEngineConn signed in as the administrator.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using Minonex.Client;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ResourceManager;
using Minonex.WebServices;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The web app as scripts/start runs it (nginx + fastcgi-mono-server4 on 127.0.0.1), for the tests
	// that reach the SOAP API over HTTP; stopped when they are done.
	public class WebApp : IDisposable
	{
		/// <summary>
		/// Climbs five folders up from the test binary. The start script and the command-line
		/// builds are found relative to this root.
		/// </summary>
		public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
		public const string Url = "http://127.0.0.1:8088/cp/soapproxy/";

		/// <summary>
		/// The stop runs first and its result is ignored; only the start must exit with 0.
		/// </summary>
		public WebApp() { Run("bash", "scripts/start --stop", Root); Assert.Equal(0, Run("bash", "scripts/start", Root).Item1); }
		public void Dispose() { Run("bash", "scripts/start --stop", Root); }

		public static Tuple<int, string> Run(string file, string args, string dir)
		{
			// Both streams are redirected so that Run can return everything the program printed.
			ProcessStartInfo p = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			using (Process proc = Process.Start(p))
			{
				// The output is all of stdout followed by all of stderr, not interleaved as
				// printed.
				string output = proc.StandardOutput.ReadToEnd() + proc.StandardError.ReadToEnd();
				// Waiting after the reads ensures that ExitCode is available.
				proc.WaitForExit();
				return Tuple.Create(proc.ExitCode, output);
			}
		}
	}

	/// <summary>
	/// With this definition xUnit builds one WebApp for every class in the "web" collection and
	/// disposes it after them, and those tests do not run in parallel with each other.
	/// </summary>
	[CollectionDefinition("web")]
	public class WebCollection : ICollectionFixture<WebApp> {}

	// The SOAP API (002 ProvEngineSoap at cp/soapproxy/default.asmx, 007 HostingWS beside it), the
	// client library 003 and the command-line programs 014/030/032 that reach it.
	[Collection("web")]
	public class SoapApiTests
	{
		/// <summary>
		/// Used for both the SOAP actions and the element namespaces, so it must match what
		/// HostingWS declares.
		/// </summary>
		const string HostingNs = "http://hosting.example/Provengine/";
		/// <summary>
		/// The quota group used for the server's instance quotas and as the first half of the
		/// reseller plan's quota keys.
		/// </summary>
		const string WebHostingGroup = "a053b184-325c-4f0b-9f45-0a3e095667ce";

		// A client for the HostingWS methods used here, as a SOAP client generated from its WSDL would be.
		[WebServiceBinding(Namespace = HostingNs)]
		public class HostingClient : SoapHttpClientProtocol
		{
			public HostingClient() { Url = WebApp.Url + "HostingWS.asmx"; }
			/// <summary>
			/// Each action is the namespace plus the method name. Invoke returns the out values,
			/// with the return value at [0], which the Get methods cast.
			/// </summary>
			[SoapDocumentMethod(HostingNs + "AddSite", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void AddSite(Site site, string username, string password) { Invoke("AddSite", new object[] { site, username, password }); }
			[SoapDocumentMethod(HostingNs + "GetSiteInfo", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public SiteInformation GetSiteInfo(string siteshortname, string username, string password) { return (SiteInformation)Invoke("GetSiteInfo", new object[] { siteshortname, username, password })[0]; }
			[SoapDocumentMethod(HostingNs + "DeleteSite", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void DeleteSite(string siteshortname, string username, string password) { Invoke("DeleteSite", new object[] { siteshortname, username, password }); }
			[SoapDocumentMethod(HostingNs + "AddReseller", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void AddReseller(Reseller reseller, string username, string password) { Invoke("AddReseller", new object[] { reseller, username, password }); }
			[SoapDocumentMethod(HostingNs + "AddUser", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void AddUser(User user, string username, string password) { Invoke("AddUser", new object[] { user, username, password }); }
			[SoapDocumentMethod(HostingNs + "AddUserTemplate", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void AddUserTemplate(UserTemplate userTemplate, string username, string password) { Invoke("AddUserTemplate", new object[] { userTemplate, username, password }); }
			[SoapDocumentMethod(HostingNs + "UpdateUser", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void UpdateUser(UserForUpdate user, string username, string password) { Invoke("UpdateUser", new object[] { user, username, password }); }
			[SoapDocumentMethod(HostingNs + "GetResellerInfo", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public ResellerForUpdate GetResellerInfo(string resellershortname, string username, string password) { return (ResellerForUpdate)Invoke("GetResellerInfo", new object[] { resellershortname, username, password })[0]; }
			[SoapDocumentMethod(HostingNs + "UpdateSite", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void UpdateSite(SiteForUpdate site, string username, string password) { Invoke("UpdateSite", new object[] { site, username, password }); }
			[SoapDocumentMethod(HostingNs + "UpdateReseller", RequestNamespace = HostingNs, ResponseNamespace = HostingNs)]
			public void UpdateReseller(ResellerForUpdate reseller, string username, string password) { Invoke("UpdateReseller", new object[] { reseller, username, password }); }
		}

		/// <summary>
		/// Writes the XML to a temp file, runs the built program under mono with -t, -f, -u and -p,
		/// and deletes the file. It returns the exit code, a space and the output, so "0 " at the
		/// start means success and a failing run gives, for example, "1 ...".
		/// </summary>
		static string Program(string folder, string exe, string type, string xml, string pw = null)
		{
			string file = Path.GetTempFileName() + ".xml";
			File.WriteAllText(file, xml);
			// The pw argument replaces the administrator's password; the wrong-password test
			// passes "wrong".
			Tuple<int, string> r = WebApp.Run("mono", Path.Combine(WebApp.Root, folder, "bin/Debug/net48", exe) + " -t " + type + " -f " + file + " -u " + admin + " -p " + (pw ?? password), WebApp.Root);
			File.Delete(file);
			return r.Item1 + " " + r.Item2;
		}

		/// <summary>
		/// Takes names and values in turns: Props("a", "b") gives &lt;object&gt;&lt;property
		/// name="a"&gt;b&lt;/property&gt;&lt;/object&gt;. An odd count throws on the missing value,
		/// and values are not escaped.
		/// </summary>
		static string Props(params string[] pairs)
		{
			string xml = "<object>";
			for (int i = 0; i < pairs.Length; i += 2) xml += "<property name=\"" + pairs[i] + "\">" + pairs[i + 1] + "</property>";
			return xml + "</object>";
		}

		[Fact]
		public void BothServicesDescribeThemselves()
		{
			using (WebClient web = new WebClient())
			{
				// Asking each .asmx for ?WSDL must return a description that names one of its
				// methods.
				Assert.Contains("SuspendSiteServicesForCLI", web.DownloadString(WebApp.Url + "default.asmx?WSDL"));
				Assert.Contains("AddSite", web.DownloadString(WebApp.Url + "HostingWS.asmx?WSDL"));
			}
		}

		// A registered server for the WebHosting service (its components w3svc, powertools, odbc, coldfusion), the
		// ISP's site plans "wh" (w3svc and powertools) and "who" (and odbc, its quotas as its back end's
		// defaults) that give sites the service with a DiskQuota of 40, and the reseller plan "whr" (5 of
		// each component, 10 of each DSN kind).
		static void WithWebHostingPlan(Action<ProvEngineConn> body)
		{
			ProvEngineConn c = SignIn(admin, password);
			// Single throws unless exactly one service is named WebHosting.
			ServiceInfo wh = c.GetServiceInfoList().Single(s => s.Service.Name == "WebHosting");
			ServiceComponentData[] ours = wh.ServiceComponents;
			// Every component is registered on the server with an empty config and a finite
			// instance quota of 10.
			ResourceData server = c.RegisterServer(new ResourceData { name = "web1", poolId = 1, quotaGroupId = WebHostingGroup }, ours.Select(s => s.ServiceComponentID).ToArray(),
				ours.Select(s => new EDictionary()).ToArray(), ours.Select(s => new QuotaData { quotaGroupId = WebHostingGroup, quotaTypeId = s.InstanceQuotaTypeID, limit = 10, isFinite = true }).ToArray());
			PlanDefKey[] keys = new[] { "wh", "who" }.Select(name =>
			{
				// "wh" gets every component except coldfusion and odbc, and "who" also gets odbc.
				// w3svc gets Index 1, odbc an empty config, and the last branch gives the
				// remaining component an empty PowerToolList.
				ServicePlanConfigInfo config = new ServicePlanConfigInfo { ServiceComponentPlanConfigs = ours.Where(s => s.Name != "coldfusion" && (s.Name != "odbc" || name == "who")).Select(s => new ServiceComponentPlanConfigData { ServiceComponentID = s.ServiceComponentID,
					config = s.Name == "w3svc" ? new EDictionary { { "Index", 1 } } : s.Name == "odbc" ? new EDictionary() : new EDictionary { { "PowerToolList", new int[0] } } }).ToArray() };
				config.ServicePlanConfig.ServiceID = wh.Service.ServiceID;
				// Each plan gets its own fresh home folder under temp. The DiskQuota of 40 is what
				// the GetSiteInfo test reads back.
				config.ServicePlanConfig.config = new EDictionary { { "homedir", Path.Combine(Path.GetTempPath(), "wh-" + Guid.NewGuid().ToString("N")) }, { "DiskQuota", 40 } };
				SitePlanInfo plan = new SitePlanInfo { ServicePlanConfigs = new[] { config } };
				plan.Plan.Name = name;
				plan.Plan.Enabled = true;
				return c.AddSiteTemplate(plan);
			}).ToArray();
			// A reseller plan's configs are quotas, "group;type" to limit.
			ServicePlanConfigInfo quotas = new ServicePlanConfigInfo { ServiceComponentPlanConfigs = ours.Select(s => new ServiceComponentPlanConfigData { ServiceComponentID = s.ServiceComponentID, config = new EDictionary() }).ToArray() };
			quotas.ServicePlanConfig.ServiceID = wh.Service.ServiceID;
			quotas.ServicePlanConfig.DefaultPoolName = "Base Pool";
			// Each quota type of every component is keyed "group;type". It gets 5.0 if it is some
			// component's instance quota and 10.0 otherwise, so w3svc's instance count is 5 and
			// each DSN count 10. ToDictionary throws if two components share a quota type id.
			quotas.ServicePlanConfig.config = new EDictionary(ours.SelectMany(s => s.QuotaTypes).ToDictionary(t => WebHostingGroup + ";" + t.id, t => (object)(ours.Any(s => s.InstanceQuotaTypeID == t.id) ? 5.0 : 10.0)));
			ResellerPlanInfo resellerPlan = new ResellerPlanInfo { ServicePlanConfigs = new[] { quotas } };
			resellerPlan.Plan.Name = "whr";
			resellerPlan.Plan.Enabled = true;
			PlanDefKey resellerKey = c.AddResellerTemplate(resellerPlan);
			// Bodies remove their own sites and resellers in their own finally blocks, before
			// these run. Then the reseller plan, the site plans and finally the server are
			// removed.
			try { body(c); }
			finally
			{
				c.DeleteResellerTemplate(resellerKey);
				foreach (PlanDefKey key in keys) c.DeleteSiteTemplate(key);
				c.UnregisterServer(server);
			}
		}

		[Fact]
		public void HostingServiceAddsASiteOnAPlanItsUserAndAReseller()
		{
			WithWebHostingPlan(c =>
			{
				HostingClient ws = new HostingClient();
				ws.AddSite(new Site { Name = "ws.test", ShortName = "ws.test", DisplayName = "WS", TemplateName = "wh", ContactEmail = "a@ws.test", AdminDisplayName = "Admin",
					AdminUserName = "admin", AdminPassword = "Secret123", AdminEmail = "a@ws.test", IpBased = false }, admin, password);
				try
				{
					// A user plan with the web component, a user on it, and the user's component set again.
					ws.AddUserTemplate(new UserTemplate { Name = "basic", Enabled = true, w3svc = new User_W3SVC() }, "admin@ws.test", "Secret123");
					ws.AddUser(new User { Username = "carol", Password = "Secret123", Template = "basic", FirstName = "Carol", Email = "carol@ws.test" }, "admin@ws.test", "Secret123");
					Assert.Equal(LoginRole.User, SignIn("carol@ws.test", "Secret123").Login.role);
					ws.UpdateUser(new UserForUpdate { Username = "carol@ws.test", FirstName = "Carol", MiddleName = "", LastName = "Lee", Email = "carol@ws.test", Enabled = true, w3svc = new User_W3SVC() }, "admin@ws.test", "Secret123");
					// UpdateUser set a last name, so the stored full name joins first and last,
					// and the user keeps only the w3svc component.
					UserInfo carol = c.GetUserInfo(new UserKey("carol@ws.test"));
					Assert.Equal("Carol Lee", carol.User.FullName);
					Assert.Equal("w3svc", carol.Services.Single().Components.Single().Name);
					Assert.Equal("WS", ws.GetSiteInfo("ws.test", admin, password).DisplayName);
					VirtualServiceInfo web = c.GetSiteInfo(new OUKey("ws.test")).Services.Single();
					Assert.Equal("WebHosting", web.VirtualService.ServiceName);
					// The IpBased flag given to AddSite is stored in the site's service config as
					// IsIpbased.
					Assert.Equal(false, web.VirtualService.config["IsIpbased"]);
				}
				finally { ws.DeleteSite("ws.test", admin, password); }
				// After DeleteSite, looking the site up is refused.
				Assert.Equal("No row matches.", Refusal(() => c.GetSiteInfo(new OUKey("ws.test"))));
				ws.AddReseller(new Reseller { Name = "wr.test", ShortName = "wr.test", DisplayName = "WR", TemplateName = "whr", ContactEmail = "a@wr.test", FullName = "Admin", UserName = "admin", Password = "Secret123", Email = "a@wr.test" }, admin, password);
				try
				{
					Assert.Equal("WR", c.GetResellerInfo(new OUKey("wr.test")).Reseller.DisplayName);
					// Each quota as sold, limit, usage.
					ResellerForUpdate wr = ws.GetResellerInfo("wr.test", admin, password);
					// Each value is sold,limit,usage: the reseller plan gave 5 instances of each
					// component, and nothing is sold or used yet.
					Assert.Equal(new[] { "0,5,0", "0,5,0" }, new[] { wr.NumberOfInstallationsOfW3Svc, wr.NumberOfInstallationsOfPowerTools });
				}
				finally { DeleteReseller(c, "wr.test"); }
			});
		}

		/// <summary>
		/// The name is used as the site's name, its short name and its email domain.
		/// </summary>
		static Site NewSite(string name, string plan)
		{
			return new Site { Name = name, ShortName = name, DisplayName = "WS", TemplateName = plan, ContactEmail = "a@" + name, AdminDisplayName = "Admin",
				AdminUserName = "admin", AdminPassword = "Secret123", AdminEmail = "a@" + name, IpBased = false };
		}

		// The site named, added by HostingWS on the plan named, and removed afterwards.
		static void WithHostingSite(string name, string plan, Action<ProvEngineConn, HostingClient> body)
		{
			// The site is added inside the plan's scope and deleted before the plans are removed.
			WithWebHostingPlan(c =>
			{
				HostingClient ws = new HostingClient();
				ws.AddSite(NewSite(name, plan), admin, password);
				try { body(c, ws); }
				finally { ws.DeleteSite(name, admin, password); }
			});
		}

		// The site's "webhosting" part is its WebHosting service's, with the odbc component's quotas as its
		// back end reads them (ODBCPagesTests: the pages show the same).
		[Fact]
		public void GetSiteInfoGivesTheWebHostingServiceWithItsODBCQuotas()
		{
			WithHostingSite("wo.test", "who", (c, ws) =>
			{
				WebHostingInfo web = ws.GetSiteInfo("wo.test", admin, password).webhosting;
				// 40 comes from the plan's DiskQuota.
				Assert.Equal(new object[] { "WebHosting", 40, 5, 5, 5 }, new object[] { web.Name, web.DiskQuota, web._odbcinfo.TotalSQLDSNCount, web._odbcinfo.TotalAccessDSNCount, web._odbcinfo.TotalMyODBCDSNCount });
			});
		}

		[Fact]
		public void UpdateSiteAddsTheODBCComponentWhosePagesOpenAndRemovesIt()
		{
			WithHostingSite("wu.test", "wh", (c, ws) =>
			{
				// First adds odbc and opens its pages as the site admin, then removes it and
				// checks that the component is gone.
				foreach (bool enabled in new[] { true, false })
				{
					// SiteForUpdate carries the site's name and admin fields again along with the
					// odbc change.
					ws.UpdateSite(new SiteForUpdate { ShortName = "wu.test", DisplayName = "WS", ContactEmail = "a@wu.test", AdminDisplayName = "Admin", AdminUserName = "admin@wu.test",
						AdminPassword = "Secret123", AdminEmail = "a@wu.test", webhosting = new WebHosting { _odbc = new odbc { Enabled = enabled } } }, admin, password);
					Assert.Equal(enabled, c.GetSiteInfo(new OUKey("wu.test")).Services.Single().VirtualServiceComponents.Any(x => x.Name == "odbc"));
					if (enabled) Assert.Contains("MSGID_NO_ITEMS", ODBCPagesTests.OpenList(new SiteAndUserPagesTests.Session("admin@wu.test", "Secret123"), c));
				}
			});
		}

		// Every quota given (0) but the SQL DSNs' (3), added to the reseller's capacity; the suspended
		// reseller's data that the update does not give (its sub-resellers too) is kept.
		[Fact]
		public void UpdateResellerAddsToTheODBCComponentsQuotaAndKeepsWhatItDoesNotGive()
		{
			WithWebHostingPlan(c =>
			{
				HostingClient ws = new HostingClient();
				ws.AddReseller(new Reseller { Name = "wq.test", ShortName = "wq.test", DisplayName = "WQ", TemplateName = "whr", ContactEmail = "a@wq.test", FullName = "Admin", UserName = "admin", Password = "Secret123", Email = "a@wq.test" }, admin, password);
				try
				{
					ResellerForUpdate update = new ResellerForUpdate();
					// Every public string field becomes "0", so each quota adds nothing unless it
					// is set below; the name fields are overridden next.
					foreach (System.Reflection.FieldInfo f in typeof(ResellerForUpdate).GetFields().Where(f => f.FieldType == typeof(string))) f.SetValue(update, "0");
					// The test shows that Add = 1 adds to the capacity: SQL DSNs go from 10 to 10
					// + 3 = 13.
					update.Add = 1;
					update.ShortName = "wq.test";
					update.DisplayName = "WQ";
					update.NumberOfSQLDSNs = "3";
					string before = ws.GetResellerInfo("wq.test", admin, password).NumberOfSQLDSNs;
					// The reseller is suspended and given sub-resellers before the update, so the
					// assertions can check that the update keeps both.
					c.SuspendReseller(new OUKey("wq.test"));
					ResellerData given = c.GetResellerInfo(new OUKey("wq.test")).Reseller;
					given.EnableSubResellers = true;
					c.SetResellerData(given.OUID, given);
					ws.UpdateReseller(update, admin, password);
					// Before and after, as sold,limit,usage: "0,10,0" from the plan, then
					// "0,13,0".
					Assert.Equal(new[] { "0,10,0", "0,13,0" }, new[] { before, ws.GetResellerInfo("wq.test", admin, password).NumberOfSQLDSNs });
					ResellerData data = c.GetResellerInfo(new OUKey("wq.test")).Reseller;
					Assert.Equal(new[] { true, true, true }, new[] { data.EnableServices, data.IsSuspended, data.EnableSubResellers });
				}
				finally { DeleteReseller(c, "wq.test"); }
			});
		}

		[Fact]
		public void SuspendobjSuspendsAndResumesASiteAndAReseller()
		{
			ProvEngineConn c = SignIn(admin, password);
			// The reseller and the site are added straight through the engine with no services, so
			// the programs act only on their suspension.
			c.AddReseller(new CreateResellerInfo { Reseller = new ResellerData { Name = "cr.test", ShortName = "cr.test", DisplayName = "cr", ContactEmail = "a@cr.test", EnableServices = true, AdministrativeAccess = true }, Services = new CreateResellerServiceInfo[0] },
				new UserData { UserName = "admin", Password = "Secret123", FullName = "Admin", Email = "a@cr.test", Enabled = true, IsAdmin = true });
			c.AddSite(new SiteInfo(new SiteData { Name = "cs.test", ShortName = "cs.test", DisplayName = "cs", ContactEmail = "a@cs.test", EnableServices = true, AdministrativeAccess = true }),
				new UserData { UserName = "admin", Password = "Secret123", FullName = "Admin", Email = "a@cs.test", Enabled = true });
			try
			{
				foreach (bool suspend in new[] { true, false })
				{
					// bool.ToString() gives "True" or "False". A site counts as suspended when its
					// SuspendCount is above 0.
					Assert.StartsWith("0 ", Program("Minonex.WinPro.CLI/suspendobj", "suspendobj.exe", "suspendorg", Props("sitename", "cs.test", "applysettingson", "3", "issuspended", suspend.ToString())));
					Assert.Equal(suspend, c.GetSiteInfo(new OUKey("cs.test")).Site.SuspendCount > 0);
					Assert.StartsWith("0 ", Program("Minonex.WinPro.CLI/suspendobj", "suspendobj.exe", "suspendreseller", Props("resellername", "cr.test", "applysettingson", "2", "issuspended", suspend.ToString())));
					Assert.Equal(suspend, c.GetResellerInfo(new OUKey("cr.test")).Reseller.IsSuspended);
				}
			}
			finally
			{
				c.DeleteSite(new OUKey("cs.test"), true);
				c.DeleteReseller(new OUKey("cr.test"), true);
			}
		}

		[Fact]
		public void SetconfigSetsTheSettingsAndAddsADatabaseTool()
		{
			ProvEngineConn c = SignIn(admin, password);
			// The program echoes each setting as name[value], and the value must also be stored in
			// the Settings config.
			string output = Program("Minonex.WinPro.CLI/setconfig", "setconfig.exe", "setconfig", Props("encodingType", "iso-8859-2"));
			Assert.StartsWith("0 ", output);
			Assert.Contains("encodingType[iso-8859-2]", output);
			Assert.Equal("iso-8859-2", c.GetOUConfig("Settings", "None")["encodingType"]);
			// The added tool is found by name and deleted; the encoding setting is left as set.
			Assert.StartsWith("0 ", Program("Minonex.WinPro.CLI/setconfig", "setconfig.exe", "dbtool", Props("toolname", "cliadmin", "tooltype", "MySQL", "target", "http://localhost/cliadmin", "helptarget", "")));
			DatabaseToolsData tool = c.GetDBToolsListForCLI("", null).Single(t => t.ToolName == "cliadmin");
			c.DeleteDatabaseTool(tool.ID.ID.ToString());
		}

		[Fact]
		public void UpdatelicensePrintsTheRefusalAndAWrongPasswordFails()
		{
			// A bad key does not stop the program; the refusal's message id must appear in its
			// output.
			string output = Program("Minonex.WinPro.CLI/updatelicense", "updatelicense.exe", "updatelicense", Props("licensekey", "not-a-key"));
			Assert.Contains("MSGID_9035A07", output);
			// The same program with a wrong password exits with 1 and prints the exception's name.
			output = Program("Minonex.WinPro.CLI/setconfig", "setconfig.exe", "setconfig", Props("encodingType", "utf-8"), "wrong");
			Assert.StartsWith("1 ", output);
			Assert.Contains("BadUserPasswordException", output);
		}

		// Resellers on the plan "whr" each get a "Default Template"; one of them, signed in as itself, adds
		// sites on its own plans, through HostingWS on its "Default Template" and through 003 on its "wh"
		// (the provider holds one too), and a user comes in on its site's own "Default user template", which
		// each site holds. 003 loads the reseller with its service.
		[Fact]
		public void AResellerAddsSitesOnItsDefaultTemplateAndAUserComesInOnItsSitesWhereOthersHoldTheseNames()
		{
			WithWebHostingPlan(c =>
			{
				HostingClient ws = new HostingClient();
				string[] resellers = { "dt1.test", "dt2.test" };
				foreach (string r in resellers)
					ws.AddReseller(new Reseller { Name = r, ShortName = r, DisplayName = r, TemplateName = "whr", ContactEmail = "a@" + r, FullName = "Admin", UserName = "admin", Password = "Secret123", Email = "a@" + r }, admin, password);
				try
				{
					// A copy of the provider's "wh" with its OUID cleared, added while signed in
					// as the reseller, gives the reseller its own "wh".
					SitePlanInfo plan = c.GetSiteTemplateInfo(new PlanDefKey("wh", "Site"));
					plan.Plan.OUID = null;
					SignIn("admin@dt1.test", "Secret123").AddSiteTemplate(plan);
					// Signed in as the reseller's admin, so "Default Template" is the reseller's
					// own plan.
					ws.AddSite(NewSite("ws.dt1.test", "Default Template"), "admin@dt1.test", "Secret123");
					// Backend is static and its URL is set here, not read from a config.
					Backend.ProvEngine.Url = WebApp.Url + "default.asmx";
					Backend.LogIn("admin@dt1.test", "Secret123", new[] { LoginRole.Reseller });
					// The site is made on plan "wh" while logged in as the reseller, so it uses
					// the reseller's copy.
					new SiteObject("wh", new SiteData { Name = "os.dt1.test", ShortName = "os.dt1.test", DisplayName = "os", ContactEmail = "a@os.dt1.test", EnableServices = true, AdministrativeAccess = true },
						new UserData { UserName = "admin", Password = "Secret123", FullName = "Admin", Email = "a@os.dt1.test", Enabled = true }).Save();
					foreach (string site in new[] { "ws.dt1.test", "os.dt1.test" })
						Assert.Equal("WebHosting", c.GetSiteInfo(new OUKey(site)).Services.Single().VirtualService.ServiceName);
					// The user plan is named on the site that was just added, while other sites
					// hold templates of the same name.
					ws.AddUser(new User { Username = "carol", Password = "Secret123", Template = "Default user template", FirstName = "Carol", Email = "carol@ws.dt1.test", Enabled = true }, "admin@ws.dt1.test", "Secret123");
					Assert.Equal(LoginRole.User, SignIn("carol@ws.dt1.test", "Secret123").Login.role);
					// Back as the administrator, the reseller loads with EnableReseller true.
					Backend.LogIn(admin, password, new[] { LoginRole.Administrator });
					Assert.True(new ResellerObject("dt1.test").EnableReseller);
				}
				finally
				{
					// Logging out in finally keeps the static Backend's login from carrying into
					// later tests.
					Backend.LogOut();
					foreach (string r in resellers) DeleteReseller(c, r);
				}
			});
		}

		// 003 as the ISP gives a loaded reseller a service and takes it away; its edits change the
		// reseller's data and leave what they do not set, and its capacities show what is revoked.
		[Fact]
		public void ClientObjectsChangeALoadedResellersServicesAndEditsKeepWhatTheyDoNotSet()
		{
			WithWebHostingPlan(c =>
			{
				HostingClient ws = new HostingClient();
				ws.AddReseller(new Reseller { Name = "ed.test", ShortName = "ed.test", DisplayName = "ed", TemplateName = "whr", ContactEmail = "a@ed.test", FullName = "Admin", UserName = "admin", Password = "Secret123", Email = "a@ed.test" }, admin, password);
				// Re-reads the reseller from the engine each time it is called.
				Func<ResellerInfo> stored = () => c.GetResellerInfo(new OUKey("ed.test"));
				try
				{
					Backend.ProvEngine.Url = WebApp.Url + "default.asmx";
					Backend.LogIn(admin, password, new[] { LoginRole.Administrator });
					ResellerObject reseller = new ResellerObject("ed.test");
					// Adds the service with empty configs and quotas in "Base Pool"; nothing is
					// stored until Save.
					reseller.AddService("Plain", "1.0", new Hashtable(), new Hashtable(), "Base Pool");
					reseller.Save();
					Assert.Equal(new[] { "Plain", "WebHosting" }, stored().Services.Select(s => s.Service.ServiceName).OrderBy(n => n));
					// A fresh object is loaded before each set of changes so it starts from what
					// is stored.
					reseller = new ResellerObject("ed.test");
					// An unknown service or version throws a plain Exception with this message.
					Assert.Equal("Either Service Name or Service Version is wrong", Assert.Throws<Exception>(() => reseller.RemoveService("nosuch", "1.0")).Message);
					reseller.RemoveService("Plain", "1.0");
					reseller.Save();
					Assert.Equal("WebHosting", stored().Services.Single().Service.ServiceName);

					// One quota made unlimited, 2 revoked from another, a third set to 0 and saved twice.
					c.DelegateCapacity(new PoolData(1), new QuotaGroupData(WebHostingGroup), new OUKey("ed.test"), new[] { new QuotaData { quotaGroupId = WebHostingGroup, quotaTypeId = "2d91be29-ccce-47cd-a620-09bdabce8884", isFinite = false } });
					reseller = new ResellerObject("ed.test");
					// Revoking 2 of the 10 Access DSNs leaves 8.0.
					reseller.RevokeCapacity("WebHosting", "2.0.0", new Hashtable { { "# of Access DSNs", "2" } }, "Base Pool");
					// The lambda reads the variable reseller, so after it is reassigned it reads
					// the newly loaded object.
					Func<string, object> capacity = q => reseller.GetCapacity("WebHosting", "2.0.0", "Base Pool")[q];
					// Unlimited shows as the string "-1", while finite limits are doubles.
					Assert.Equal(new object[] { "-1", 8.0 }, new[] { capacity("# of SQL DSNs"), capacity("# of Access DSNs") });
					reseller.Save();
					reseller.SetCapacity("WebHosting", "2.0.0", new Hashtable { { "# of MyODBC DSNs", "0" } }, "Base Pool");
					reseller.Save();
					// The second Save must not change what the first stored: after reloading, the
					// MyODBC quota is 0.0 and the other two are unchanged.
					reseller.Save();
					reseller = new ResellerObject("ed.test");
					Assert.Equal(new object[] { "-1", 8.0, 0.0 }, new[] { capacity("# of SQL DSNs"), capacity("# of Access DSNs"), capacity("# of MyODBC DSNs") });

					reseller = new ResellerObject("ed.test");
					reseller.EnableReseller = false;
					// Disabling the reseller suspends it.
					reseller.Save();
					reseller = new ResellerObject("ed.test");
					reseller.resellerdata.DisplayName = "ed changed";
					// This save sets only the display name. Suspension, services and
					// administrative access must stay as stored.
					reseller.Save();
					ResellerData data = stored().Reseller;
					Assert.Equal(new object[] { "ed changed", true, true, true }, new object[] { data.DisplayName, data.EnableServices, data.IsSuspended, data.AdministrativeAccess });
				}
				finally
				{
					Backend.LogOut();
					DeleteReseller(c, "ed.test");
				}
			});
		}

		// 003's objects, signed in through Backend.LogIn as the command-line programs are (whose config
		// gives the client's URL; here it is set on the client).
		[Fact]
		public void ClientObjectsMakeChangeAndRemoveResellersSitesAndUsers()
		{
			ProvEngineConn c = SignIn(admin, password);
			Backend.ProvEngine.Url = WebApp.Url + "default.asmx";
			Backend.LogIn(admin, password, new[] { LoginRole.Administrator });
			// A reseller object built from data and its admin user is added to the engine on Save.
			ResellerObject reseller = new ResellerObject(new ResellerData { Name = "or.test", ShortName = "or.test", DisplayName = "or", ContactEmail = "a@or.test", EnableServices = true, AdministrativeAccess = true },
				new UserData { UserName = "admin", Password = "Secret123", FullName = "Admin", Email = "a@or.test", Enabled = true, IsAdmin = true });
			reseller.Save();
			try
			{
				reseller = new ResellerObject("or.test");
				reseller.EnableReseller = false;
				// Setting EnableReseller to false and saving suspends the reseller.
				reseller.Save();
				Assert.True(c.GetResellerInfo(new OUKey("or.test")).Reseller.IsSuspended);
			}
			finally
			{
				// By this point reseller refers to the reloaded object if loading succeeded.
				// RemoveReseller is applied only by the Save that follows.
				reseller.RemoveReseller();
				reseller.Save();
			}
			Assert.Equal("No row matches.", Refusal(() => c.GetResellerInfo(new OUKey("or.test"))));

			// A site object given no plan name, saved while logged in as the administrator.
			new SiteObject(new SiteData { Name = "os.test", ShortName = "os.test", DisplayName = "os", ContactEmail = "a@os.test", EnableServices = true, AdministrativeAccess = true },
				new UserData { UserName = "admin", Password = "Secret123", FullName = "Admin", Email = "a@os.test", Enabled = true }).Save();
			try
			{
				// Users are the site administrator's: the client takes their site from the login's domain.
				Backend.LogIn("admin@os.test", "Secret123", new[] { LoginRole.SiteAdmin });
				// OUID names the site the user belongs to.
				new UserObject(new UserData { UserName = "bob", Password = "Secret123", FullName = "Bob", Email = "bob@os.test", Enabled = true, OUID = new OUKey("os.test") }).Save();
				UserObject user = new UserObject("bob@os.test");
				// The new password must let the user sign in straight away.
				user.ChangeUserPassword("Changed123");
				Assert.Equal(LoginRole.User, SignIn("bob@os.test", "Changed123").Login.role);
				// The provider, whose login has another domain, removes the user named with its own.
				Backend.LogIn(admin, password, new[] { LoginRole.Administrator });
				user = new UserObject("bob@os.test");
				user.RemoveUser();
				user.Save();
				// Once the user is removed, signing in is refused as a bad user or password.
				Assert.Equal("BadUserPasswordException", Refusal(() => SignIn("bob@os.test", "Changed123")));
				SiteObject site = new SiteObject("os.test");
				// All of the site's services are suspended and saved before the site itself is
				// removed and saved.
				site.SuspendAllServices();
				site.Save();
				site.RemoveSite();
				site.Save();
				Assert.Equal("No row matches.", Refusal(() => c.GetSiteInfo(new OUKey("os.test"))));
			}
			finally
			{
				Backend.LogOut();
				// The site is deleted here only if it is still listed, for example when a step
				// above failed before removing it.
				if (c.GetSiteInfoList(null, false).sites.Any(x => x.Site.Name == "os.test")) c.DeleteSite(new OUKey("os.test"), true);
			}
		}
	}
}
