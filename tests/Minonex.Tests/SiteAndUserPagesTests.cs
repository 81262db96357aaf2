using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ResourceManager;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The site administrator's and the end user's pages (002 siteadmin/, useradmin/) over HTTP, as
	// scripts/start serves them: a reseller selling "Plain", its site "s.su.test" on a site plan with
	// it, and the site's users, made through the engine; each test signs in its own session.
	[Collection("web")]
	public class SiteAndUserPagesTests : IClassFixture<SiteAndUserPagesTests.Data>
	{
		public class Data : IDisposable
		{
			public ResourceData Server;
			public int PlainID;

			public Data()
			{
				ProvEngineConn c = SignIn(admin, password);
				ServiceInfo plain = Plain(c);
				PlainID = plain.Service.ServiceID.ID;
				Server = RegisterPlainServer(c, plain);
				try
				{
					AddReseller(c, "su.test", new CreateResellerServiceInfo { Service = plain.Service.ServiceID, Pool = new PoolData(1), Quotas = new[] { Quota(PlainInstances, 5), Quota(PlainSpace, 20) },
						ResourceDelegates = new ResourcesToDelegateInfo[0], ServiceComponents = new[] { new CreateResellerServiceComponentInfo { ServiceComponent = plain.ServiceComponents[0].ServiceComponentID, Quotas = new QuotaData[0] } } });
					ProvEngineConn reseller = SignIn(admin, password, "su.test");
					AddSite("s.su.test", "su.test", Apply(reseller.GetSiteTemplateInfo(reseller.AddSiteTemplate(PlanOf<SitePlanInfo>(plain, "suweb")))));
				}
				catch { Dispose(); throw; }
			}

			public void Dispose()
			{
				ProvEngineConn c = SignIn(admin, password);
				try { DeleteReseller(c, "su.test"); } catch (Exception) { }
				c.UnregisterServer(Server);
			}
		}

		// One signed-in session over HTTP (its cookies kept, redirects followed), also for other tests of
		// the web collection that need a role signed in.
		internal class Session
		{
			readonly CookieContainer cookies = new CookieContainer();
			public string Path;

			// While the EULA stands unaccepted (registry FirstLogin "1") the login page shows it: it is accepted first.
			// A null user: no one signs in.
			public Session(string user, string pw)
			{
				if (user == null) return;
				string login = "login/Login.aspx?username=" + Uri.EscapeDataString(user) + "&password=" + Uri.EscapeDataString(pw), page = Get(login);
				if (page.Contains("btn_agree"))
				{
					Post("login/EULAForm.aspx", page, "btn_agree");
					Get(login);
				}
			}

			public string Get(string page) { return Send(page, null); }

			public string Post(string page, string form, string button, params string[] fields)
			{
				return Send(page, IspAdminPagesTests.FormBody(form, button, fields));
			}

			string Send(string page, string body)
			{
				HttpWebRequest r = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:8088/cp/" + page);
				r.CookieContainer = cookies;
				if (body != null)
				{
					r.Method = "POST";
					r.ContentType = "application/x-www-form-urlencoded";
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					using (Stream s = r.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
				}
				HttpWebResponse answer;
				try { answer = (HttpWebResponse)r.GetResponse(); }
				catch (WebException e) when (e.Response != null) { answer = (HttpWebResponse)e.Response; }
				using (answer)
				using (StreamReader reader = new StreamReader(answer.GetResponseStream()))
				{
					Path = answer.ResponseUri.AbsolutePath;
					return (int)answer.StatusCode + " " + reader.ReadToEnd();
				}
			}
		}

		static UserKey AddUser(string name)
		{
			return SignIn("admin@s.su.test", "Secret123").AddUser(new UserInfo(new UserData { UserName = name, OUID = new OUKey("s.su.test"), Password = "Secret123", FullName = name, Email = name + "@s.su.test", Enabled = true }));
		}

		readonly Data data;

		public SiteAndUserPagesTests(Data data)
		{
			this.data = data;
		}

		// A reseller's administrator's pages take the provider's default "ResellerCss" branding; a page that
		// sends it to its role's folder gets the folder's default.aspx.
		[Fact]
		public void AResellersAdministratorLandsOnItsHomeAndIsSentBackThereFromASitesEditPage()
		{
			Session s = new Session("admin@su.test", "Secret123");
			Assert.Equal("/cp/ispadmin/default.aspx", s.Path);
			Assert.StartsWith("200 ", s.Get("ispadmin/sites/edit.aspx?siteName=s.su.test"));
			Assert.Equal("/cp/ispadmin/", s.Path);
		}

		[Fact]
		public void TheSiteAdministratorLandsOnHisHomeAndSeesAServicesComponents()
		{
			Session s = new Session("admin@s.su.test", "Secret123");
			Assert.Equal("/cp/siteadmin/default.aspx", s.Path);
			VirtualServiceComponentData component = SignIn(admin, password).GetSiteInfo(new OUKey("s.su.test")).Services.Single().VirtualServiceComponents.Single();
			string page = s.Get("siteadmin/services/serviceoverview.aspx?serviceID=" + data.PlainID);
			Assert.Contains("<a>" + component.DisplayName + "</a></td><td>" + component.Version + "</td>", page);
		}

		[Fact]
		public void TheSiteAdministratorRemovesAUser()
		{
			UserKey user = AddUser("gone");
			Session s = new Session("admin@s.su.test", "Secret123");
			string url = "siteadmin/users/removemsg.aspx?userid=" + user.ID;
			s.Post(url, s.Get(url), "btn_yes");
			Assert.Equal("BadUserPasswordException", Refusal(() => SignIn("gone@s.su.test", "Secret123")));
		}

		[Fact]
		public void TheEndUserChangesThePasswordAndAWrongOldOneIsRefused()
		{
			AddUser("pw");
			Session s = new Session("pw@s.su.test", "Secret123");
			string url = "useradmin/summary/change_password.aspx", page = s.Get(url);
			string refused = s.Post(url, page, "btn_save", "f_oldpassword", "Wrong123", "f_password", "Changed123", "f_password2", "Changed123");
			Assert.Contains("class=\"error-message\">MSGID_1059", refused);
			Assert.Equal(LoginRole.User, SignIn("pw@s.su.test", "Secret123").Login.role);
			s.Post(url, page, "btn_save", "f_oldpassword", "Secret123", "f_password", "Changed123", "f_password2", "Changed123");
			Assert.Equal(LoginRole.User, SignIn("pw@s.su.test", "Changed123").Login.role);
		}

		// The password hint set here then gets the forgotten password mailed on its right answer (the pages
		// read the provider's settings, OUConfig "Settings", for the number of wrong answers allowed).
		[Fact]
		public void TheEndUserEditsTheProfileAndIsMailedAndTheHintGetsTheForgottenPasswordMailed()
		{
			UserKey user = AddUser("eu");
			Session s = new Session("eu@s.su.test", "Secret123");
			// Without a password hint the sign-in lands on the profile page.
			Assert.Equal("/cp/useradmin/summary/edit.aspx", s.Path);
			string url = "useradmin/summary/edit.aspx", log = System.IO.Path.Combine(WebApp.Root, "Logs/web/smtp.log");
			long sent = new FileInfo(log).Length;
			s.Post(url, s.Get(url), "btn_save", "f_FullName", "Eve User", "f_alternateEMail", "eve@su.example", "f_secretAnswer", "Rex");
			UserData saved = SignIn(admin, password).GetUserInfo(user).User;
			Assert.Equal("Eve User", saved.FullName);
			Assert.Equal("eve@su.example", ((UserData)MinonexFormatter.Deserialize(saved.UserDetails)).AlternateEMail);
			string mails = File.ReadAllText(log).Substring((int)sent);
			Assert.Contains("Password Hint details changed", mails);
			Assert.Contains("eve@su.example", mails);

			ProvEngineConn isp = SignIn(admin, password);
			EDictionary settings;
			try { settings = isp.GetOUConfig("Settings", "None"); } catch (Exception) { settings = new EDictionary(); }
			settings["PasswordRetrievalThreshold"] = 3;
			isp.SetOUConfig("Settings", "None", settings);
			Session anyone = new Session(null, null);
			string login = anyone.Get("login/Login.aspx");
			string hint = anyone.Post("login/Login.aspx", login, null, "__EVENTTARGET", Regex.Match(login, "[\\w$]*\\$forgot").Value, "username", "eu@s.su.test");
			Assert.Equal("/cp/login/ValidatePasswordHintAnswer.aspx", anyone.Path);
			url = "login/ValidatePasswordHintAnswer.aspx?UserName=eu%40s.su.test";
			Assert.Contains("Hint Answer entered is not correct", anyone.Post(url, hint, "btn_EmailMePassword", "SecretAnswer", "Max"));
			sent = new FileInfo(log).Length;
			anyone.Post(url, hint, "btn_EmailMePassword", "SecretAnswer", "rex");
			Assert.Equal("/cp/login/PasswordSentConfirmation.aspx", anyone.Path);
			Assert.Contains("To: eve@su.example'\nb'Subject: Your password", File.ReadAllText(log).Substring((int)sent));
		}

		// The engine's template mails (TemplateLib, which looks the settings up as "settings") go out in the
		// charset the ISP set: here a reseller's new site is announced.
		[Fact]
		public void ATemplateMailGoesOutInTheCharsetTheIspSet()
		{
			ProvEngineConn isp = SignIn(admin, password);
			EDictionary settings = isp.GetOUConfig("Settings", "None");
			object was = settings["encodingType"];
			settings["encodingType"] = "iso-8859-1";
			isp.SetOUConfig("Settings", "None", settings);
			AddReseller(isp, "em.test");
			try
			{
				string log = System.IO.Path.Combine(WebApp.Root, "Logs/web/smtp.log");
				long sent = new FileInfo(log).Length;
				AddSite("s.em.test", "em.test");
				string mail = File.ReadAllText(log).Substring((int)sent);
				Assert.Contains("Subject: New Site Activated", mail);
				Assert.Contains("charset=iso-8859-1", mail);
			}
			finally
			{
				settings["encodingType"] = was;
				isp.SetOUConfig("Settings", "None", settings);
				DeleteReseller(isp, "em.test");
			}
		}

		// Clients signing in at once each reach the home page: the web app's registry reads give the stored
		// values while other requests open and close the same keys.
		[Fact]
		public void SignInsAtOnceEachReachTheHomePage()
		{
			new Session(admin, password);
			ServicePointManager.FindServicePoint(new Uri("http://127.0.0.1:8088/")).ConnectionLimit = 4;
			string[] homes = Enumerable.Range(0, 4).Select(c => System.Threading.Tasks.Task.Run(() => Enumerable.Range(0, 15).Select(i => new Session(admin, password).Path).ToArray()))
				.ToArray().SelectMany(t => t.Result).ToArray();
			Assert.Equal(Enumerable.Repeat("/cp/ispadmin/default.aspx", 60), homes);
		}
	}
}
