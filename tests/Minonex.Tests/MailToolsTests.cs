/*
 * Runs each mail tool in this process through its assembly's entry point, against a store rooted
 * at a fresh IMAIL_ROOT folder, and checks exit codes, printed output and files. The constructor
 * imports an admin mailbox holding one message and two forwards into example.com, so every test
 * starts from that domain and user. Run captures what a tool prints into output and returns Main's
 * exit code. Test parallelization is off for the whole assembly, which matters here because
 * IMAIL_ROOT and Console.Out are process-wide.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Minonex.Tests
{
	// Each mail tool through its own Main, on the IMAILPlugin stand-in's store in a fresh folder.
	public class MailToolsTests : IDisposable
	{
		/// <summary>
		/// A GUID in the name gives each test instance its own store.
		/// </summary>
		readonly string root = Path.Combine(Path.GetTempPath(), "imail-" + Guid.NewGuid().ToString("N"));
		readonly string export;
		string output;

		public MailToolsTests()
		{
			Directory.CreateDirectory(root);
			Environment.SetEnvironmentVariable("IMAIL_ROOT", root);
			// The export folder sits beside root, named after it with "-export", so Dispose
			// deletes it separately.
			export = Path.Combine(root, "..", Path.GetFileName(root) + "-export");
			Directory.CreateDirectory(Path.Combine(export, "admin"));
			File.WriteAllText(Path.Combine(export, "admin", "1.msg"), "hello");
			File.WriteAllText(Path.Combine(export, "admin", "forwards"), "a@x.test\nb@x.test\n");
			// The import must return 0, or every test fails during construction; it creates
			// example.com under root with admin's mail copied in.
			Assert.Equal(0, Run("EPostImportDomain", "example.com", Path.Combine(root, "example.com"), export, "admin", "1", "1", "1", "1", "1", "1", "1", "1"));
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
			Directory.Delete(export, true);
		}

		int Run(string tool, params string[] args)
		{
			TextWriter old = Console.Out;
			StringWriter sw = new StringWriter();
			Console.SetOut(sw);
			// Main's string[] goes in as the single element of the invoke array. output is set in
			// finally, so it holds the printed text even when Main throws, and Console.Out is
			// always put back.
			try { return (int)Assembly.Load(tool).EntryPoint.Invoke(null, new object[] { args }); }
			finally { Console.SetOut(old); output = sw.ToString(); }
		}

		string Domain(params string[] parts)
		{
			// With no parts, Path.Combine() yields an empty string, and the result is the domain
			// folder itself, root/example.com.
			return Path.Combine(root, "example.com", Path.Combine(parts));
		}

		[Fact]
		public void WrongArgumentCountsPrintUsage()
		{
			string[] tools = { "EDeleteUser", "EDeleteMailingList", "EDeleteDomainAlias", "SoldaLia", "EDeleteForward", "EPostImportDomain",
				"EAddDistributionList", "EPostImportUser", "EPreExportUser", "EGetMailURL", "EDeleteDistributionList", "EGetAutoResponder",
				"EGetForwardList", "EChangeDomainIP", "ESetAutoResponder", "EAddDistributionListMember", "EDeleteDomain", "EStopMailServer",
				"EAddDomainAlias", "NorroNexUser", "EAddUserAlias", "EAddMailingListMember", "EGetDistributionListMemberList",
				"ESuspendDomain", "EAddMailingList", "DravaTro", "EDeleteDistributionListMember", "ESetCatchallUser" };
			foreach (string tool in tools)
			{
				// The import takes twelve arguments, so thirteen is one too many even for it. Each
				// tool must answer 1 and print a usage line whose second space- or line-separated
				// word is its own name.
				Assert.Equal(1, Run(tool, "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m"));
				Assert.Equal(tool, output.Split(' ', '\r', '\n')[1]);
			}
		}

		[Fact]
		public void ServerAndDomainTools()
		{
			Assert.Equal(0, Run("SoldaLia"));
			Assert.Equal(0, Run("EStopMailServer"));
			// Stopping the server leaves a .stopped file at the store's root.
			Assert.True(File.Exists(Path.Combine(root, ".stopped")));
			Assert.Equal(0, Run("EChangeDomainIP", "example.com", "127.0.0.1"));
			Assert.Equal(0, Run("EGetMailURL", "example.com"));
			Assert.Equal("http://127.0.0.1/", output.Trim());
			Assert.Equal(0, Run("ESuspendDomain", "example.com"));
			Assert.True(File.Exists(Domain(".suspended")));
			Assert.Equal(0, Run("DravaTro", "example.com"));
			// DravaTro removes the .suspended marker that ESuspendDomain wrote.
			Assert.False(File.Exists(Domain(".suspended")));
			Assert.Equal(0, Run("EAddDomainAlias", "example.com", "example.net"));
			// Exit codes as these tools use them: 3 when the item already exists, 2 when it isn't
			// found.
			Assert.Equal(3, Run("EAddDomainAlias", "example.com", "example.net"));
			Assert.Equal(0, Run("EDeleteDomainAlias", "example.com", "example.net"));
			Assert.Equal(2, Run("EDeleteDomainAlias", "example.com", "example.net"));
			Assert.Equal(0, Run("ESetCatchallUser", "example.com", "admin@example.com"));
			Assert.Equal("admin@example.com", File.ReadAllText(Domain("catchall")));
			Assert.Equal(0, Run("EDeleteDomain", "example.com"));
			Assert.Equal(2, Run("EGetMailURL", "example.com"));
		}

		[Fact]
		public void UserTools()
		{
			Assert.True(File.Exists(Domain("Users", "admin", "1.msg")));
			Assert.Equal(0, Run("EGetForwardList", "example.com", "admin"));
			// Forwards come back one per line in file order; carriage returns are stripped so the
			// check holds for either line ending.
			Assert.Equal("a@x.test\nb@x.test", output.Trim().Replace("\r", ""));
			Assert.Equal(0, Run("EDeleteForward", "example.com", "admin", "a@x.test"));
			Assert.Equal(2, Run("EDeleteForward", "example.com", "admin", "a@x.test"));
			Assert.Equal(0, Run("EAddUserAlias", "example.com", "admin", "root"));
			// With no autoresponder set yet, the get answers 2.
			Assert.Equal(2, Run("EGetAutoResponder", "example.com", "admin"));
			Assert.Equal(0, Run("ESetAutoResponder", "example.com", "admin", "Away", "Back soon"));
			Assert.Equal(0, Run("EGetAutoResponder", "example.com", "admin"));
			Assert.Equal("Away\nBack soon", output.Trim().Replace("\r", ""));
			File.WriteAllText(Domain("Users", "admin", ".suspended"), "");
			// NorroNexUser clears the user's .suspended marker.
			Assert.Equal(0, Run("NorroNexUser", "example.com", "admin"));
			Assert.False(File.Exists(Domain("Users", "admin", ".suspended")));

			// Export admin's mailbox, import it as bob, then delete both.
			Assert.Equal(0, Run("EPreExportUser", "example.com", "admin", Domain(), export, "1", "1", "1"));
			// Importing the exported mailbox under the new name bob carries admin's 1.msg across.
			Assert.Equal(0, Run("EPostImportUser", "example.com", "bob", Domain(), export, "1", "1", "1"));
			Assert.Equal("hello", File.ReadAllText(Domain("Users", "bob", "1.msg")));
			Assert.Equal(0, Run("EDeleteUser", "example.com", "bob"));
			Assert.Equal(2, Run("EDeleteUser", "example.com", "bob"));
			// An export folder that doesn't exist makes the import answer 4.
			Assert.Equal(4, Run("EPostImportUser", "example.com", "bob", Domain(), Path.Combine(root, "none"), "1", "1", "1"));
		}

		[Fact]
		public void ListTools()
		{
			Assert.Equal(0, Run("EAddMailingList", "example.com", "news"));
			Assert.Equal(3, Run("EAddMailingList", "example.com", "news"));
			Assert.Equal(0, Run("EAddMailingListMember", "example.com", "news", "Bob", "bob@x.test"));
			// A member is stored as one line in the list's file: name, a tab, then the address.
			Assert.Equal("Bob\tbob@x.test", File.ReadAllText(Domain("MailingLists", "news")).Trim());
			Assert.Equal(0, Run("EDeleteMailingList", "example.com", "news"));
			Assert.Equal(2, Run("EAddMailingListMember", "example.com", "news", "Bob", "bob@x.test"));

			Assert.Equal(0, Run("EAddDistributionList", "example.com", "staff"));
			Assert.Equal(0, Run("EAddDistributionListMember", "example.com", "staff", "a@x.test"));
			Assert.Equal(0, Run("EAddDistributionListMember", "example.com", "staff", "b@x.test"));
			Assert.Equal(0, Run("EDeleteDistributionListMember", "example.com", "staff", "a@x.test"));
			Assert.Equal(0, Run("EGetDistributionListMemberList", "example.com", "staff"));
			Assert.Equal("b@x.test", output.Trim());
			Assert.Equal(0, Run("EDeleteDistributionList", "example.com", "staff"));
			Assert.Equal(2, Run("EGetDistributionListMemberList", "example.com", "staff"));
			// A domain that doesn't exist also answers 2.
			Assert.Equal(2, Run("EAddDistributionList", "nowhere.test", "staff"));
		}
	}
}
