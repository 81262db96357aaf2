/*
 * Signs in as the ISP administrator and checks three things: where page errors appear, that two
 * site plans opened in turn each show their own name, and that row buttons in a list sorted by
 * name act on the row clicked. Plans and skins made here are deleted in finally blocks.
 */
using System;
using Minonex.PEConnection;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.IspAdminPagesTests;
using static Minonex.Tests.ProvisioningTests;
using Session = Minonex.Tests.SiteAndUserPagesTests.Session;

namespace Minonex.Tests
{
	// The ISP administrator's pages over HTTP (scripts/start): where their errors show, a page's cache
	// and a sorted list's row buttons.
	[Collection("web")]
	public class PageErrorsAndListsTests
	{
		[Fact]
		public void AnUnhandledPageErrorLandsOnAPageShowingItsMessageAndAWayBack()
		{
			Session s = new Session(admin, password);
			// A scope id that isn't a number ends on the unhandled-exception page; s.Path is where
			// the request finally landed.
			string page = s.Get("ispadmin/ip-manager/addip.aspx?scopeid=x");
			Assert.Equal("/cp/login/UnhandledException.aspx", s.Path);
			Assert.Contains("class=\"error-message\">Operation Failed: Input string was not in a correct format.<", page);
			Assert.Contains(">MSGID_BACK</a>", page);
		}

		[Fact]
		public void TheSiteAndScopePagesShowTheirErrors()
		{
			Session s = new Session(admin, password);
			Assert.Contains("class=\"error-message\">No row matches.<", s.Get("ispadmin/sites/overview.aspx?siteName=nosuch.test"));
			// A numeric scope id that matches nothing shows its error on the page itself.
			Assert.Contains("class=\"error-message\">Index was outside the bounds of the array.<", s.Get("ispadmin/ip-manager/addip.aspx?scopeid=999999"));
		}

		[Fact]
		public void TwoSitePlansOpenedOneAfterTheOtherEachShowThemselves()
		{
			ProvEngineConn c = SignIn(admin, password);
			PlanDefKey first = c.AddSiteTemplate(PlanOf<SitePlanInfo>(Plain(c), "wpfirst")), second = c.AddSiteTemplate(PlanOf<SitePlanInfo>(Plain(c), "wpsecond"));
			try
			{
				Session s = new Session(admin, password);
				Assert.Contains("f_name\">wpfirst<", s.Get("ispadmin/site-plans/overview_org_template.aspx?planDefID=" + first.ID));
				Assert.Contains("f_name\">wpsecond<", s.Get("ispadmin/site-plans/overview_org_template.aspx?planDefID=" + second.ID));
			}
			finally { c.DeleteSiteTemplate(first); c.DeleteSiteTemplate(second); }
		}

		// Made in this order, the two skins stand the other way round in the list sorted by name.
		[Fact]
		public void EditAndRemoveOnTheSortedSkinListActOnTheRowClicked()
		{
			string[] ids = { NewSkin("wpzz"), NewSkin("wpaa") };
			try
			{
				Session s = new Session(admin, password);
				string url = "ispadmin/skins/list.aspx", list = s.Get(url);
				Assert.Contains("value=\"wpzz\"", s.Post(url, list, ButtonIn(list, "wpzz", "MSGID_EDIT")));
				// This post also builds on the first list page, not on the edit page just
				// returned.
				s.Post(url, list, ButtonIn(list, "wpaa", "MSGID_REMOVE"));
				Assert.Null(Skin("wpaa"));
				Assert.NotNull(Skin("wpzz"));
			}
			finally
			{
				// Each delete has its own try, so one failing doesn't stop the other.
				foreach (string id in ids)
					try { SignIn(admin, password).DeleteSkin(id); } catch (Exception) { }
			}
		}
	}
}
