/*
 * Runs the provisioning engine end to end through ProvEngineConn sessions. The static constructor
 * starts the engine service in-process and reads the ISP administrator's credentials from the
 * registry. The tests sign in, create resellers, sites, users, plans, pools, servers and IP
 * scopes, check them by reading them back, and remove them, mostly in finally blocks. Helpers
 * build the shared pieces: Plain quotas, a registered Plain server with the reseller ps.test, and
 * site plans applied through the client's Util by reflection. Refusals are matched by exception
 * message text. WithW3TestService writes a second service straight into the database and registry
 * for one test and deletes it afterwards.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Win32;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ProvEngine.WWP;
using Minonex.ProvEngine;
using Minonex.ResourceManager;
using Minonex.Services.w3svc;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Xunit;

namespace Minonex.Tests
{
	// The engine's provisioning jobs through 004 ProvEngineConn as the ISP administrator, on the
	// database, slapd, registry and installed services (the "Plain" service, run by the default
	// plug-in classes) that scripts/setup makes. Each test removes what it made.
	public class ProvisioningTests
	{
		// The ISP administrator and the "Plain" service setup installs (its quota group and types),
		// shared with the other engine tests.
		internal static readonly string admin, password;
		/// <summary>
		/// IDs of Plain's quota group and its two quota types, used by Quota and
		/// RegisterPlainServer; they must match the rows setup installed.
		/// </summary>
		internal const string PlainGroup = "3f6b1d20-7c4e-4a8b-9e21-5d0a6c7b8e11", PlainInstances = "3f6b1d20-7c4e-4a8b-9e21-5d0a6c7b8e12",
			PlainSpace = "3f6b1d20-7c4e-4a8b-9e21-5d0a6c7b8e13";

		static ProvisioningTests()
		{
			// As a static constructor this runs once, before any test touches admin or password,
			// so the engine is started before the first sign-in.
			new MinonexProvEngineService().Startup(null);
			// AdminUser and AdminPassword are read from the key under LocalMachine named by
			// Constants.SDPKEY.
			RegistryKey k = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY);
			admin = (string)k.GetValue("AdminUser");
			password = (string)k.GetValue("AdminPassword");
		}

		internal static ProvEngineConn SignIn(string user, string pw, string child = null)
		{
			// Each call makes a new connection; a non-null child enters that OU under the user's
			// own login.
			ProvEngineConn conn = new ProvEngineConn();
			conn.SetLoginInfo(user, pw, child, true);
			return conn;
		}

		internal static string Refusal(Action call)
		{
			// ThrowsAny accepts any Exception subclass and fails the test if the call returns
			// normally; the message is returned so callers can match it exactly or by prefix.
			return Assert.ThrowsAny<Exception>(call).Message;
		}

		internal static QuotaData Quota(string type, double limit)
		{
			// A finite limit in Plain's group; for example, Quota(PlainInstances, 5) allows five
			// instances.
			return new QuotaData { quotaGroupId = PlainGroup, quotaTypeId = type, limit = limit, isFinite = true };
		}

		internal static void AddReseller(ProvEngineConn c, string name, params CreateResellerServiceInfo[] services)
		{
			c.AddReseller(new CreateResellerInfo { Reseller = new ResellerData { Name = name, ShortName = name, DisplayName = name, ContactEmail = "a@" + name, EnableServices = true, AdministrativeAccess = true }, Services = services },
				new UserData { UserName = "admin", Password = "Secret123", FullName = "Admin", Email = "a@" + name, Enabled = true, IsAdmin = true });
		}

		// A site is added under the OU signed in to: the administrator enters the reseller (child login).
		internal static void AddSite(string name, string reseller, params VirtualServiceInfo[] services)
		{
			// The reseller's key is the ParentOUID, and the administrator enters the reseller as
			// child; the site's own administrator signs in afterwards as admin@<site>.
			SignIn(admin, password, reseller).AddSite(new SiteInfo(new SiteData { Name = name, ShortName = name, DisplayName = name, ParentOUID = new OUKey(reseller), ContactEmail = "a@" + name, EnableServices = true, AdministrativeAccess = true }, services),
				new UserData { UserName = "admin", Password = "Secret123", FullName = "Site Admin", Email = "a@" + name, Enabled = true });
		}

		static UserKey AddUser(ProvEngineConn site, string name, string siteName)
		{
			return site.AddUser(new UserInfo(new UserData { UserName = name, OUID = new OUKey(siteName), Password = "Secret123", FullName = name, Email = name + "@" + siteName, Enabled = true }));
		}

		// DeleteReseller finds the reseller's sites by its key's ID (ResellerConfigManager.ListSiteData),
		// so the key is given as the control panel has it, with its ID.
		internal static void DeleteReseller(ProvEngineConn c, string name)
		{
			// The key is read back first so that it carries the ID; true asks for the forced
			// delete, which also removes the reseller's sites.
			c.DeleteReseller(c.GetResellerInfo(new OUKey(name)).Reseller.OUID, true);
		}

		internal static ServiceInfo Plain(ProvEngineConn c)
		{
			// Single throws unless exactly one installed service is named Plain.
			return c.GetServiceInfoList().Single(s => s.Service.Name == "Plain");
		}

		internal static ResourceData RegisterPlainServer(ProvEngineConn c, ServiceInfo plain)
		{
			// Registers "vm" in pool 1 with one instance of Plain's first component, empty config
			// and a capacity of 10 instances and 100 space; the reseller below gets 5 and 20 of
			// that.
			return c.RegisterServer(new ResourceData { name = "vm", poolId = 1, quotaGroupId = PlainGroup }, new[] { plain.ServiceComponents[0].ServiceComponentID },
				new[] { new EDictionary() }, new[] { Quota(PlainInstances, 10), Quota(PlainSpace, 100) });
		}

		[Fact]
		public void ResellersAreAddedReadEditedSuspendedAndDeleted()
		{
			ProvEngineConn c = SignIn(admin, password);
			AddReseller(c, "pr1.test");
			AddReseller(c, "pr2.test");
			try
			{
				// Counts only names starting with "pr", so other resellers in the database do not
				// affect the expected 2.
				Assert.Equal(2, c.GetResellerDataList(null).resellers.Count(r => r.Name.StartsWith("pr")));
				ResellerData data = c.GetResellerInfo(new OUKey("pr1.test")).Reseller;
				data.DisplayName = "Edited";
				c.SetResellerData(data.OUID, data);
				Assert.Equal("Edited", c.GetResellerInfo(new OUKey("pr1.test")).Reseller.DisplayName);
				c.SuspendReseller(new OUKey("pr1.test"));
				// A suspended reseller's administrator is refused at sign-in, and resuming lets
				// the same login in as the Reseller role.
				Assert.StartsWith("OUDisabledException", Refusal(() => SignIn("admin@pr1.test", "Secret123")));
				c.ResumeReseller(new OUKey("pr1.test"));
				Assert.Equal(LoginRole.Reseller, SignIn("admin@pr1.test", "Secret123").Login.role);
			}
			finally
			{
				// pr1 gets a plain delete and pr2 a forced one, so both paths run; after both,
				// sign-in and a second delete of pr1 are refused.
				c.DeleteReseller(new OUKey("pr1.test"), false);
				c.DeleteReseller(new OUKey("pr2.test"), true);
			}
			Assert.Equal(0, c.GetResellerDataList(null).resellers.Count(r => r.Name.StartsWith("pr")));
			Assert.Equal("BadUserPasswordException", Refusal(() => SignIn("admin@pr1.test", "Secret123")));
			Assert.Equal("No row matches.", Refusal(() => c.DeleteReseller(new OUKey("pr1.test"), false)));
		}

		// A registered "Plain" server and the reseller "ps.test", who sells the service, for the body.
		internal static void WithPlainReseller(Action<ProvEngineConn, ServiceInfo> body)
		{
			ProvEngineConn c = SignIn(admin, password);
			ServiceInfo plain = Plain(c);
			ResourceData server = RegisterPlainServer(c, plain);
			// The nested finally blocks undo the work in reverse order of creation, and the server
			// is unregistered even when the reseller add or the body throws.
			try
			{
				// Plain is granted from pool 1 with 5 instances and 20 space, inside the server's
				// 10 and 100; PoolsCapacity... reads the 5 back.
				AddReseller(c, "ps.test", new CreateResellerServiceInfo { Service = plain.Service.ServiceID, Pool = new PoolData(1), Quotas = new[] { Quota(PlainInstances, 5), Quota(PlainSpace, 20) },
					ResourceDelegates = new ResourcesToDelegateInfo[0], ServiceComponents = new[] { new CreateResellerServiceComponentInfo { ServiceComponent = plain.ServiceComponents[0].ServiceComponentID, Quotas = new QuotaData[0] } } });
				try { body(c, plain); }
				finally { DeleteReseller(c, "ps.test"); }
			}
			finally
			{
				c.UnregisterServer(server);
			}
		}

		/// <summary>
		/// T picks a site or user plan; the plan holds one service config for Plain with its first
		/// component, both with empty config.
		/// </summary>
		internal static T PlanOf<T>(ServiceInfo plain, string name) where T : PlanDefInfo, new()
		{
			ServicePlanConfigInfo config = new ServicePlanConfigInfo { ServiceComponentPlanConfigs = new[] { new ServiceComponentPlanConfigData { ServiceComponentID = plain.ServiceComponents[0].ServiceComponentID, config = new EDictionary() } } };
			config.ServicePlanConfig.ServiceID = plain.Service.ServiceID;
			config.ServicePlanConfig.config = new EDictionary();
			T plan = new T { ServicePlanConfigs = new[] { config } };
			plan.Plan.Name = name;
			plan.Plan.Enabled = true;
			return plan;
		}

		static object ClientUtil(string method, params object[] args)
		{
			// Util is found by name in the assembly that holds Client.Backend; GetMethod without
			// binding flags finds only a public method, and the null target means the method is
			// static.
			return typeof(Minonex.Client.Backend).Assembly.GetType("Minonex.Client.Util").GetMethod(method).Invoke(null, args);
		}

		// A site plan is applied as 003's SiteObject does, through 003's Util: each of its services,
		// by name and version, with its components, in the default pool.
		internal static VirtualServiceInfo[] Apply(SitePlanInfo plan)
		{
			// Each service config in the plan becomes a VirtualServiceInfo in pool 1 by name and
			// version, and each entry in its ComponentList becomes one of its components.
			return plan.ServicePlanConfigs.Select(p => (VirtualServiceInfo)ClientUtil("CreateVirtualServiceInfo", p.ServicePlanConfig.Name, p.ServicePlanConfig.Version, 1, p.ServicePlanConfig.config,
				p.ComponentList.Select(sc => (VirtualServiceComponentData)ClientUtil("CreateVirtualServiceComponent", p.ServicePlanConfig.Name, p.ServicePlanConfig.Version, sc.ComponentName, sc.ComponentVersion, sc.config)).ToArray())).ToArray();
		}

		[Fact]
		public void ASiteOnAPlanIsAddedReadEditedSuspendedAndDeleted()
		{
			WithPlainReseller((c, plain) =>
			{
				ProvEngineConn reseller = SignIn(admin, password, "ps.test");
				PlanDefKey plan = reseller.AddSiteTemplate(PlanOf<SitePlanInfo>(plain, "web"));
				// The template is read back by its key, and the site is built from it under the
				// reseller.
				AddSite("s.ps.test", "ps.test", Apply(reseller.GetSiteTemplateInfo(plan)));
				SiteInfo site = c.GetSiteInfo(new OUKey("s.ps.test"));
				Assert.Equal("Plain", site.Services.Single().VirtualService.ServiceName);
				Assert.Contains(reseller.GetSiteDataList(null).sites, s => s.Name == "s.ps.test");
				Assert.Equal(LoginRole.SiteAdmin, SignIn("admin@s.ps.test", "Secret123").Login.role);
				SearchObject logged = new SearchObject();
				// Add-site entries are described as the message ID, ";" and the site's name.
				logged.AddComparison("Description", MsgId.ADD_ORG_TO_EVENT_LOG_PARAM + ";s.ps.test");
				Assert.Equal(1, reseller.GetActionLogList(logged).totalCount);

				site.Site.DisplayName = "Edited";
				c.SetSiteData(site.Site.OUID, site.Site);
				Assert.Equal("Edited", c.GetSiteInfo(new OUKey("s.ps.test")).Site.DisplayName);
				c.SuspendSiteServices(new OUKey("s.ps.test"));
				Assert.False(c.GetSiteInfo(new OUKey("s.ps.test")).Services.Single().VirtualService.Status);
				c.ResumeSiteServices(new OUKey("s.ps.test"));
				Assert.True(c.GetSiteInfo(new OUKey("s.ps.test")).Services.Single().VirtualService.Status);
				// A refresh asks the site's plug-ins to refresh (Plain's have nothing to) and is logged under the site's name.
				SearchObject refreshed = new SearchObject();
				refreshed.AddComparison("Description", "MSGID_3B003084;s.ps.test");
				// Comparing against a count taken first keeps rows already in the log from
				// affecting the check.
				int before = c.GetActionLogList(refreshed).totalCount;
				c.RefreshSiteInfo(new OUKey("s.ps.test"));
				Assert.Equal(before + 1, c.GetActionLogList(refreshed).totalCount);

				// A second site with an existing name is refused.
				Assert.StartsWith("OrgAlreadyExistsException", Refusal(() => AddSite("s.ps.test", "ps.test")));
				// A refused call's row keeps the refusal (the engine's log thread writes it).
				SearchObject refused = new SearchObject();
				// Like patterns match any reseller-level row whose exception text names
				// ResellerAlreadyExistsException.
				refused.AddComparison(new Comparison("Description", CompareType.Like, "%;ps.test"));
				refused.AddComparison(new Comparison("Exception", CompareType.Like, "%ResellerAlreadyExistsException%"));
				int count = c.GetActionLogList(refused).totalCount;
				Assert.StartsWith("ResellerAlreadyExistsException", Refusal(() => AddReseller(c, "ps.test")));
				// The row is written by another thread, so this polls up to 50 times at 200 ms (10
				// s) for the count to move.
				for (int i = 0; i < 50 && c.GetActionLogList(refused).totalCount == count; i++) System.Threading.Thread.Sleep(200);
				Assert.Equal(count + 1, c.GetActionLogList(refused).totalCount);
				// An unknown reseller can't be entered: the engine's host answers InternalErrorException.
				Assert.StartsWith("InternalErrorException", Refusal(() => AddSite("s2.ps.test", "nosuch.test")));
				// A plain, non-forced delete; afterwards the site is gone from the reseller's list
				// and its administrator can't sign in.
				c.DeleteSite(new OUKey("s.ps.test"), false);
				Assert.DoesNotContain(reseller.GetSiteDataList(null).sites, s => s.Name == "s.ps.test");
				Assert.Equal("BadUserPasswordException", Refusal(() => SignIn("admin@s.ps.test", "Secret123")));
			});
		}

		[Fact]
		public void ASitesAndAUsersServicesAreAddedUpdatedAndRemoved()
		{
			WithPlainReseller((c, plain) =>
			{
				// The site starts with no services; they are added from a plan below.
				AddSite("s.ps.test", "ps.test");
				// The key with its ID, as the control panel has it (ImportUsers marks the site busy by key ID).
				OUKey key = c.GetSiteInfo(new OUKey("s.ps.test")).Site.OUID;
				ProvEngineConn reseller = SignIn(admin, password, "ps.test");
				c.SiteAddServices(key, Apply(reseller.GetSiteTemplateInfo(reseller.AddSiteTemplate(PlanOf<SitePlanInfo>(plain, "web")))));
				VirtualServiceInfo service = c.GetSiteInfo(key).Services.Single();
				// Updating with the service exactly as read back succeeds, while adding the same
				// service again is refused.
				c.SiteUpdateServices(key, new[] { service });
				Assert.StartsWith("ServiceProvisionErrorException", Refusal(() => c.SiteAddServices(key, new[] { service })));

				// A user plan is applied to the users a CSV line names it for.
				ProvEngineConn site = SignIn(admin, password, "s.ps.test");
				site.AddUserTemplate(PlanOf<UserPlanInfo>(plain, "mail"));
				// u1's third field names the user plan "mail", so only u1 gets Plain; u2's line
				// gives only a name and password, and u2 is given Plain by hand further on.
				site.ImportUsers(new[] { "u1,Secret123,mail,U,,One,,u1@s.ps.test", "u2,Secret123" }, key);
				Assert.Equal("Plain", site.GetUserInfo(new UserKey("u1@s.ps.test")).Services.Single().User.ServiceName);

				// A service and a component are suspended with their users and resumed; a suspended
				// component and a plug-in method that is not marked [SvcMethod] are refused.
				c.SuspendVirtualService(service.VirtualService.VirtualServiceID);
				Assert.False(c.GetSiteInfo(key).Services.Single().VirtualService.Status);
				c.ResumeVirtualService(service.VirtualService.VirtualServiceID);
				VirtualServiceComponentKey vsc = service.VirtualServiceComponents[0].VirtualServiceComponentID;
				c.SuspendVirtualServiceComponent(vsc);
				// While the component is suspended, the suspension is reported first; once it is
				// resumed, the same call fails because Start is not a known service method.
				Assert.StartsWith("ServiceComponentDisabledException", Refusal(() => c.InvokeSvcMethodOnSite(vsc, "Start", new object[0])));
				c.ResumeVirtualServiceComponent(vsc);
				Assert.Equal("UnknownSvcMethodException: Start", Refusal(() => c.InvokeSvcMethodOnSite(vsc, "Start", new object[0])));
				UserKey u2 = new UserKey("u2@s.ps.test");
				VirtualServiceComponentData component = service.VirtualServiceComponents[0];
				// u2's service is built against the site's virtual service and its first
				// component, with empty configs.
				site.UserAddServices(u2, new[] { new VirtualServiceUserInfo(new VirtualServiceUserData { ServiceID = new ServiceKey("Plain", "1.0"), ServiceName = "Plain", ServiceVersion = "1.0", VirtualServiceID = service.VirtualService.VirtualServiceID, config = new EDictionary() },
					new[] { new VirtualServiceComponentUserData { VirtualServiceComponentID = component.VirtualServiceComponentID, config = new EDictionary() } }) });
				VirtualServiceUserInfo[] userServices = site.GetUserInfo(u2).Services;
				site.UserUpdateServices(u2, userServices);
				Assert.Equal("UnknownSvcMethodException: Start", Refusal(() => site.InvokeSvcMethodOnVirtualServiceComponentUser(userServices[0].Components[0].VirtualServiceComponentUserID, "Start", new object[0])));
				site.UserRemoveServices(u2, new[] { userServices.Single().User.VirtualServiceUserID });
				Assert.Empty(site.GetUserInfo(u2).Services);

				// Removing the site's service also empties u1's services and the "mail" plan's
				// service configs, as the next three asserts check.
				c.SiteRemoveServices(key, new[] { service.VirtualService.VirtualServiceID }, true);
				Assert.Empty(c.GetSiteInfo(key).Services);
				Assert.Empty(site.GetUserInfo(new UserKey("u1@s.ps.test")).Services);
				Assert.Empty(site.GetUserTemplateInfoList(null).plans.Single(p => p.Plan.Name == "mail").ServicePlanConfigs);
			});
		}

		// The reseller signed in as itself adds a site and then a service to it; a failed add (its
		// name is the reseller's) leaves nothing behind, so the add then succeeds under another name.
		[Fact]
		public void AResellerSignedInAsItselfAddsASiteAndAServiceToItAndAFailedAddLeavesNothing()
		{
			WithPlainReseller((c, plain) =>
			{
				// Signs in as the reseller itself, with no child login.
				ProvEngineConn reseller = SignIn("admin@ps.test", "Secret123");
				// Only Name changes between calls; the ShortName is always "r.ps.test".
				Func<string, SiteInfo> site = name => new SiteInfo(new SiteData { Name = name, ShortName = "r.ps.test", DisplayName = "r", ContactEmail = "a@r.ps.test", EnableServices = true, AdministrativeAccess = true });
				UserData siteAdmin = new UserData { UserName = "admin", Password = "Secret123", FullName = "Site Admin", Email = "a@r.ps.test", Enabled = true };
				Assert.Equal("DuplicateOrgException: ps.test", Refusal(() => reseller.AddSite(site("ps.test"), siteAdmin)));
				// The same site data that failed under "ps.test" is accepted under a new name,
				// which shows the failed add left nothing behind.
				reseller.AddSite(site("r.ps.test"), siteAdmin);
				reseller.SiteAddServices(new OUKey("r.ps.test"), Apply(reseller.GetSiteTemplateInfo(reseller.AddSiteTemplate(PlanOf<SitePlanInfo>(plain, "web")))));
				Assert.Equal("Plain", c.GetSiteInfo(new OUKey("r.ps.test")).Services.Single().VirtualService.ServiceName);
			});
		}

		// A force delete of a reseller named by name removes its sites; a site's administrator reaching
		// another site is refused.
		[Fact]
		public void AForceDeleteByNameRemovesTheSitesAndASiteAdministratorIsRefusedAnotherSite()
		{
			WithPlainReseller((c, plain) =>
			{
				// The template is added and read in two separate administrator sessions, both
				// entering ps.test.
				AddSite("s.ps.test", "ps.test", Apply(SignIn(admin, password, "ps.test").GetSiteTemplateInfo(SignIn(admin, password, "ps.test").AddSiteTemplate(PlanOf<SitePlanInfo>(plain, "web")))));
				AddReseller(c, "fd.test");
				AddSite("s.fd.test", "fd.test");
				// The administrator of a site under another reseller tries to reach s.ps.test.
				ProvEngineConn other = SignIn("admin@s.fd.test", "Secret123");
				VirtualServiceComponentKey vsc = c.GetSiteInfo(new OUKey("s.ps.test")).Services.Single().VirtualServiceComponents[0].VirtualServiceComponentID;
				Assert.StartsWith("OrgAccessForbiddenException", Refusal(() => other.InvokeSvcMethodOnSite(vsc, "Start", new object[0])));
				Assert.StartsWith("OrgAccessForbiddenException", Refusal(() => other.GetSiteInfo(new OUKey("s.ps.test"))));
				// The key has only the name, and the forced delete still removes s.fd.test.
				c.DeleteReseller(new OUKey("fd.test"), true);
				Assert.Equal("No row matches.", Refusal(() => c.GetSiteInfo(new OUKey("s.fd.test"))));
			});
		}

		// A service "W3Test", installed as scripts/setup installs Plain (on Plain's quota group and
		// types), whose site plug-in reads 031's W3SvcConfig: no back end that is built and reaches
		// a site holds a configuration with access levels, so this plug-in is the test's own
		// (W3TestVirtualService below); what the body leaves is removed.
		static void WithW3TestService(Action<ServiceComponentKey> body)
		{
			// Opens the WVH database directly, outside the engine.
			using (DBManager db = new DBManager(MinonexProvengine.sqlserver, Constants.WVHDB))
			{
				db.connect();
				// Plain's component row supplies the quota group and instance quota type that
				// W3Test reuses.
				Hashtable plain = db.singleSelect("ServiceComponent", new[] { "ServiceComponentID", "QuotaGroupID", "InstanceQuotaTypeID" }, new object[] { "Name", "Plain" });
				DBManager.SaveInsert service = new DBManager.SaveInsert("Service", new Hashtable { { "Name", "W3Test" }, { "Version", "1.0" }, { "DisplayName", "W3Test" }, { "DisplayVersion", "1.0" } });
				// After the batch runs, the new row's ID is read from the insert's var and used in
				// the rows that depend on it.
				db.ExecuteBatch(service);
				object sid = service.var.Var;
				DBManager.SaveInsert component = new DBManager.SaveInsert("ServiceComponent", new Hashtable { { "ServiceID", sid }, { "Name", "W3Test" }, { "Version", "1.0" }, { "DisplayName", "W3Test" },
					{ "DisplayVersion", "1.0" }, { "IsStartable", true }, { "IsMandatory", true }, { "QuotaGroupID", plain["QuotaGroupID"] }, { "InstanceQuotaTypeID", plain["InstanceQuotaTypeID"] } });
				db.ExecuteBatch(component);
				object cid = component.var.Var;
				db.ExecuteBatch(new DBManager.Insert("ServiceQuota", new Hashtable { { "ServiceID", sid }, { "QuotaGroupID", plain["QuotaGroupID"] } }));
				// Copies each quota type linked to Plain's component onto the new component.
				foreach (Hashtable t in db.select("ServiceComponentTypeQuotaType", new[] { "QuotaTypeID" }, new object[] { "ServiceComponentID", plain["ServiceComponentID"] }))
					db.ExecuteBatch(new DBManager.Insert("ServiceComponentTypeQuotaType", new Hashtable { { "ServiceComponentID", cid }, { "QuotaTypeID", t["QuotaTypeID"] } }));
				// Grants the service to the OU with ID 1, and its component below.
				DBManager.SaveInsert grant = new DBManager.SaveInsert("ResellerService", new Hashtable { { "OUID", 1 }, { "ServiceID", sid } });
				db.ExecuteBatch(grant);
				db.ExecuteBatch(new DBManager.Insert("ResellerServiceComponent", new Hashtable { { "ResellerServiceID", grant.var.Var }, { "ServiceComponentID", cid }, { "IsMandatory", true }, { "QuotaGroupID", plain["QuotaGroupID"] } }));
				// Both the service and component keys point to this test assembly, with the
				// handler "Minonex.Tests.W3Test".
				foreach (string key in new[] { Constants.SVCKEY, Constants.SVCCOMPKEY })
					using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key + @"\W3Test\backend"))
					{
						k.SetValue("assembly", typeof(W3TestVirtualService).Assembly.Location);
						k.SetValue("handler", "Minonex.Tests.W3Test");
					}
				// Convert.ToInt32 turns the inserted ID, held as object, into the key's int.
				try { body(new ServiceComponentKey(Convert.ToInt32(cid))); }
				finally
				{
					// false lets DeleteSubKeyTree pass over a missing key; the rows are then
					// deleted child tables first, with Service last.
					foreach (string key in new[] { Constants.SVCKEY, Constants.SVCCOMPKEY })
						Registry.LocalMachine.DeleteSubKeyTree(key + @"\W3Test", false);
					db.delete("ResellerServiceComponent", new object[] { "ServiceComponentID", cid });
					db.delete("ResellerService", new object[] { "ServiceID", sid });
					db.delete("ServiceComponentTypeQuotaType", new object[] { "ServiceComponentID", cid });
					db.delete("ServiceQuota", new object[] { "ServiceID", sid });
					db.delete("ServiceComponent", new object[] { "ServiceComponentID", cid });
					db.delete("Service", new object[] { "ServiceID", sid });
				}
			}
		}

		[Fact]
		public void ASitesAdministratorChangesWhatItsServiceMarksOUModifiableAndItsParentsAlsoWhatIsParentModifiable()
		{
			WithW3TestService(component =>
			{
				ProvEngineConn c = SignIn(admin, password);
				// The server carries the W3Test component with Plain's capacity of 10 instances
				// and 100 space.
				ResourceData server = c.RegisterServer(new ResourceData { name = "w3", poolId = 1, quotaGroupId = PlainGroup }, new[] { component }, new[] { new EDictionary() },
					new[] { Quota(PlainInstances, 10), Quota(PlainSpace, 100) });
				try
				{
					ServiceKey w3 = new ServiceKey("W3Test", "1.0");
					AddReseller(c, "pw.test", new CreateResellerServiceInfo { Service = w3, Pool = new PoolData(1), Quotas = new[] { Quota(PlainInstances, 5), Quota(PlainSpace, 20) },
						ResourceDelegates = new ResourcesToDelegateInfo[0], ServiceComponents = new[] { new CreateResellerServiceComponentInfo { ServiceComponent = component, Quotas = new QuotaData[0] } } });
					try
					{
						EDictionary config = new EDictionary();
						// The site starts with SSI true and LogType "a".
						config["SSI"] = true;
						config["LogType"] = "a";
						AddSite("s.pw.test", "pw.test", new VirtualServiceInfo(new VirtualServiceData { ServiceID = w3, PoolID = 1, config = config },
							new[] { new VirtualServiceComponentData { ServiceComponentID = component, config = new EDictionary() } }));
						OUKey key = c.GetSiteInfo(new OUKey("s.pw.test")).Site.OUID;
						// Edits SSI and LogType through the given session, then reads the result
						// back as the administrator.
						Func<ProvEngineConn, bool, string, EDictionary> change = (conn, ssi, logType) =>
						{
							VirtualServiceInfo service = conn.GetSiteInfo(key).Services.Single();
							service.VirtualService.config["SSI"] = ssi;
							service.VirtualService.config["LogType"] = logType;
							conn.SiteUpdateServices(key, new[] { service });
							return c.GetSiteInfo(key).Services.Single().VirtualService.config;
						};
						// The site administrator asked for SSI false and LogType "b", but only
						// LogType changed: SSI stays true.
						EDictionary bySite = change(SignIn("admin@s.pw.test", "Secret123"), false, "b");
						Assert.Equal(new object[] { true, "b" }, new[] { bySite["SSI"], bySite["LogType"] });
						// The site's parents change both: its reseller here.
						EDictionary byParent = change(SignIn("admin@pw.test", "Secret123"), false, "c");
						Assert.Equal(new object[] { false, "c" }, new[] { byParent["SSI"], byParent["LogType"] });
					}
					finally { DeleteReseller(c, "pw.test"); }
				}
				finally { c.UnregisterServer(server); }
			});
		}

		[Fact]
		public void UsersAreAddedReadEditedSuspendedImportedAndDeleted()
		{
			ProvEngineConn c = SignIn(admin, password);
			AddReseller(c, "pu.test");
			try
			{
				AddSite("s.pu.test", "pu.test");
				ProvEngineConn site = SignIn(admin, password, "s.pu.test");
				AddUser(site, "u1", "s.pu.test");
				AddUser(site, "u2", "s.pu.test");
				// Three users: the site's administrator plus u1 and u2.
				Assert.Equal(3, site.GetUserInfoList(null, false).totalcount);

				UserData user = site.GetUserInfo(new UserKey("u1@s.pu.test")).User;
				user.FullName = "Edited";
				// With Password null, SetUserData keeps the old password; the change from
				// Secret123 below shows it.
				user.Password = null;
				site.SetUserData(user, null);
				Assert.Equal("Edited", site.GetUserInfo(new UserKey("u1@s.pu.test")).User.FullName);

				site.ChangeUserPassword(new UserKey("u1@s.pu.test"), "Secret123", "Other456");
				Assert.Equal(LoginRole.User, SignIn("u1@s.pu.test", "Other456").Login.role);
				Assert.Equal("BadUserPasswordException", Refusal(() => SignIn("u1@s.pu.test", "Secret123")));

				site.SuspendUser(new UserKey("u2@s.pu.test"));
				Assert.Equal("UserLoginDisabledException", Refusal(() => SignIn("u2@s.pu.test", "Secret123")));
				site.ResumeUser(new UserKey("u2@s.pu.test"));
				SignIn("u2@s.pu.test", "Secret123");

				// Only u3 is added: the count goes from 3 to 4, and the "no password" line adds no
				// user.
				site.ImportUsers(new[] { "u3,Secret123,,U,,Three,,u3@s.pu.test", "no password" }, site.GetSiteInfo(new OUKey("s.pu.test")).Site.OUID);
				Assert.Equal(4, site.GetUserInfoList(null, false).totalcount);

				// A non-forced delete of u2 brings the count back to 3.
				site.DeleteUser(new UserKey("u2@s.pu.test"), false);
				Assert.Equal(3, site.GetUserInfoList(null, false).totalcount);
				Assert.Equal("BadUserPasswordException", Refusal(() => SignIn("u2@s.pu.test", "Secret123")));
			}
			finally
			{
				DeleteReseller(c, "pu.test");
			}
		}

		[Fact]
		public void PlansAreAddedReadEditedAndDeleted()
		{
			ProvEngineConn c = SignIn(admin, password);
			// A plan with no service configs is enough for its own add, read, edit and delete.
			SitePlanInfo sitePlan = new SitePlanInfo { ServicePlanConfigs = new ServicePlanConfigInfo[0] };
			sitePlan.Plan.Name = "basic";
			sitePlan.Plan.Enabled = true;
			PlanDefKey key = c.AddSiteTemplate(sitePlan);
			try
			{
				sitePlan = c.GetSiteTemplateInfo(key);
				sitePlan.Plan.Description = "Edited";
				c.SetSiteTemplateInfo(sitePlan);
				Assert.Equal("Edited", c.GetSiteTemplateInfo(key).Plan.Description);
				Assert.Contains(c.GetSiteTemplateInfoList(null).plans, p => p.Plan.Name == "basic");
			}
			finally
			{
				c.DeleteSiteTemplate(key);
			}
			Assert.DoesNotContain(c.GetSiteTemplateInfoList(null).plans, p => p.Plan.Name == "basic");

			ResellerPlanInfo resellerPlan = new ResellerPlanInfo { ServicePlanConfigs = new ServicePlanConfigInfo[0] };
			resellerPlan.Plan.Name = "rbasic";
			key = c.AddResellerTemplate(resellerPlan);
			Assert.Equal("rbasic", c.GetResellerTemplateInfo(key).Plan.Name);
			c.DeleteResellerTemplate(key);

			AddReseller(c, "pp.test");
			try
			{
				AddSite("s.pp.test", "pp.test");
				ProvEngineConn site = SignIn(admin, password, "s.pp.test");
				UserPlanInfo userPlan = new UserPlanInfo { ServicePlanConfigs = new ServicePlanConfigInfo[0] };
				userPlan.Plan.Name = "ubasic";
				key = site.AddUserTemplate(userPlan);
				Assert.Contains(site.GetUserTemplateInfoList(null).plans, p => p.Plan.Name == "ubasic");
				site.DeleteUserTemplate(key);
				Assert.DoesNotContain(site.GetUserTemplateInfoList(null).plans, p => p.Plan.Name == "ubasic");
			}
			finally
			{
				DeleteReseller(c, "pp.test");
			}
		}

		[Fact]
		public void InstalledServicesRunOnARegisteredServer()
		{
			ProvEngineConn c = SignIn(admin, password);
			// MSDE's instance (041) checks SQL Server's Windows service on the server it is registered
			// with; Mono has no ServiceController, so the registration ends there and is rolled back.
			ServiceInfo msde = c.GetServiceInfoList().Single(s => s.Service.Name == "MSDE");
			// The quota group given here differs from Plain's; the call fails with the
			// not-implemented message.
			Assert.Equal("The method or operation is not implemented.", Refusal(() => c.RegisterServer(new ResourceData { name = "sql", poolId = 1, quotaGroupId = "3f6b1d20-7c4e-4a8b-9e21-5d0a6c7b8e01" },
				new[] { msde.ServiceComponents[0].ServiceComponentID }, new[] { new EDictionary() }, new QuotaData[0])));
			ServiceInfo plain = Plain(c);
			ServiceComponentKey component = plain.ServiceComponents[0].ServiceComponentID;
			ResourceData server = RegisterPlainServer(c, plain);
			try
			{
				// Once registered, the server is listed among the resources in Plain's group and
				// pool 1 that can be delegated.
				Assert.Contains(c.ListDelegatableResources(null, new QuotaGroupData(PlainGroup), new PoolData(1)).items, r => r.id == server.id);
				Assert.Equal(component.ID, c.GetServiceComponentInstanceList(server).Single().ServiceComponentID.ID);
				// Stopping and then starting the instance must both return normally.
				c.StopServiceComponentInstance(server, component);
				c.StartServiceComponentInstance(server, component);
				Assert.Equal("UnknownSvcMethodException: Start", Refusal(() => c.InvokeSvcMethodOnServer(server, component, "Start", new object[0])));
			}
			finally
			{
				c.UnregisterServer(server);
			}
			Assert.DoesNotContain(c.ListDelegatableResources(null, new QuotaGroupData(PlainGroup), new PoolData(1)).items, r => r.id == server.id);
		}

		[Fact]
		public void PoolsCapacityAndServersAreAddedAndDelegatedToAReseller()
		{
			ProvEngineConn c = SignIn(admin, password);
			// AddPool returns the pool with its new ID, which later lookups use.
			PoolData pool = c.AddPool(new PoolData { name = "extra" });
			pool.name = "extra2";
			c.UpdatePool(pool);
			Assert.Equal("extra2", c.GetPool(new PoolData(pool.id)).name);
			c.DeletePool(pool);
			Assert.DoesNotContain(c.ListPools(null).items, p => p.id == pool.id);

			WithPlainReseller((isp, plain) =>
			{
				OUKey reseller = c.GetResellerInfo(new OUKey("ps.test")).Reseller.OUID;
				// Reads the reseller's instance limit in pool 1; it starts at the 5 granted by
				// WithPlainReseller.
				Func<double> instances = () => c.GetResellerCapacity(reseller, new PoolData(1)).Single().Quotas.Single(q => q.quotaTypeId == PlainInstances).limit;
				Assert.Equal(5, instances());
				// Delegating one more instance makes it 5 + 1 = 6, and undelegating the same
				// amount brings it back to 5.
				CapacityData more = c.DelegateCapacity(new PoolData(1), new QuotaGroupData(PlainGroup), reseller, new[] { Quota(PlainInstances, 1) });
				Assert.Equal(6, instances());
				c.UndelegateCapacity(more, new[] { Quota(PlainInstances, 1) });
				Assert.Equal(5, instances());

				ResourceData server = c.ListResourcesInPool(null, new PoolData(1), false, false, false).items.Single(r => r.Resource.name == "vm").Resource;
				// Undelegating a server that was never delegated is refused.
				Assert.Equal("OperationForbiddenException", Refusal(() => c.UndelegateResource(server)));
				// The delegated server is the only resource the reseller owns, and it is gone
				// again after undelegation.
				ResourceData dedicated = c.DelegateResource(server, reseller);
				Assert.Equal(dedicated.id, c.ListOUResources(null, reseller, false, false, false).items.Single().Resource.id);
				c.UndelegateResource(dedicated);
				Assert.Empty(c.ListOUResources(null, reseller, false, false, false).items);
			});
		}

		[Fact]
		public void IPAddressesAreAllocatedReleasedReservedAndDeleted()
		{
			ProvEngineConn c = SignIn(admin, password);
			c.AddScope(new ScopeInfo { scope = new ScopeData { Name = "loopback", SubnetMaskIPAddress = "255.255.255.255", StartIPAddress = "127.0.0.1", EndIPAddress = "127.0.0.1" } }, true, true);
			ScopeKey scope = new ScopeKey(c.GetScopeInfoList(null, false).scopes.Single(s => s.scope.Name == "loopback").scope.ID);
			try
			{
				// The only address goes to "s.test", so a second allocation finds none free.
				Assert.Equal("s.test", c.AllocateIP("255.255.255.255", "127.0.0.1", "s.test").Description);
				Assert.StartsWith("No free IP address", Refusal(() => c.AllocateIP("255.255.255.255", "127.0.0.1", "other")));
				c.ReleaseIP("127.0.0.1");
				// Once released and then reserved, the address still can't be allocated.
				c.ReserveIPAddresses(new[] { "127.0.0.1" }, "kept");
				Assert.StartsWith("No free IP address", Refusal(() => c.AllocateIP("255.255.255.255", "127.0.0.1", "other")));
				c.UnReserveIPAddresses(new[] { "127.0.0.1" }, "kept");
				c.DeleteIPs(new[] { "127.0.0.1" });
				// After the address is deleted, the scope holds 0 addresses.
				Assert.Equal(0, c.GetScopeInfoArray(scope).Single().scope.TotalIPAddresses);
			}
			finally
			{
				c.DeleteScope(scope);
			}
		}
	}

	/// <summary>The site plug-in of the test's service "W3Test": a virtual service whose configuration is 031's W3SvcConfig.</summary>
	public class W3TestVirtualService : VirtualService
	{
		/// <summary>
		/// Stays null until something assigns it.
		/// </summary>
		internal W3SvcConfig config = null;

		/// <summary>
		/// Passes every argument unchanged to the base VirtualService.
		/// </summary>
		public W3TestVirtualService(VirtualServiceInfo info, SiteData site, VSCInstantiator instantiator) : base(info, site, instantiator) {}
	}
}
