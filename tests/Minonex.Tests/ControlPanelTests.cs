using System;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Microsoft.Win32;
using Minonex.WVH;
using Xunit;

namespace Minonex.Tests
{
	// The control panel web app (Minonex.CP/web) hosted in-process as the web server hosts it
	// (ApplicationHost, at /cp): Global.asax starts the engine and sets ConnectionManager's engine
	// type, the request runs the login page (002 LoginPage) with session and forms authentication.
	// The request is the login's single sign-on form (username/password in the query), which goes
	// through LoginPage._login. The host runs on a copy of the web folder, with this assembly in its bin.
	public class ControlPanelTests
	{
		static readonly string admin, password;
		static readonly WebHost host;

		static ControlPanelTests()
		{
			RegistryKey k = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY);
			admin = (string)k.GetValue("AdminUser");
			password = (string)k.GetValue("AdminPassword");
			string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../Minonex.CP/web"));
			string copy = Path.Combine(Path.GetTempPath(), "minonex-cp-test");
			if (Directory.Exists(copy)) Directory.Delete(copy, true);
			Process.Start("cp", "-r \"" + web + "\" \"" + copy + "\"").WaitForExit();
			foreach (string dll in new[] { typeof(WebHost).Assembly.Location, typeof(FactAttribute).Assembly.Location })
				File.Copy(dll, Path.Combine(copy, "bin", Path.GetFileName(dll)));
			host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/cp", copy);
		}

		public class WebHost : MarshalByRefObject
		{
			/// <summary>
			/// Runs one GET with the registry value FirstLogin set as given (here: Mono keeps the
			/// registry per application domain); returns "status Location body". The value is put back.
			/// </summary>
			public string Get(string page, string query, string firstLogin)
			{
				RegistryKey k = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, true);
				object was = k.GetValue("FirstLogin");
				k.SetValue("FirstLogin", firstLogin);
				try
				{
					StringWriter output = new StringWriter();
					Request request = new Request(page, query, output);
					HttpRuntime.ProcessRequest(request);
					request.Done.WaitOne();
					return request.Status + " " + request.Location + " " + output;
				}
				finally
				{
					if (was != null) k.SetValue("FirstLogin", was);
					k.Close();
				}
			}

			public override object InitializeLifetimeService() { return null; }
		}

		class Request : SimpleWorkerRequest
		{
			public int Status = 200;
			public string Location = "";
			public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
			readonly string path;
			public Request(string page, string query, TextWriter output) : base(page, query, output) { path = "/cp/" + page; }
			public override string GetUriPath() { return path; }
			public override string GetFilePath() { return path; }
			public override string GetPathInfo() { return ""; }
			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
			public override void SendUnknownResponseHeader(string name, string value) { if (name == "Location") Location = value; }
			public override void SendKnownResponseHeader(int index, string value) { if (index == HeaderLocation) Location = value; }
			public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
			public override string GetRemoteAddress() { return "127.0.0.1"; }
		}

		[Fact]
		public void TheEULAComesBeforeTheFirstLogin()
		{
			// Even a single sign-on request, which carries the credentials, gets the EULA alone.
			string page = host.Get("login/Login.aspx", "username=" + admin + "&password=" + HttpUtility.UrlEncode(password), "1");
			Assert.StartsWith("200", page);
			Assert.Contains("value=\"MSGID_AGREE\"", page);
			Assert.DoesNotContain("type=\"password\"", page);
		}

		[Fact]
		public void TheAdministratorLandsOnTheISPHomeAndAWrongPasswordStaysWithItsError()
		{
			Assert.StartsWith("302 /cp/ispadmin/default.aspx", host.Get("login/Login.aspx", "username=" + admin + "&password=" + HttpUtility.UrlEncode(password), "0"));
			string refused = host.Get("login/Login.aspx", "username=" + admin + "&password=wrong", "0");
			Assert.StartsWith("200", refused);
			Assert.Contains("class=\"error-message\">BadUserPasswordException<", refused);
		}
	}
}
