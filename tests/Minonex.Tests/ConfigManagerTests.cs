/*
 * Each test gets a reseller OU with a site OU beneath it, inserted by an ISP manager in the
 * constructor, so the fixed names such as cmt-site are fresh every time. Managers come from
 * ConfigManager.New with two role and name pairs. The tests check which manager class comes back,
 * which OU it works on and which UpdateMode or exception its access checks give for other OUs and
 * users.
 */
using System;
using System.Collections;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ProvEngine;
using Minonex.WVH;
using Xunit;

namespace Minonex.Tests
{
	/// <summary>
	/// The engine's ConfigManagers on the configuration database scripts/setup creates (the ISP's OU
	/// is named after this machine). Each test works inside a transaction that is rolled back.
	/// </summary>
	public class ConfigManagerTests : IDisposable
	{
		readonly DBManager db = new DBManager(Environment.MachineName, Constants.WVHDB);
		readonly ISPConfigManager isp;
		readonly int reseller, site;

		public ConfigManagerTests()
		{
			db.connect();
			// The transaction starts before any insert, including those made by the ISP manager
			// below, so the rollback in Dispose takes them all away.
			db.beginTransaction();
			// The cast holds only if New returns an ISPConfigManager for the ISP role.
			isp = (ISPConfigManager)ConfigManager.New(db, LoginRole.ISP, Environment.MachineName, LoginRole.ISP, Environment.MachineName);
			// The reseller hangs under OU 1, which the reseller's manager later finds forbidden to
			// it.
			reseller = AddOU(new ResellerData(), "cmt-reseller", "Reseller", 1);
			site = AddOU(new SiteData(), "cmt-site", "Site", reseller);
		}

		public void Dispose()
		{
			// Rolling back before disposing the connection discards every row the test and the
			// constructor wrote.
			db.rollbackTransaction();
			db.Dispose();
		}

		int AddOU(OUData ou, string name, string type, int parent)
		{
			// All three names are set alike, so a lookup such as new OUKey("cmt-site") finds the
			// OU whichever of them it uses.
			ou.Name = ou.ShortName = ou.DisplayName = name;
			ou.Type = type;
			ou.ParentOUID = new OUKey(parent);
			return isp.insertData(ou);
		}

		UserKey AddUser(string name)
		{
			UserData user = new UserData();
			user.UserName = name;
			user.OUID = new OUKey(site);
			isp.insertData(user);
			// The ID is read from the data object, not from insertData's return, so the insert
			// must fill UserID in.
			return user.UserID;
		}

		[Fact]
		public void AServiceIsWrittenThroughItsTablesColumnsAndFoundByItsNames()
		{
			ServiceData service = new ServiceData();
			service.Name = "cmt-svc";
			service.Version = "1";
			service.DisplayName = "CMT";
			service.ServiceStatus = true;
			service.ConflictingList = new[] { "other" };
			ServiceComponentData component = new ServiceComponentData();
			component.Name = "cmt-comp";
			component.Version = "2";
			component.ServiceDisplayName = "only in the view";
			component.config = new EDictionary();
			component.config["Port"] = 8080;

			// AddService both returns the new ID and fills ServiceID in the data passed to it, as
			// the next assertion checks.
			int id = isp.AddService(new ServiceInfo(service, new[] { component }));

			Assert.Equal(id, service.ServiceID.ID);
			Assert.Equal(component.ServiceComponentID.ID, isp.getID(new ServiceComponentKey("cmt-comp", "2", "cmt-svc", "1")));
			ServiceInfo info = isp.GetService(new ServiceKey("cmt-svc", "1"));
			Assert.Equal("CMT", info.Service.DisplayName);
			// The component's own "only in the view" is not what comes back; the read gives the
			// service's display name.
			Assert.Equal("CMT", info.ServiceComponents[0].ServiceDisplayName);
			Assert.Equal(8080, info.ServiceComponents[0].config["Port"]);
			Assert.Empty(info.QuotaGroups);
		}

