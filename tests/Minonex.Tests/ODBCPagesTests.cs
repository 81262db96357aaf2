/*
 * Drives a site administrator's ODBC pages over HTTP. It checks the quotas shown, data sources
 * added, listed, edited into the ODBC.INI registry key and removed, and refusals past the quota or
 * without a name. AsSiteAdmin creates a site through PluginsTests.WithSite with a SQL Server DSN
 * quota of 1, signs in as its administrator, checks that the list opens empty and then runs the
 * test body. Add fetches a form and posts it back with btn_add, returning the resulting page.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// 054's DSN pages as scripts/start serves them, to the administrator of a site given WebHosting's
	// "odbc" component (one SQL Server DSN allowed), who opens them from the site's menu.
	[Collection("web")]
	public class ODBCPagesTests
	{
		static void AsSiteAdmin(System.Action<SiteAndUserPagesTests.Session> body)
		{
			EDictionary oneSQL = new EDictionary();
			oneSQL["TotalSQLDSNCount"] = 1;
			PluginsTests.WithSite("odbc", "odbc", oneSQL, (c, site) =>
			{
				SiteAndUserPagesTests.Session s = new SiteAndUserPagesTests.Session("admin@s.pw.test", "Secret123");
				Assert.Contains("MSGID_NO_ITEMS", OpenList(s, c));
				body(s);
			});
		}

		// The site's ODBC list, opened from its WebHosting service's overview, as the menu leads there.
		internal static string OpenList(SiteAndUserPagesTests.Session s, ProvEngineConn c)
		{
			// The WebHosting service's id picks its overview page. The menu link to list.aspx is
			// cut out of that page's HTML and entity-decoded before it is used.
			string menu = s.Get("siteadmin/services/serviceoverview.aspx?serviceID=" + c.GetServiceInfoList().Single(i => i.Service.Name == "WebHosting").Service.ServiceID.ID);
			return s.Get(HttpUtility.HtmlDecode(Regex.Match(menu, "/cp/(siteadmin/odbc/list.aspx[^\"]*)").Groups[1].Value));
		}

		static string Add(SiteAndUserPagesTests.Session s, string page, params string[] fields)
		{
			return s.Post("siteadmin/odbc/" + page, s.Get("siteadmin/odbc/" + page), "btn_add", fields);
		}

		[Fact]
		public void DataSourcesAreAddedShownEditedAndDeleted()
		{
			AsSiteAdmin(s =>
			{
				// The overview's quotas: the site's SQL Server one, and the back end's [Default] (5) for the MyODBC one it lacks.
				string overview = s.Get("siteadmin/odbc/ODBCOverview.aspx");
				Assert.Contains("f_MaxSQLSources\">1<", overview);
				Assert.Contains("f_MaxMyODBCSources\">5<", overview);
				Add(s, "add_mssql_dsn.aspx", "f_DataSourceName", "pshop", "f_Server", "db.example.com", "f_Database", "shop");
				string list = Add(s, "add_access_dsn.aspx", "f_DataSourceName", "pbooks", "f_DBQ", "/data/books.mdb", "f_PWD", "pw");
				Assert.Contains("<td>pshop</td><td>SQL Server</td>", list);
				Assert.Contains("<td>pbooks</td><td>Microsoft Access Driver (*.mdb)</td>", list);
				// %2c is an encoded comma, so datasource_info reads "pshop,sql".
				string edit = "siteadmin/odbc/edit_mssql_dsn.aspx?datasource_info=pshop%2csql";
				s.Post(edit, s.Get(edit), "btn_save", "f_Server", "db2.example.com");
				Assert.Contains("db2.example.com", s.Get("siteadmin/odbc/overview_mssql_dsn.aspx?datasource_info=pshop%2csql"));
				// The edit reaches the DSN's registry values, and the database set at creation is
				// kept.
				using (RegistryKey shop = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\pshop"))
					Assert.Equal(new object[] { "db2.example.com", "shop" }, new[] { shop.GetValue("Server"), shop.GetValue("Database") });
				list = s.Get("siteadmin/odbc/list.aspx");
				// The remove button is picked from the pbooks row of the freshly fetched list.
				list = s.Post("siteadmin/odbc/list.aspx", list, IspAdminPagesTests.ButtonIn(list, "pbooks", "MSGID_REMOVE"));
				Assert.DoesNotContain("pbooks", list);
				Assert.Contains("pshop", list);
			});
		}

		[Fact]
		public void ADataSourcePastTheQuotaOrWithoutANameIsRefused()
		{
			AsSiteAdmin(s =>
			{
				Assert.Contains("<td>qshop</td>", Add(s, "add_mssql_dsn.aspx", "f_DataSourceName", "qshop", "f_Server", "db.example.com", "f_Database", "shop"));
				// With a quota of 1, the second SQL Server source is refused with a message naming
				// that quota.
				Assert.Contains("class=\"error-message\">MSGID_WVH_161597FC: The site&#39;s quota of SQL Server data sources (1) is used up<",
					Add(s, "add_mssql_dsn.aspx", "f_DataSourceName", "qshop2", "f_Server", "db.example.com", "f_Database", "shop"));
				// An empty name on the Access form is refused as a required field.
				Assert.Contains("class=\"error-message\">MSGID_FIELD_REQUIRED: MSGID_WVH_28490022<", Add(s, "add_access_dsn.aspx", "f_DataSourceName", "", "f_DBQ", "/data/x.mdb", "f_PWD", "pw"));
			});
		}
	}
}
