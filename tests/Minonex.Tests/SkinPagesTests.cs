/*
 * Drives the ISP administrator's skin pages over HTTP. The tests post the edit form as multipart,
 * with a style sheet and a zip built in memory, and then check the returned list page, the files
 * written under the temp folder, and the skin list that the provisioning engine reports. PostSkin
 * fetches the form first so that PostFiles can copy its fields and the full names of its file
 * inputs. Skin and NewSkin go straight to the engine, to look up or create a skin without the
 * pages. Most tests delete the skin they made in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The ISP administrator's skins (002 ispadmin/Skins, its apply links served by siteadmin's
	// SAApplySkin), in the same signed-in session as the ISP administrator's pages.
	public partial class IspAdminPagesTests
	{
		/// <summary>
		/// Saving the editor opened with ID 0 adds a new skin, which the add test then finds by
		/// name.
		/// </summary>
		const string SkinForm = "ispadmin/skins/editskin.aspx?ID=0";

		// Posts the skin form (name, styles.css, the zip of the named files) as the browser sends it.
		string PostSkin(string url, string name, params string[] zipped)
		{
			// The add test reads styles.css back and expects exactly this text, so changing it
			// means changing that assertion.
			return PostSkin(url, name, "body { color: #123; }", zipped);
		}

		/// <summary>
		/// This overload lets a test send its own style sheet, such as the empty one the edit test
		/// expects to be refused.
		/// </summary>
		string PostSkin(string url, string name, string css, string[] zipped)
		{
			// The GET comes first because PostFiles takes the form's own fields and the full names
			// of its file inputs from this page.
			string page = Get(url);
			MemoryStream zip = new MemoryStream();
			// The archive must be disposed before zip.ToArray() so that its entries and directory
			// are written. ToArray still works after the archive has closed the MemoryStream.
			using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create))
				foreach (string file in zipped)
					using (Stream s = archive.CreateEntry(file).Open()) s.Write(new byte[] { 71, 73, 70 }, 0, 3);
			// The two file fields are listed with null values here and sent as file parts below.
			// Code page 28591 (Latin-1) gives one character per byte, so the zip fits into the
			// string-built body.
			return PostFiles(url, page, "btn_save", new[] { "f_skinname", name, "f_stylesheet", null, "f_images", null },
				new[] { "f_stylesheet", "styles.css", css }, new[] { "f_images", "images.zip", Encoding.GetEncoding(28591).GetString(zip.ToArray()) });
		}

		// Posts the page's form (fields as Post takes them) as multipart, as the browser sends a form
		// with files, each file given as its field's name suffix, its file name and its content.
		string PostFiles(string url, string page, string button, string[] fields, params string[][] files)
		{
			// Each part opens with "--" plus the boundary, so the separator lines read
			// "----pgpart", and the closing one adds a trailing "--".
			string boundary = "--pgpart";
			StringBuilder body = new StringBuilder();
			// Form fields become three-element arrays with a null file name, so one loop writes
			// both fields and files. A null at index 1 marks a plain field, named as it stands. A
			// file part is named by the first name attribute in the page that ends with the given
			// suffix. If there is none, Groups[1].Value is empty and the part goes out with an
			// empty name.
			foreach (string[] p in Form(page, button, fields).Select(f => new[] { f.Key, null, f.Value }).Concat(files))
				body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + (p[1] == null ? p[0] : Regex.Match(page, "name=\"([^\"]*" + p[0] + ")\"").Groups[1].Value)
					+ "\"" + (p[1] == null ? "" : "; filename=\"" + p[1] + "\"\r\nContent-Type: application/octet-stream") + "\r\n\r\n" + p[2] + "\r\n");
			return Send(url, body + "--" + boundary + "--\r\n", "multipart/form-data; boundary=" + boundary);
		}

		/// <summary>
		/// The name is put straight into the DataTable filter. SingleOrDefault gives null when no
		/// skin has the name, which the refusal and removal tests assert, and it throws if two
		/// skins share the name.
		/// </summary>
		internal static DataRow Skin(string name)
		{
			return SignIn(admin, password).GetSkinsList(null).Select("SkinName = '" + name + "'").SingleOrDefault();
		}

		/// <summary>
		/// Adds the skin through the engine under the administrator's OU. What EditSkin returns is
		/// used by the tests as the skin's ID, for apply links and DeleteSkin.
		/// </summary>
		internal static string NewSkin(string name)
		{
			ProvEngineConn c = SignIn(admin, password);
			return c.EditSkin(new SkinsData { OUID = c.Login.OUID, SkinName = name }, "add").ToString();
		}

		[Fact]
		public void ASkinIsAddedFromACssAndAZipOfImages()
		{
			// The page returned after the save is the skin list, which should show the new name in
			// a cell.
			string list = PostSkin(SkinForm, "pgskin", "logo.gif", "b.png");
			string id = Skin("pgskin")["ID"].ToString();
			try
			{
				Assert.Contains("<td>pgskin</td>", list);
				// The test expects each skin's files in a folder named by its ID under this temp
				// path.
				string folder = Path.Combine(Path.GetTempPath(), "minonex-cp-pages-test/common/css/styles", id);
				Assert.Equal("body { color: #123; }", File.ReadAllText(Path.Combine(folder, "styles.css")));
				Assert.True(File.Exists(Path.Combine(folder, "b.png")));
			}
			finally { SignIn(admin, password).DeleteSkin(id); }
		}

		[Fact]
		public void AZipHoldingANonImageIsRefused()
		{
			// The refused save shows the exception's name in the page's error message, and no skin
			// of that name is stored.
			Assert.Contains("class=\"error-message\">SkinInvalidZipContentsException<", PostSkin(SkinForm, "pgbadskin", "logo.gif", "run.sh"));
			Assert.Null(Skin("pgbadskin"));
		}

		[Fact]
		public void ASkinIsAppliedAndMadeDefaultAndIsThenNotRemoved()
		{
			string id = NewSkin("pgapplied");
			ProvEngineConn c = SignIn(admin, password);
			try
			{
				string list = Get("ispadmin/skins/list.aspx");
				foreach (string setting in new[] { Constants.SKIN_CONFIG_CURRENT, Constants.SKIN_CONFIG_DEFAULT })
				{
					// The apply link is taken from the list page for this ID and setting.
					// HtmlDecode turns "&amp;" back into "&" so that the GET carries a real query
					// string.
					Get("ispadmin/skins/" + HttpUtility.HtmlDecode(Regex.Match(list, "href=\"(ApplySkin.aspx\\?ID=" + id + "&amp;settings=" + setting + ")\"").Groups[1].Value));
					Assert.Equal(id, c.GetOUConfig("Settings", "None")[setting]);
				}
				// Once the skin is current and default, removing it from the list is refused and
				// the skin stays.
				Assert.Contains("SkinIsDefaultException", Post("ispadmin/skins/list.aspx", list, ButtonIn(list, "pgapplied", "MSGID_REMOVE")));
				Assert.NotNull(Skin("pgapplied"));
			}
			finally
			{
				// Both settings are cleared so that later tests do not start with this skin as
				// current or default.
				EDictionary settings = c.GetOUConfig("Settings", "None");
				settings.Remove(Constants.SKIN_CONFIG_CURRENT);
				settings.Remove(Constants.SKIN_CONFIG_DEFAULT);
				c.SetOUConfig("Settings", "None", settings);
				c.DeleteSkin(id);
			}
		}

		[Fact]
		public void ASkinIsEditedFromTheList()
		{
			string id = NewSkin("pgedited");
			try
			{
				string list = Get("ispadmin/skins/list.aspx");
				// The edit button opens the editor with the skin's name already filled in.
				Assert.Contains("value=\"pgedited\"", Post("ispadmin/skins/list.aspx", list, ButtonIn(list, "pgedited", "MSGID_EDIT")));
				// Saving the skin's own editor under a new name renames it; the old name is not
				// looked up again.
				PostSkin("ispadmin/skins/editskin.aspx?ID=" + id, "pgedited2", "logo.gif");
				Assert.NotNull(Skin("pgedited2"));
				// An empty style sheet is not saved, and the page says so.
				Assert.Contains("class=\"error-message\">MSGID_2E3EF8FMSGID_WVH_31E9BEE", PostSkin("ispadmin/skins/editskin.aspx?ID=" + id, "pgedited3", "", new[] { "logo.gif" }));
			}
			finally { SignIn(admin, password).DeleteSkin(id); }
		}

		[Fact]
		public void ASkinIsRemovedFromTheList()
		{
			// No finally here: removal through the list page is itself what the test checks.
			NewSkin("pgremoved");
			string list = Get("ispadmin/skins/list.aspx");
			Post("ispadmin/skins/list.aspx", list, ButtonIn(list, "pgremoved", "MSGID_REMOVE"));
			Assert.Null(Skin("pgremoved"));
		}
	}
}