		[Fact]
		public void TheManagerFollowsTheRealRoleAndMeasuresAccessFromTheRealOU()
		{
			UserKey me = AddUser("me@cmt-site"), other = AddUser("other@cmt-site");

			// A reseller acting for its site: a reseller's manager working on the site.
			ConfigManager cm = ConfigManager.New(db, LoginRole.Reseller, "cmt-site", LoginRole.SiteAdmin, "cmt-reseller");
			Assert.IsType<ResellerConfigManager>(cm);
			Assert.Equal(site, cm.GetOUID().ID);
			Assert.Equal(reseller, cm.RealOUID);
			// The site is reached by name and is a child of the reseller, hence CHILD.
			Assert.Equal(UpdateMode.CHILD, cm.AccessMode(new OUKey("cmt-site")));
			Assert.Throws<OrgAccessForbiddenException>(() => cm.AccessMode(new OUKey(1)));

			// A user sees the other users of its site only to read them, and no other OU.
			UpdateMode mode;
			cm = ConfigManager.New(db, LoginRole.User, "me@cmt-site", LoginRole.User, "cmt-site");
			Assert.IsType<UserConfigManager>(cm);
			Assert.Equal("me@cmt-site", cm.LoadUserInfo(me, out mode).User.UserName);
			// The user's own record is writable, another user's in the same site only readable.
			Assert.Equal(UpdateMode.write, mode);
			cm.LoadUserInfo(other, out mode);
			Assert.Equal(UpdateMode.Read, mode);
			Assert.Throws<OrgAccessForbiddenException>(() => cm.AccessMode(new OUKey(reseller)));
		}

		[Fact]
		public void SettingsAreReplacedAndBrandingAppliesBelowTheOUThatUploadedIt()
		{
			ConfigManager resellerCM = ConfigManager.New(db, LoginRole.Reseller, "cmt-reseller", LoginRole.Reseller, "cmt-reseller");
			ConfigManager siteCM = ConfigManager.New(db, LoginRole.SiteAdmin, "cmt-site", LoginRole.SiteAdmin, "cmt-site");

			resellerCM.SetConfigData(new OUKey(site), "Settings", "None", new Hashtable { { "alerts", "a@cmt" }, { "x", 1 } });
			// The second write replaces the whole table for the site, so "x" from the first is
			// gone afterwards.
			resellerCM.SetConfigData(new OUKey(site), "Settings", "None", new Hashtable { { "alerts", "b@cmt" } });
			EDictionary settings = siteCM.GetConfigData("Settings", "None");
			Assert.Equal("b@cmt", settings["alerts"]);
			Assert.False(settings.ContainsKey("x"));
			// A key pair with nothing stored throws rather than giving an empty dictionary.
			Assert.Throws<DBNoMatchException>(() => siteCM.GetConfigData("Settings", "Other"));

			// The reseller's logo applies to its site, which has none of its own to download.
			resellerCM.UpdateBrandingFile("logo.gif", 1, "OrganizationLogo", new byte[] { 1, 2, 3 });
			// Reading finds the reseller's blob from the site, while downloading looks only at the
			// site's own.
			Assert.Equal(new byte[] { 1, 2, 3 }, siteCM.ReadBrandingBlob("OrganizationLogo"));
			Assert.Throws<DBNoMatchException>(() => siteCM.DownloadBrandingBlob("OrganizationLogo"));
			// With 0 as the second argument the logo no longer reads for the site.
			resellerCM.UpdateBrandingFile("logo.gif", 0, "OrganizationLogo", new byte[] { 1 });
			Assert.Throws<DBNoMatchException>(() => siteCM.ReadBrandingBlob("OrganizationLogo"));
		}

		// The plans' jobs are tested through the engine (ProvisioningTests); here the rule that only
		// the OU that owns a plan removes it.
		[Fact]
		public void APlanIsRemovedOnlyByItsOwner()
		{
			ResellerConfigManager rcm = (ResellerConfigManager)ConfigManager.New(db, LoginRole.Reseller, "cmt-reseller", LoginRole.Reseller, "cmt-reseller");
			SitePlanInfo plan = new SitePlanInfo();
			plan.SitePlan.Name = "cmt-plan";
			plan.ServicePlanConfigs = new ServicePlanConfigInfo[0];
			PlanDefKey key = rcm.AddSitePlan(plan);

			// The ISP's call neither throws nor removes the reseller's plan.
			isp.RemovePlan(key);
			Assert.Equal("cmt-plan", rcm.GetSitePlan(key).SitePlan.Name);
			rcm.RemovePlan(key);
			// The reseller is fresh in this transaction, so once its one plan is removed the count
			// is 0.
			Assert.Equal(0, rcm.ListSitePlans(null).totalCount);
		}
	}
}
