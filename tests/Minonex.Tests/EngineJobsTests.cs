/*
 * Drives the engine's jobs end to end through a connection signed in as the ISP administrator.
 * PlainService wraps the installed Plain service and its first component as an enabled virtual
 * service on pool 1. WithPlainServer registers a server that offers that component, with quotas
 * for instances and space. WithSite adds a site whose administrator is "sa", with the services it
 * is handed. Both wrappers run the test body and remove what they made in a finally, and the
 * server wrapper goes outside, so the server exists before a site with Plain is added. Tests that
 * write rows, files or settings directly restore them in their own finally blocks.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ProvEngine;
using Minonex.ProvEngine.WWP;
using Minonex.ResourceManager;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The engine's other jobs through 004 ProvEngineConn, signed in as the ISP administrator.
	public class EngineJobsTests
	{
		static ProvEngineConn Admin()
		{
			return SignIn(admin, password);
		}

		static VirtualServiceInfo PlainService(ProvEngineConn conn)
		{
			ServiceInfo plain = Plain(conn);
			// Both the service and its component are enabled with empty configs; this is the form
			// in which WithSite hands services to AddSite.
			return new VirtualServiceInfo(new VirtualServiceData { ServiceID = plain.Service.ServiceID, PoolID = 1, Status = true, config = new EDictionary() },
				new[] { new VirtualServiceComponentData { ServiceComponentID = plain.ServiceComponents[0].ServiceComponentID, Status = true, config = new EDictionary() } });
		}

		static void WithPlainServer(ProvEngineConn conn, Action body)
		{
			// The component IDs, configs and quota arrays run in parallel: one empty config for
			// the one component, with 10 instances and 100 space.
			ResourceData server = conn.RegisterServer(new ResourceData { name = "jobs-server", poolId = 1, quotaGroupId = PlainGroup },
				new[] { Plain(conn).ServiceComponents[0].ServiceComponentID }, new[] { new EDictionary() },
				new[] { Quota(PlainInstances, 10), Quota(PlainSpace, 100) });
			// The server is unregistered by its returned id, even when the body throws.
			try { body(); }
			finally { conn.UnregisterServer(new ResourceData(server.id)); }
		}

		static void WithSite(ProvEngineConn conn, string name, Action body, params VirtualServiceInfo[] services)
		{
			SiteData site = new SiteData { Name = name, ShortName = name, DisplayName = name, ContactEmail = "a@" + name, EnableServices = true, AdministrativeAccess = true };
			// The administrator is named plain "sa"; the tests then reach it as sa@ followed by
			// the site name.
			conn.AddSite(new SiteInfo(site, services), new UserData { UserName = "sa", Password = "Secret123", FullName = "S A", Email = "a@" + name, Enabled = true, IsAdmin = true });
			// DeleteSite runs in the finally, so a failing body still removes the site.
			try { body(); }
			finally { conn.DeleteSite(new OUKey(name), true); }
		}

		[Fact]
		public void StatisticsAndUsageAreCollectedAndReported()
		{
			ProvEngineConn conn = Admin();
			WithPlainServer(conn, () =>
			{
				WithSite(conn, "usage.test", () =>
				{
					// Statistics and usage are collected before the report is read, so the new
					// site's row, which starts with its name and then "Plain", is in the CSV.
					conn.CollectStatistic(null);
					conn.CollectUsage();
					Assert.Contains("usage.test,Plain,", conn.GetCSVReport(ReportType.SiteStats));
				}, PlainService(conn));
			});
		}

		[Fact]
		public void ThePlatformServerIsEditedAndResumed()
		{
			ProvEngineConn conn = Admin();
			// The platform server setup registers (this machine, the control-panel server) is edited and resumed.
			SystemServerData cp = conn.GetSystemServerList(new SearchObject()).servers.Single(s => s.Type == "CP");
			// The old external name is kept and written back after the check, so the shared setup
			// is left as it was.
			string external = cp.ExternalName;
			cp.ExternalName = "cp.jobs.test";
			conn.SetSystemServerData(cp);
			Assert.Equal("cp.jobs.test", conn.GetSystemServer(cp.SystemServerID).ExternalName);
			cp.ExternalName = external;
			conn.SetSystemServerData(cp);
			conn.ResumeSystemServer(cp.SystemServerID);
		}

		[Fact]
		public void ActionLogEntriesAreReadBackFiltered()
		{
			ProvEngineConn conn = Admin();
			conn.GetSkinsList(null);
			SearchObject search = new SearchObject();
			search.AddComparison("UserName", admin);
			ActionLogList log = conn.GetActionLogList(search);
			Assert.True(log.totalCount > 0);
		}

		[Fact]
		public void ASkinAndADatabaseToolAreAddedListedEditedAndDeleted()
		{
			ProvEngineConn conn = Admin();
			SkinsData skin = new SkinsData { OUID = 1, SkinName = "jobs-skin" };
			// ValidateSkinName is true while the name is free and false once a skin of that name
			// exists.
			Assert.True(conn.ValidateSkinName(skin));
			// EditSkin with "add" returns the new ID, which becomes the key for the "edit" call.
			int id = conn.EditSkin(skin, "add");
			Assert.False(conn.ValidateSkinName(skin));
			skin.ID = new SkinsKey(id);
			skin.SkinName = "jobs-skin2";
			conn.EditSkin(skin, "edit");
			Assert.Contains(conn.GetSkinsListConfig(null).Rows.Cast<DataRow>(), r => (string)r["SkinName"] == "jobs-skin2");
			// GetSkinsListForCLI is reached by name through InvokeMethod with a null argument, and
			// its result is cast to SkinsData[].
			Assert.Contains((SkinsData[])conn.InvokeMethod("GetSkinsListForCLI", new object[] { null }), s => s.SkinName == "jobs-skin2");
			conn.DeleteSkin(id.ToString());
			Assert.DoesNotContain(conn.GetSkinsList(null).Rows.Cast<DataRow>(), r => (string)r["SkinName"] == "jobs-skin2");

			// The tool's ID is not taken from this call; it is found by name in the CLI list
			// below.
			conn.EditDatabaseTool(new DatabaseToolsData { ToolName = "jobs-tool", ToolType = "MySQL", Target = "http://127.0.0.1/t" }, "add");
			DatabaseToolsData tool = conn.GetDBToolsListForCLI("MySQL", null).Single(t => t.ToolName == "jobs-tool");
			tool.Target = "http://127.0.0.1/u";
			conn.EditDatabaseTool(tool, "edit");
			// An empty type string still lists the MySQL tool with its edited target.
			Assert.Contains(conn.GetDBToolsList("", null).Rows.Cast<DataRow>(), r => (string)r["Target"] == "http://127.0.0.1/u");
			conn.DeleteDatabaseTool(tool.ID.ID.ToString());
			// A null type covers the MySQL tool too, so its absence shows the delete took effect.
			Assert.DoesNotContain(conn.GetDBToolsListForCLI(null, null), t => t.ToolName == "jobs-tool");
		}

		[Fact]
		public void ASiteAndItsUsersAreExportedToAFolderAndImportedBack()
		{
			ProvEngineConn conn = Admin();
			// A GUID in the folder name keeps separate runs apart.
			string folder = Path.Combine(Path.GetTempPath(), "minonex-export-" + Guid.NewGuid().ToString("N"));
			EDictionary settings = conn.GetOUConfig("Settings", "None");
			// Only withLocation gets the new Location, so settings stays as it was read for the
			// restore in the finally.
			EDictionary withLocation = new EDictionary(settings.xml);
			withLocation["Location"] = folder;
			conn.SetOUConfig("Settings", "None", withLocation);
			try
			{
				WithPlainServer(conn, () =>
				{
					// The location is set inside the site's body and used after WithSite has
					// deleted the site, for the import.
					string location = null;
					WithSite(conn, "exp.test", () =>
					{
						SiteData site = conn.GetSiteInfo(new OUKey("exp.test")).Site;
						// The ampersand has to survive being written out to the export files and
						// read back in.
						site.DisplayName = "Exp & Co";
						conn.SetSiteData(site.OUID, site);
						conn.ExportSites(new[] { new ExportImportOptionsSite { SiteName = "exp.test", Description = "jobs", WithAllServices = true, WithAllUsers = true } });
						// The export list entry for the site gives the folder the export was
						// written to.
						location = conn.GetExportList(new SearchObject()).entries.Single(e => e.OUName == "exp.test").Location;
						Assert.True(File.Exists(Path.Combine(location, "Services", "Plain_1.0", "info.xml")));
					}, PlainService(conn));
					// The import runs after the site was deleted, so it creates the site anew from
					// the exported folder.
					conn.ImportSites(new[] { new ExportImportOptionsSite { SiteName = "exp.test", SiteFolderLocation = location, WithAllServices = true, WithAllUsers = true } });
					try
					{
						SiteInfo imported = conn.GetSiteInfo(new OUKey("exp.test"));
						Assert.Equal("Plain", imported.Services.Single().VirtualService.ServiceName);
						// A name with an ampersand goes out escaped and comes back as it was.
						Assert.Equal("Exp & Co", imported.Site.DisplayName);
						// The site's administrator comes back with its password.
						new ProvEngineConn().SetLoginInfo("sa@exp.test", "Secret123", null, true);
					}
					finally
					{
						conn.DeleteSite(new OUKey("exp.test"), true);
					}
				});
			}
			finally
			{
				// Runs whatever happened: it restores the original settings, deletes the site's
				// ExportImport rows directly, and removes the temp folder.
				conn.SetOUConfig("Settings", "None", settings);
				// This is a separate manager with no open transaction, so its delete takes effect
				// at once.
				using (DBManager db = new DBManager(MinonexProvengine.sqlserver, Constants.WVHDB))
				{
					db.connect();
					db.delete("ExportImport", new object[] { "OUName", "exp.test" });
				}
				if (Directory.Exists(folder)) Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TheMethodsTheClientsNameAnswer()
		{
			ProvEngineConn conn = Admin();
			WithSite(conn, "m29.test", () =>
			{
				OUKey key = new OUKey("m29.test");
				Assert.Equal("Site", conn.GetOUData(key).Type);
				SiteData site = conn.GetSiteInfo(key).Site;
				site.DisplayName = "M29";
				conn.SetSiteData(key, site);
				Assert.Equal("M29", conn.GetOUData(key).DisplayName);
				// Suspending with true raises SuspendCount from 0 to 1, and false lowers it back
				// to 0.
				conn.SuspendSiteServicesForCLI(key, 2, true);
				Assert.Equal(1, conn.GetSiteInfo(key).Site.SuspendCount);
				conn.SuspendSiteServicesForCLI(key, 2, false);
				Assert.Equal(0, conn.GetSiteInfo(key).Site.SuspendCount);
				UserKey sa = new UserKey("sa@m29.test");
				// Only the name and UserDetails are given; the hint is read back from UserDetails.
				conn.ChangePasswordHintData(new UserData { UserName = "sa@m29.test", UserDetails = "hint" });
				Assert.Equal("hint", conn.GetUserInfo(sa).User.UserDetails);
				// Deleting the site's default administrator is refused, and the exception's
				// message names CannotDeleteDefaultAdminException.
				Assert.Contains("CannotDeleteDefaultAdminException", Assert.ThrowsAny<Exception>(() => conn.DeleteUser(sa, false)).Message);
			});
			// Outside any site, both skin lookups answer 0 for the administrator.
			Assert.Equal(0, conn.GetParentSkinConfig());
			Assert.Equal(0, conn.GetUsersParentsDefaultSkin());
			using (DBManager db = new DBManager(MinonexProvengine.sqlserver, Constants.WVHDB))
			{
				db.connect();
				// The power tool type is written directly to the table, and the finally removes it
				// again.
				db.ExecuteBatch(new DBManager.Insert("PowerToolType", new Hashtable { { "Name", "jobs-tool" }, { "DisplayName", "Jobs" } }));
				try
				{
					// Asking by name gives exactly that tool, an empty name gives every tool
					// including it, and an unknown name gives none.
					Assert.Equal("Jobs", conn.GetPowertoolsListForCLI("jobs-tool").Single().DisplayName);
					Assert.Contains(conn.GetPowertoolsListForCLI(""), t => t.Name == "jobs-tool");
					Assert.Empty(conn.GetPowertoolsListForCLI("no-tool"));
				}
				finally { db.delete("PowerToolType", new object[] { "Name", "jobs-tool" }); }
			}
		}

		static string InstallPath()
		{
			// The install folder is read from the SDPKEY key under HKLM, which must exist.
			return (string)Registry.LocalMachine.OpenSubKey(Constants.SDPKEY).GetValue("InstallPath");
		}

		[Fact]
		public void TheUpdateListInTheInstallFolderIsRecordedOnce()
		{
			ProvEngineConn conn = Admin();
			string list = Path.Combine(InstallPath(), "updates.xml");
			// A list with one update is put in the install folder, where DownloadUpdatesList reads
			// it.
			File.WriteAllText(list, "<Updates><Update><Name>jobs-update</Name><Version>2.1</Version><Type>jobs-type</Type><Location>http://127.0.0.1/u</Location></Update></Updates>");
			try
			{
				// The download is called twice; Single and a count of 1 for the type show the
				// entry was recorded only once.
				conn.DownloadUpdatesList();
				conn.DownloadUpdatesList();
				UpdatesInfoData update = conn.GetUpdatesInfoList(new SearchObject()).entries.Single(u => u.Name == "jobs-update");
				Assert.Equal("2.1", update.Version);
				Assert.Equal("http://127.0.0.1/u", update.Location);
				Assert.Equal(1, conn.GetTotalUpdateCount()["jobs-type"]);
			}
			finally
			{
				// The list file and the recorded row are removed whatever happened.
				File.Delete(list);
				using (DBManager db = new DBManager(MinonexProvengine.sqlserver, Constants.WVHDB))
				{
					db.connect();
					db.delete(UpdatesInfoData.TABLE_NAME, new object[] { "Name", "jobs-update" });
				}
			}
		}

		// The licence file is the one 015 reads and writes (InstallPath/winlicensing/quaviRa.enc). 015
		// writes it only from the licence server's answer, and the stand-in always refuses; and no key
		// to read a licence ships (015 keeps its placeholder), so a file there, whatever it holds, is
		// answered "not valid", which carries no expiry: ValidateLicense lets it pass, as without one.
		[Fact]
		public void TheLicenceChecksReadTheFileWhereQuaviRaKeepsIt()
		{
			ProvEngineConn conn = Admin();
			string file = Path.Combine(InstallPath(), "winlicensing", "quaviRa.enc");
			// The test expects no licence file at the start.
			Assert.False(File.Exists(file));
			// With no file the message is this ID, and ValidateLicense still returns without
			// throwing.
			Assert.Equal("MSGID_2FT0F7B", conn.GetLicenseInformation().ResponseMessage);
			conn.ValidateLicense();
			// made records whether this test creates the folder, so only a folder it made is
			// deleted.
			bool made = !Directory.Exists(Path.GetDirectoryName(file));
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, Convert.ToBase64String(new byte[128]));
			try
			{
				// With any file present the message changes to "not valid", and both validation
				// calls still pass.
				Assert.Equal("License data not valid. Renew license.", conn.GetLicenseInformation().ResponseMessage);
				conn.ValidateLicense();
				conn.ValidateLicenseForCLI();
			}
			finally
			{
				File.Delete(file);
				if (made) Directory.Delete(Path.GetDirectoryName(file));
			}
			// Registering a key the licence code cannot read, and renewing with no licence, are refused.
			Assert.Equal(1, conn.SetLicenseInformationForRegister("AAAA-BBBB-CCCC").ResponseCode);
			Assert.StartsWith("License data not valid", Refusal(() => conn.RenewLicense()));
		}

		[Fact]
		public void AnAdminUserAndABrandingFileAreAddedReadAndRemoved()
		{
			ProvEngineConn conn = Admin();
			// The administrator is removed in the finally even if reading or editing it fails.
			conn.AddAdminUser(new UserInfo(new UserData { UserName = "jobadmin", Password = "Secret123", FullName = "J A", Email = "j@jobs.test", Enabled = true }));
			try
			{
				UserData user = conn.GetAdminUserInfo(new UserKey("jobadmin")).User;
				user.Email = "k@jobs.test";
				conn.SetAdminUserData(user, null);
				Assert.Equal("k@jobs.test", conn.GetAdminUserInfo(new UserKey("jobadmin")).User.Email);
			}
			finally
			{
				conn.DeleteAdminUser(new UserKey("jobadmin"));
			}
			// The blob is stored under the key jobslogo along with its file name; the download
			// returns the same three bytes, and the config's "value" holds the file name.
			conn.UploadBrandingBlob("logo.gif", 1, "jobslogo", new byte[] { 1, 2, 3 });
			Assert.Equal(new byte[] { 1, 2, 3 }, conn.DownloadBrandingBlob("jobslogo"));
			Assert.Equal("logo.gif", conn.DownloadBrandingConfig("jobslogo")["value"]);
			conn.DeleteBrandingBlob("jobslogo");
			// After the delete, downloading is refused with a message that names OUConfig.
			Assert.Equal("No row of OUConfig matches.", Refusal(() => conn.DownloadBrandingBlob("jobslogo")));
		}

		[Fact]
		public void ACronJobDueInAMinuteFires()
		{
			using (DBManager db = new DBManager(MinonexProvengine.sqlserver, Constants.WVHDB))
			{
				db.connect();
				// LastRun one minute ago with an interval of 60 makes the ServerMonitor job due
				// now; the time comes from the database clock, as the check below does.
				DBManager.SaveInsert insert = new DBManager.SaveInsert("CronJob", new Hashtable { { "Name", "ServerMonitor" }, { "Interval", 60 }, { "LastRun", db.getDBTime().AddMinutes(-1) } });
				db.ExecuteBatch(insert);
				object id = insert.var.Var;
				try
				{
					// before is taken from the database clock before the cron starts, so a run
					// afterwards sets LastRun at or after it.
					DateTime before = db.getDBTime();
					PECron.Init();
					DateTime lastRun = DateTime.MinValue;
					// The loop polls up to 50 times with 200 ms between (about 10 seconds) and
					// stops once LastRun reaches before.
					for (int i = 0; i < 50 && lastRun < before; i++)
					{
						Thread.Sleep(200);
						lastRun = (DateTime)db.singleSelect("CronJob", "LastRun", new object[] { "CronJobID", id });
					}
					Assert.True(lastRun >= before);
				}
				finally
				{
					db.delete("CronJob", new object[] { "CronJobID", id });
					PECron.Init();
				}
			}
		}
	}
}
