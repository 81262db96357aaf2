// Stand-in for the mail server's plug-in library (IMAILPlugin.dll), outside code that can't be had here.
// It keeps its own plain store under the folder named by the environment variable IMAIL_ROOT
// (default: mailstore under the current folder):
//   <root>/<domain>/                      a domain; "ip", "aliases", "catchall", ".suspended"
//   <root>/<domain>/Users/<user>/         a mailbox; "aliases", "forwards", "autoresponder", ".suspended"
//   <root>/<domain>/MailingLists/<list>   one member a line: name TAB address
//   <root>/<domain>/DistributionLists/<list>  one address a line
// Domains and mailboxes come into the store through ExportImportMailbox (the import tools).
// Results: 0 success, 2 unknown domain, user or list, 3 already there, 4 source missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IMAILPlugin
{
	public class ForwardAddress
	{
		public string Address;
	}

	public class DistributionListMember
	{
		public string EmailAddress;
	}

	public static class IMAILPlugin
	{
		const int OK = 0, Unknown = 2, Exists = 3, NoSource = 4;

		static string Root
		{
			get { return Path.GetFullPath(Environment.GetEnvironmentVariable("IMAIL_ROOT") ?? "mailstore"); }
		}

		static string Local(string path)
		{
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}

		static string Domain(string domain)
		{
			return Path.Combine(Root, domain);
		}

		static string User(string domain, string user)
		{
			return Path.Combine(Domain(domain), "Users", user);
		}

		static List<string> Lines(string file)
		{
			return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToList() : new List<string>();
		}

		// Adds a line to a list file in an existing folder; Exists when the line is there already.
		static int AddLine(string folder, string file, string line)
		{
			if (!Directory.Exists(folder)) return Unknown;
			string path = Path.Combine(folder, file);
			List<string> lines = Lines(path);
			if (lines.Contains(line)) return Exists;
			lines.Add(line);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
			return OK;
		}

		static int RemoveLine(string folder, string file, Func<string, bool> match)
		{
			string path = Path.Combine(folder, file);
			if (!Directory.Exists(folder)) return Unknown;
			List<string> lines = Lines(path);
			if (lines.RemoveAll(l => match(l)) == 0) return Unknown;
			File.WriteAllLines(path, lines);
			return OK;
		}

		static int SetMarker(string folder, bool on)
		{
			if (!Directory.Exists(folder)) return Unknown;
			string marker = Path.Combine(folder, ".suspended");
			if (on) File.WriteAllText(marker, DateTime.UtcNow.ToString("o"));
			else File.Delete(marker);
			return OK;
		}

		static int CreateList(string domain, string kind, string list)
		{
			if (!Directory.Exists(Domain(domain))) return Unknown;
			string path = Path.Combine(Domain(domain), kind, list);
			if (File.Exists(path)) return Exists;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "");
			return OK;
		}

		static int DeleteList(string domain, string kind, string list)
		{
			string path = Path.Combine(Domain(domain), kind, list);
			if (!File.Exists(path)) return Unknown;
			File.Delete(path);
			return OK;
		}

		public static int IsInstalled()
		{
			return Directory.Exists(Root) ? OK : Unknown;
		}

		public static int StopMailServer()
		{
			if (!Directory.Exists(Root)) return Unknown;
			File.WriteAllText(Path.Combine(Root, ".stopped"), DateTime.UtcNow.ToString("o"));
			return OK;
		}

		public static int DeleteDomain(string domain)
		{
			if (!Directory.Exists(Domain(domain))) return Unknown;
			Directory.Delete(Domain(domain), true);
			return OK;
		}

		public static int SuspendDomain(string domain)
		{
			return SetMarker(Domain(domain), true);
		}

		public static int ResumeDomain(string domain)
		{
			return SetMarker(Domain(domain), false);
		}

		public static int GetMailURL(string domain)
		{
			if (!Directory.Exists(Domain(domain))) return Unknown;
			string ip = Lines(Path.Combine(Domain(domain), "ip")).FirstOrDefault();
			Console.Out.WriteLine("http://{0}/", ip ?? domain);
			return OK;
		}

		public static int ChangeDomainIP(string domain, string ip)
		{
			if (!Directory.Exists(Domain(domain))) return Unknown;
			File.WriteAllText(Path.Combine(Domain(domain), "ip"), ip);
			return OK;
		}

		public static int AddDomainAlias(string domain, string alias)
		{
			return AddLine(Domain(domain), "aliases", alias);
		}

		public static int DeleteDomainAlias(string domain, string alias)
		{
			return RemoveLine(Domain(domain), "aliases", l => l == alias);
		}

		public static int SetCatchallUser(string domain, string email)
		{
			if (!Directory.Exists(Domain(domain))) return Unknown;
			File.WriteAllText(Path.Combine(Domain(domain), "catchall"), email);
			return OK;
		}

		public static int DeleteUser(string domain, string user)
		{
			if (!Directory.Exists(User(domain, user))) return Unknown;
			Directory.Delete(User(domain, user), true);
			return OK;
		}

		public static int ResumeUser(string domain, string user)
		{
			return SetMarker(User(domain, user), false);
		}

		public static int AddUserAlias(string domain, string user, string alias)
		{
			return AddLine(User(domain, user), "aliases", alias);
		}

		public static int GetForwardList(string domain, string user, ref ForwardAddress[] forwards)
		{
			if (!Directory.Exists(User(domain, user))) return Unknown;
			forwards = Lines(Path.Combine(User(domain, user), "forwards")).Select(l => new ForwardAddress { Address = l }).ToArray();
			foreach (ForwardAddress forward in forwards) Console.Out.WriteLine(forward.Address);
			return OK;
		}

		public static int DeleteForward(string domain, string user, string forward)
		{
			return RemoveLine(User(domain, user), "forwards", l => l == forward);
		}

		public static int GetAutoResponder(string domain, string user)
		{
			string file = Path.Combine(User(domain, user), "autoresponder");
			if (!File.Exists(file)) return Unknown;
			Console.Out.Write(File.ReadAllText(file));
			return OK;
		}

		public static int SetAutoResponder(string domain, string user, string subject, string message)
		{
			if (!Directory.Exists(User(domain, user))) return Unknown;
			File.WriteAllText(Path.Combine(User(domain, user), "autoresponder"), subject + Environment.NewLine + message + Environment.NewLine);
			return OK;
		}

		public static int AddMailingList(string domain, string list)
		{
			return CreateList(domain, "MailingLists", list);
		}

		public static int DeleteMailingList(string domain, string list)
		{
			return DeleteList(domain, "MailingLists", list);
		}

		public static int AddMailingListMember(string domain, string list, string name, string email)
		{
			if (!File.Exists(Path.Combine(Domain(domain), "MailingLists", list))) return Unknown;
			return AddLine(Path.Combine(Domain(domain), "MailingLists"), list, name + "\t" + email);
		}

		public static int AddDistributionList(string domain, string list)
		{
			return CreateList(domain, "DistributionLists", list);
		}

		public static int DeleteDistributionList(string domain, string list)
		{
			return DeleteList(domain, "DistributionLists", list);
		}

		public static int AddDistributionListMember(string domain, string list, string email)
		{
			if (!File.Exists(Path.Combine(Domain(domain), "DistributionLists", list))) return Unknown;
			return AddLine(Path.Combine(Domain(domain), "DistributionLists"), list, email);
		}

		public static int DeleteDistributionListMember(string domain, string list, string email)
		{
			if (!File.Exists(Path.Combine(Domain(domain), "DistributionLists", list))) return Unknown;
			return RemoveLine(Path.Combine(Domain(domain), "DistributionLists"), list, l => l == email);
		}

		public static int GetDistributionListMemberList(string domain, string list, ref DistributionListMember[] members)
		{
			string file = Path.Combine(Domain(domain), "DistributionLists", list);
			if (!File.Exists(file)) return Unknown;
			members = Lines(file).Select(l => new DistributionListMember { EmailAddress = l }).ToArray();
			foreach (DistributionListMember member in members) Console.Out.WriteLine(member.EmailAddress);
			return OK;
		}

		// Copies a mailbox folder with everything in it; the destination's parents are made as needed.
		public static int ExportImportMailbox(string source, string destination)
		{
			source = Local(source);
			destination = Local(destination);
			if (!Directory.Exists(source)) return NoSource;
			foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
				Directory.CreateDirectory(Path.Combine(destination, dir.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar)));
			Directory.CreateDirectory(destination);
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
				File.Copy(file, Path.Combine(destination, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar)), true);
			return OK;
		}
	}
}
