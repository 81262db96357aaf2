using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The licence and branding pages, in the ISP administrator's signed-in session.
	public partial class IspAdminPagesTests
	{
		[Fact]
		public void TheLicencePageShowsTheEnginesLicenceState()
		{
			string page = Get("ispadmin/appliance/view_license.aspx");
			// No key and no licence file here: the engine answers "no licence data found".
			Assert.Contains("class=\"status-message\">MSGID_2FT0F7B<", page);
			Assert.Contains(">MSGID_D99BFDB<", page);
			Assert.Contains("href=\"update_license.aspx\"", page);
		}

		[Fact]
		public void AnUpdatedLicenceKeyIsRefused()
		{
			string url = "ispadmin/appliance/update_license.aspx";
			string page = Get(url);
			string refused = Post(url, page, "btn_register", Enumerable.Range(0, 5).SelectMany(i => new[] { "f_LicenseControl" + i, "ABCDE" }).ToArray());
			Assert.Contains("class=\"error-message\">MSGID_9035A07<", refused);
			Assert.Null(Registry.LocalMachine.OpenSubKey(Constants.SDPKEY).GetValue("LicenseKey"));
		}

		[Fact]
		public void AnUploadedBannerShowsInTheSitesBranding()
		{
			try
			{
				string page = PostFiles("ispadmin/branding/UploadBanner.aspx", Get("ispadmin/branding/UploadBanner.aspx"), "btn_save", new[] { "f_sitebannerfile", null }, new[] { "f_sitebannerfile", "pg.gif", "GIF89a pg banner" });
				Assert.Contains("class=\"status-message\">The following File(s) Uploaded Successfully", page);
				// The site's pages draw their banner from the branding that applies to the site, as its
				// administrator's connection reads it.
				Assert.Equal("GIF89a pg banner", Encoding.ASCII.GetString(SignIn("admin@s.pg.test", "Secret123").ReadBrandingBlob("OrganizationBanner")));
			}
			finally
			{
				try { SignIn(admin, password).DeleteBrandingBlob("OrganizationBanner"); } catch (Exception) { }
			}
		}
	}
}
