using System;
using System.Data;
using System.Linq;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// Pages in the same signed-in session as the ISP administrator's pages: about, the
	// database tools, the system time and a restart (which the HostControl stand-in records).
	public partial class IspAdminPagesTests
	{
		[Fact]
		public void TheAboutPageShowsTheProductsVersion()
		{
			Assert.Contains("MSGID_VERSION", Get("ispadmin/about/about.aspx"));
		}

		[Fact]
		public void ADatabaseToolIsAddedShownEditedAndRemoved()
		{
			string add = "ispadmin/appliance/add_databasetool.aspx?toolid=0";
			string list = Post(add, Get(add), "btn_save", "toolname", "pgtool", "target", "http://127.0.0.1/t");
			Assert.Contains("pgtool", list);
			// The lambda queries again on each call, so every use sees the tools as they stand
			// after the latest post.
			Func<DataRow[]> tools = () => SignIn(admin, password).GetDBToolsList("", null).Select("ToolName = 'pgtool'");
			string id = tools().Single()["ID"].ToString();
			string overview = Get("ispadmin/appliance/overview_databasetool.aspx?toolid=" + id);
			Assert.Contains("http://127.0.0.1/t", overview);
			// Pressing Edit gives the add page for this tool, whose form is posted back with only
			// the target changed.
			string edit = Post("ispadmin/appliance/overview_databasetool.aspx?toolid=" + id, overview, "Edit");
			Post("ispadmin/appliance/add_databasetool.aspx?toolid=" + id, edit, "btn_save", "target", "http://127.0.0.1/u");
			Assert.Equal("http://127.0.0.1/u", tools().Single()["Target"]);
			Post("ispadmin/appliance/overview_databasetool.aspx?toolid=" + id, Get("ispadmin/appliance/overview_databasetool.aspx?toolid=" + id), "Remove");
			Assert.Empty(tools());
		}

		[Fact]
		public void TheSystemTimeIsShown()
		{
			Assert.Contains(TimeZone.CurrentTimeZone.StandardName, Get("ispadmin/appliance/system_time.aspx"));
		}

		[Fact]
		public void ARestartReachesTheHostControl()
		{
			string log = System.IO.Path.GetTempFileName();
			Environment.SetEnvironmentVariable("HOSTCONTROL_LOG", log);
			try
			{
				string url = "ispadmin/appliance/restart_server.aspx";
				Post(url, Get(url), "yes");
				Assert.Contains("\tRebootServer\t", System.IO.File.ReadAllText(log));
			}
			finally { Environment.SetEnvironmentVariable("HOSTCONTROL_LOG", null); }
		}
	}
}
