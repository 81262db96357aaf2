/*
 * The class fixture Data builds the engine data and the hosted web app once for all tests. It
 * copies the web folder to a temp folder, adds this assembly and xUnit's to its bin, and creates
 * an ASP.NET application host at /cp whose object in the app's domain is a WebHost. It then signs
 * in through the login page, so the session cookie stays in that WebHost. WebHost.Send runs one
 * Request through HttpRuntime, waits for it to end, keeps any cookies it set and returns status,
 * Location and body as one string. Get follows redirects, and Post rebuilds the page's form from
 * its HTML before sending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ResourceManager;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The ISP administrator's pages (002 ispadmin/*) as the web app runs them: the web folder hosted
	// in-process at /cp (as ControlPanelTests does), one signed-in session with its cookies, each
	// form posted back with the fields and view state the page wrote. The data (a reseller selling
	// "Plain", a site on its site plan, a site without services, an IP scope) is made through the
	// engine and removed at the end.
	public partial class IspAdminPagesTests : IClassFixture<IspAdminPagesTests.Data>
	{
		/// <summary>
		/// xUnit makes Data once for the class and disposes it after the last test; the tests read
		/// its host and IDs.
		/// </summary>
		public class Data : IDisposable
		{
			public WebHost Host;
			public ResourceData Server;
			public int PlainID, ScopeID, SitePlanID, ResellerPlanID;

			public Data()
			{
				// If any step fails, what was already made is removed before the error is
				// rethrown.
				try { Make(); }
				catch { Dispose(); throw; }
			}

			void Make()
			{
				ProvEngineConn c = SignIn(admin, password);
				ServiceInfo plain = Plain(c);
				PlainID = plain.Service.ServiceID.ID;
				Server = RegisterPlainServer(c, plain);
				// pg.test sells Plain on pool 1 with 5 instances and 20 space, and its first
				// component with no quotas.
				AddReseller(c, "pg.test", new CreateResellerServiceInfo { Service = plain.Service.ServiceID, Pool = new PoolData(1), Quotas = new[] { Quota(PlainInstances, 5), Quota(PlainSpace, 20) },
					ResourceDelegates = new ResourcesToDelegateInfo[0], ServiceComponents = new[] { new CreateResellerServiceComponentInfo { ServiceComponent = plain.ServiceComponents[0].ServiceComponentID, Quotas = new QuotaData[0] } } });
				// SignIn's third argument names pg.test; the site plan that s.pg.test gets is made
				// through this connection.
				ProvEngineConn reseller = SignIn(admin, password, "pg.test");
				AddSite("s.pg.test", "pg.test", Apply(reseller.GetSiteTemplateInfo(reseller.AddSiteTemplate(PlanOf<SitePlanInfo>(plain, "pgweb")))));
				// e.pg.test starts without services; the wizard test adds Plain to it.
				AddSite("e.pg.test", "pg.test");
				AddReseller(c, "pgdel.test");
				PlanDefKey sitePlan = c.AddSiteTemplate(PlanOf<SitePlanInfo>(plain, "pgisp"));
				SitePlanID = sitePlan.ID;
				ResellerPlanID = c.AddResellerTemplate(PlanOf<ResellerPlanInfo>(plain, "pgres")).ID;
				// The scope spans three addresses, which the IP range test expects as
				// TotalIPAddresses.
				c.AddScope(new ScopeInfo { scope = new ScopeData { Name = "pgscope", SubnetMaskIPAddress = "255.255.255.0", StartIPAddress = "127.0.15.1", EndIPAddress = "127.0.15.3" } }, false, false);
				// AddScope gives back no ID that is used here, so the scope is found by its name.
				ScopeID = c.GetScopeInfoList(null, false).scopes.Single(s => s.scope.Name == "pgscope").scope.ID;

				// The web folder is found five levels up from the test binaries.
				string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../Minonex.CP/web"));
				string copy = Path.Combine(Path.GetTempPath(), "minonex-cp-pages-test");
				// A copy left from an earlier run is removed first; otherwise cp -r would nest the
				// web folder inside it instead of creating it.
				if (Directory.Exists(copy)) Directory.Delete(copy, true);
				Process.Start("cp", "-r \"" + web + "\" \"" + copy + "\"").WaitForExit();
				// The new application domain loads WebHost from the copy's bin, so this assembly
				// and the xUnit assembly it references are placed there.
				File.Copy(typeof(WebHost).Assembly.Location, Path.Combine(copy, "bin", Path.GetFileName(typeof(WebHost).Assembly.Location)));
				File.Copy(typeof(FactAttribute).Assembly.Location, Path.Combine(copy, "bin", Path.GetFileName(typeof(FactAttribute).Assembly.Location)));
				// CreateApplicationHost returns a proxy to a WebHost in the app's domain, and
				// every Send crosses into it.
				Host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/cp", copy);
				// The login answers 302 to the ispadmin default page; the cookies it sets stay in
				// the WebHost for every later request.
				Assert.StartsWith("302 /cp/ispadmin/default.aspx", Host.Send("GET", "login/Login.aspx", "username=" + admin + "&password=" + HttpUtility.UrlEncode(password), null));
			}

			// Removes what was made (also after a failed start, so each step may find nothing).
			public void Dispose()
			{
				ProvEngineConn c = SignIn(admin, password);
				// Each step runs on its own and its failure is swallowed, so one missing item does
				// not stop the rest.
				foreach (Action step in new Action[] {
					() => DeleteReseller(c, "pg.test"), () => DeleteReseller(c, "pgdel.test"),
					() => c.DeleteSiteTemplate(new PlanDefKey(SitePlanID)), () => c.DeleteResellerTemplate(new PlanDefKey(ResellerPlanID)),
					() => c.DeleteScope(new ScopeKey(ScopeID)), () => c.UnregisterServer(Server) })
					try { step(); } catch (Exception) { }
			}
		}

		// The web app's side: one session (its cookies kept here); Send gives "status Location body".
		public class WebHost : MarshalByRefObject
		{
			/// <summary>
			/// Cookie name mapped to value. A later Set-Cookie with the same name overwrites the
			/// earlier one, and the map lasts across requests, so the session does too.
			/// </summary>
			readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

			// A body of another content type (multipart) is sent as its bytes (each char one byte).
			public string Send(string verb, string page, string query, string body, string contentType = null)
			{
				StringWriter output = new StringWriter();
				// All kept cookies are joined into one Cookie header as name=value pairs separated
				// by "; ".
				Request request = new Request(page, query, output, verb, body == null ? null : (contentType == null ? Encoding.UTF8 : Encoding.GetEncoding(28591)).GetBytes(body), string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));
				// Without a content type, the Request's form-encoded default stays.
				request.ContentType = contentType ?? request.ContentType;
				HttpRuntime.ProcessRequest(request);
				// The request may end on another thread. EndOfRequest sets Done, so the output and
				// the recorded headers are complete after the wait.
				request.Done.WaitOne();
				foreach (string c in request.SetCookies)
				{
					// Only the name=value part before the first ';' is kept. The value is
					// everything after the first '=', so a value that contains '=' stays whole.
					string pair = c.Split(';')[0];
					cookies[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
				}
				// For example "302 /cp/ispadmin/default.aspx <body>". With no redirect, Location
				// is empty and two spaces stand between the status and the body.
				return request.Status + " " + request.Location + " " + output;
			}

			/// <summary>
			/// A null lease keeps the remote WebHost alive for the whole run instead of letting its
			/// remoting lease run out.
			/// </summary>
			public override object InitializeLifetimeService() { return null; }
		}

		/// <summary>
		/// Feeds the hosted app the verb, a preloaded body and the cookie header, and records the
		/// status, Location and Set-Cookie headers the page writes.
		/// </summary>
		class Request : SimpleWorkerRequest
		{
			public int Status = 200;
			public string Location = "";
			public readonly List<string> SetCookies = new List<string>();
			public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
			public string ContentType = "application/x-www-form-urlencoded";
			readonly string path, verb, cookie;
			readonly byte[] body;
			public Request(string page, string query, TextWriter output, string verb, byte[] body, string cookie) : base(page, query, output)
			{
				// Every page lies under /cp, the app's virtual path.
				path = "/cp/" + page; this.verb = verb; this.body = body; this.cookie = cookie;
			}
			public override string GetUriPath() { return path; }
			public override string GetFilePath() { return path; }
			public override string GetPathInfo() { return ""; }
			public override string GetHttpVerbName() { return verb; }
			public override byte[] GetPreloadedEntityBody() { return body; }
			/// <summary>
			/// The whole body is handed over preloaded, so the runtime never asks to read more.
			/// </summary>
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
			public override int GetTotalEntityBodyLength() { return body == null ? 0 : body.Length; }
			public override string GetKnownRequestHeader(int index)
			{
				// Content type and length are given only when there is a body, that is, for posts.
				if (index == HeaderCookie) return cookie;
				if (index == HeaderContentType && body != null) return ContentType;
				if (index == HeaderContentLength && body != null) return body.Length.ToString();
				return base.GetKnownRequestHeader(index);
			}
			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
			public override void SendUnknownResponseHeader(string name, string value)
			{
				// Location and Set-Cookie may come as known or as unknown headers, so both
				// overrides record them.
				if (name == "Location") Location = value;
				if (name == "Set-Cookie") SetCookies.Add(value);
			}
			public override void SendKnownResponseHeader(int index, string value)
			{
				if (index == HeaderLocation) Location = value;
				if (index == HeaderSetCookie) SetCookies.Add(value);
			}
			public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
			public override string GetRemoteAddress() { return "127.0.0.1"; }
		}

		readonly Data data;

		public IspAdminPagesTests(Data data)
		{
			this.data = data;
		}

		// GET of a page ("ispadmin/x.aspx?query"), following redirects inside the app; gives the last answer.
		string Get(string url)
		{
			// The page and the query are split at the first '?'.
			string answer = data.Host.Send("GET", url.Split('?')[0], url.Contains('?') ? url.Substring(url.IndexOf('?') + 1) : "", null);
			// At most 5 redirects are followed; a 302 after the fifth is returned as it is.
			for (int i = 0; i < 5 && answer.StartsWith("302 "); i++)
			{
				string location = answer.Split(' ')[1];
				// The part up to and including /cp/ is cut off and the rest URL-decoded:
				// "/cp/ispadmin/x.aspx?a=1" becomes "ispadmin/x.aspx?a=1".
				location = HttpUtility.UrlDecode(location.Substring(location.IndexOf("/cp/") + 4));
				answer = data.Host.Send("GET", location.Split('?')[0], location.Contains('?') ? location.Substring(location.IndexOf('?') + 1) : "", null);
			}
			return answer;
		}

		// Posts the page's form (its inputs, checked boxes and selected options as written, changed by
		// fields: name suffix → value, null to leave a field out) with the submit button named by its suffix.
		string Post(string url, string page, string button, params string[] fields)
		{
			return Send(url, FormBody(page, button, fields), null);
		}

		internal static string FormBody(string page, string button, params string[] fields)
		{
			// Names and values are URL-encoded and joined with '&', in the order Form built them.
			return string.Join("&", Form(page, button, fields).Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
		}

		static List<KeyValuePair<string, string>> Form(string page, string button, string[] fields)
		{
			var form = new List<KeyValuePair<string, string>>();
			// Each named input becomes a field, except submit buttons and boxes without "checked".
			// A checked box with no value sends "on", and any other input with no value sends "".
			foreach (Match m in Regex.Matches(page, "<input\\b[^>]*>"))
			{
				string name = Attr(m.Value, "name"), type = Attr(m.Value, "type") ?? "text";
				if (name == null || type == "submit" || (type == "checkbox" && !m.Value.Contains("checked"))) continue;
				form.Add(new KeyValuePair<string, string>(name, Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "")));
			}
			foreach (Match m in Regex.Matches(page, "<select\\b[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				// A select sends its selected option, or else its first option with a value, or ""
				// when no option has a value.
				Match o = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"");
				if (!o.Success) o = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
				form.Add(new KeyValuePair<string, string>(m.Groups[1].Value, HttpUtility.HtmlDecode(o.Groups[1].Value)));
			}
			for (int i = 0; i < fields.Length; i += 2)
			{
				// Overrides match by suffix, so the generated prefixes need not be known; every
				// field ending in the suffix is removed.
				form.RemoveAll(f => f.Key.EndsWith(fields[i]));
				// The full name is taken from the first name attribute on the page that ends in
				// the suffix; if there is none, the suffix itself is used. A null value leaves the
				// field out.
				if (fields[i + 1] != null) form.Add(new KeyValuePair<string, string>(Regex.Match(page, "name=\"([^\"]*" + Regex.Escape(fields[i]) + ")\"").Groups[1].Value is string n && n != "" ? n : fields[i], fields[i + 1]));
			}
			// With no button, the form goes as read and no submit field is added; ButtonIn's null
			// ends up here.
			if (button == null) return form;
			// The pattern expects type, name and value in that order, as the pages write them; a
			// missing button fails the test.
			Match b = Regex.Match(page, "<input type=\"submit\" name=\"([^\"]*" + Regex.Escape(button) + ")\" value=\"([^\"]*)\"");
			Assert.True(b.Success, "no button " + button);
			form.Add(new KeyValuePair<string, string>(b.Groups[1].Value, HttpUtility.HtmlDecode(b.Groups[2].Value)));
			return form;
		}

		// Posts body; a redirect is followed.
		string Send(string url, string body, string contentType)
		{
			// After a post only one redirect is followed here; the Get it leads to can follow up
			// to 5 more.
			string answer = data.Host.Send("POST", url.Split('?')[0], url.Contains('?') ? url.Substring(url.IndexOf('?') + 1) : "", body, contentType);
			if (answer.StartsWith("302 "))
			{
				// Here the whole Location is decoded before the /cp/ part is cut off, and Get then
				// handles any query it holds.
				string location = HttpUtility.UrlDecode(answer.Split(' ')[1]);
				return Get(location.Substring(location.IndexOf("/cp/") + 4));
			}
			return answer;
		}

		static string Attr(string tag, string name)
		{
			// Only double-quoted attributes are found, and the value comes back HTML-decoded, so
			// "&amp;" becomes "&".
			Match m = Regex.Match(tag, name + "=\"([^\"]*)\"");
			return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
		}

		// The name of the button with this value in the table row holding text.
		internal static string ButtonIn(string page, string text, string value)
		{
			// Each <tr> is matched to its nearest </tr>. The text must be a whole element's text,
			// as in ">Plain<".
			foreach (Match row in Regex.Matches(page, "<tr>.*?</tr>", RegexOptions.Singleline))
				if (row.Value.Contains(">" + text + "<"))
				{
					// The name attribute must come directly before the value attribute.
					Match b = Regex.Match(row.Value, "name=\"([^\"]*)\" value=\"" + value + "\"");
					if (b.Success) return b.Groups[1].Value;
				}
			return null;
		}

		[Fact]
		public void ASiteIsEditedThroughTheAsyncStatusPageAndAnEmptyContactIsRefused()
		{
			string url = "ispadmin/sites/edit.aspx?siteName=s.pg.test";
			// The edit page shows the fixture's contact email for the site.
			string page = Get(url);
			Assert.Contains("value=\"a@s.pg.test\"", page);
			// Both posts start from the same page, so the saving post does not carry the refused
			// post's state.
			string refused = Post(url, page, "btn_save", "f_ContactName", "");
			Assert.Contains("class=\"error-message\">MSGID_FIELD_REQUIRED: MSGID_CONTACT_NAME<", refused);
			string saved = Post(url, page, "btn_save", "f_ContactName", "Jane Doe");
			// After saving, the page shows the name as the text of the f_ContactName span.
			Assert.Matches("f_ContactName\">Jane Doe</span>", saved);
			Assert.Equal("Jane Doe", SignIn(admin, password).GetSiteInfo(new OUKey("s.pg.test")).Site.ContactName);
		}

		[Fact]
		public void ASitesComponentIsSuspendedAndResumed()
		{
			// The component list is opened with no query, after advanced_settings has been opened
			// with the site and service.
			Get("ispadmin/sites/advanced_settings.aspx?siteName=s.pg.test&serviceID=" + data.PlainID);
			string page = Get("ispadmin/sites/svc_component_list.aspx");
			// running reads the one component's CurrentStatus through a new administrator
			// connection.
			Func<bool> running = () => SignIn(admin, password).GetSiteInfo(new OUKey("s.pg.test")).Services.Single().VirtualServiceComponents.Single().CurrentStatus;
			// Each click runs asynchronously (the async status page waits for it).
			Func<bool, bool> after = want => { for (int i = 0; i < 100 && running() != want; i++) System.Threading.Thread.Sleep(200); return running(); };
			bool was = running();
			// Each click's list is read anew, as a person's next look at the page would be.
			Post("ispadmin/sites/svc_component_list.aspx", page, ButtonIn(page, "Plain", was ? "MSGID_552" : "MSGID_EE6B"));
			Assert.Equal(!was, after(!was));
			page = Get("ispadmin/sites/svc_component_list.aspx");
			Post("ispadmin/sites/svc_component_list.aspx", page, ButtonIn(page, "Plain", was ? "MSGID_EE6B" : "MSGID_552"));
			Assert.Equal(was, after(was));
		}

		[Fact]
		public void TheServicesWizardAddsPlainToASite()
		{
			Get("ispadmin/sites/overview.aspx?siteName=e.pg.test");
			string page = Get("ispadmin/sites/add_service.aspx");
			// The Plain checkbox's generated name is found from its value "Plain" and a name
			// ending in services$ and a number.
			string box = Regex.Match(page, "name=\"([^\"]*services\\$[0-9]+)\"[^>]*value=\"Plain\"").Groups[1].Value;
			// Ticking the box and pressing next gives a page that still holds Plain, and Finish is
			// posted from that page.
			page = Post("ispadmin/sites/add_service.aspx", page, "wz_next", box, "on");
			Assert.Contains("value=\"Plain\"", page);
			Post("ispadmin/sites/add_service.aspx", page, "wz_finish");
			// The wizard adds the service asynchronously (the async status page waits for it).
			VirtualServiceInfo[] services = new VirtualServiceInfo[0];
			// The site is polled until a service appears, up to 100 times with 200 ms between.
			for (int i = 0; i < 100 && services.Length == 0; i++, System.Threading.Thread.Sleep(200))
				services = SignIn(admin, password).GetSiteInfo(new OUKey("e.pg.test")).Services;
			Assert.Equal("Plain", services.Single().VirtualService.ServiceName);
		}

		[Fact]
		public void AnIPRangeIsAddedToAScope()
		{
			string url = "ispadmin/ip-manager/addip.aspx?scopeid=" + data.ScopeID;
			// The add page is posted with only the fields it already shows; the three-address
			// scope then counts 3.
			Post(url, Get(url), "btn_save");
			Assert.Equal(3, SignIn(admin, password).GetScopeInfoArray(new ScopeKey(data.ScopeID)).Single().scope.TotalIPAddresses);
		}

		[Fact]
		public void ThePanelSettingsAreSavedAndReadBack()
		{
			string url = "ispadmin/reseller-settings/overview.aspx";
			string page = Get(url);
			// The two checkboxes are left out (unticked) and the encoding is set. The second post
			// from the same page sets utf-8 back.
			Post(url, page, "btn_save", "f_EnableArchive", null, "f_EnableAutoDownload", null, "f_encodingType", "iso-8859-1");
			Assert.Contains("<option selected=\"selected\" value=\"iso-8859-1\">", Get(url));
			Post(url, page, "btn_save", "f_EnableArchive", null, "f_EnableAutoDownload", null, "f_encodingType", "utf-8");
		}

		[Fact]
		public void TheUsageServerStatusAndServicesPagesShowTheEnginesFigures()
		{
			Assert.Contains(">Plain instances<", Get("ispadmin/usage/overview.aspx"));
			Assert.Contains("<th>MSGID_SERVER</th>", Get("ispadmin/monitor/monitor.aspx"));
			Assert.Contains(">Plain<", Get("ispadmin/services/list.aspx"));
		}
	
		[Fact]
		public void TheServicesListSuspendsAndResumesAService()
		{
			string url = "ispadmin/services/list.aspx";
			Func<bool> on = () => Plain(SignIn(admin, password)).Service.ServiceStatus;
			Assert.True(on());
			try
			{
				// Get runs twice, once for the form that is posted and once for the button name
				// read from it.
				string page = Post(url, Get(url), ButtonIn(Get(url), "Plain", "MSGID_552"));
				Assert.False(on());
				Post(url, page, ButtonIn(page, "Plain", "MSGID_EE6B"));
				Assert.True(on());
			}
			finally
			{
				// If a click did not take effect, the service is resumed directly, so later tests
				// find Plain running.
				if (!on()) SignIn(admin, password).ResumeService(Plain(SignIn(admin, password)).Service.ServiceID);
			}
		}

		[Fact]
		public void TheSitePlansAreListedAndOneIsShown()
		{
			// The plan list links the plan's name to its overview page by planDefID.
			Assert.Contains("overview_org_template.aspx?planDefID=" + data.SitePlanID + "\">pgisp<", Get("ispadmin/site-plans/list_org_templates.aspx"));
			Assert.Matches("f_name\">pgisp<", Get("ispadmin/site-plans/overview_org_template.aspx?planDefID=" + data.SitePlanID));
		}

		[Fact]
		public void AResellerPlanIsEditedThroughItsWizard()
		{
			string url = "ispadmin/reseller-plans/edit_reseller_template.aspx?planDefID=" + data.ResellerPlanID;
			// The first wizard step changes the description, and the post of Finish then saves it.
			string page = Post(url, Get(url), "wz_next", "f_description", "Edited");
			Post(url, page, "wz_finish");
			Assert.Equal("Edited", SignIn(admin, password).GetResellerTemplateInfo(new PlanDefKey(data.ResellerPlanID)).Plan.Description);
		}

		[Fact]
		public void AResellerIsForceDeleted()
		{
			string url = "ispadmin/reseller/force_delete.aspx?resellerName=pgdel.test";
			string page = Get(url);
			Assert.Contains("<b>'pgdel.test'</b>", page);
			Post(url, page, "ctl18");
			// After the post, looking up the reseller is refused with a "No row" message, so the
			// reseller is gone.
			Assert.StartsWith("No row", Refusal(() => SignIn(admin, password).GetResellerInfo(new OUKey("pgdel.test"))));
		}
	}
}
