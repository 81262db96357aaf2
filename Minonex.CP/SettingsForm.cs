// Missing Minonex.CP form of 002's panel settings page (resellersettings/OverviewSettings).
using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.resellersettings
{
	/// <summary>
	/// The panel's settings as OverviewSettings reads them: log archiving (EnableArchive,
	/// MoveDeleteFiles MoveFiles|DeleteFiles, LogFilePath, LogRotate "0".."3" hourly..monthly),
	/// automatic download (EnableAutoDownload, DownloadSchedule "0".."2" daily..monthly) and the
	/// import files' encoding (encodingType).
	/// </summary>
	public class SettingsForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			// The rows fall under three subtitles: log archive, automatic download, and mail,
			// which holds only the encoding row.
			Rows.Add(new SubtitleRow(_("MSGID_LOG_ARCHIVE")));
			Rows.Add(new CheckBoxRow("EnableArchive", _("MSGID_ENABLE_ARCHIVE")));
			// The value stored under MoveDeleteFiles is the item value, MoveFiles or DeleteFiles,
			// not the translated label.
			DropDownListRow move = new DropDownListRow("MoveDeleteFiles", _("MSGID_MOVE_DELETE_FILES"), FormTableFlags.Editable);
			move.AddItem(_("MSGID_MOVE_FILES"), "MoveFiles");
			move.AddItem(_("MSGID_DELETE_FILES"), "DeleteFiles");
			Rows.Add(move);
			Rows.Add(new TextBoxRow("LogFilePath", _("MSGID_LOG_FILE_PATH")));
			// The same label carries different values in different lists: every day is "1" here
			// but "0" in DownloadSchedule, so each stored value must be read against its own row.
			DropDownListRow rotate = new DropDownListRow("LogRotate", _("MSGID_LOG_ROTATE"), FormTableFlags.Editable);
			rotate.AddItem(_("MSGID_EVERY_HOUR"), "0");
			rotate.AddItem(_("MSGID_EVERY_DAY"), "1");
			rotate.AddItem(_("MSGID_EVERY_WEEK"), "2");
			rotate.AddItem(_("MSGID_EVERY_MONTH"), "3");
			Rows.Add(rotate);
			Rows.Add(new SubtitleRow(_("MSGID_AUTO_DOWNLOAD")));
			Rows.Add(new CheckBoxRow("EnableAutoDownload", _("MSGID_ENABLE_AUTO_DOWNLOAD")));
			DropDownListRow schedule = new DropDownListRow("DownloadSchedule", _("MSGID_DOWNLOAD_SCHEDULE"), FormTableFlags.Editable);
			schedule.AddItem(_("MSGID_EVERY_DAY"), "0");
			schedule.AddItem(_("MSGID_EVERY_WEEK"), "1");
			schedule.AddItem(_("MSGID_EVERY_MONTH"), "2");
			Rows.Add(schedule);
			Rows.Add(new SubtitleRow(_("MSGID_MAIL")));
			DropDownListRow encoding = new DropDownListRow("encodingType", _("MSGID_ENCODING"), FormTableFlags.Editable);
			// The encoding items are added by name alone, so these four names are the only choices
			// the row offers.
			foreach (string name in new string[] { "utf-8", "iso-8859-1", "windows-1252", "us-ascii" })
				encoding.AddItem(name);
			Rows.Add(encoding);
			base.OnInit(e);
		}

		/// <summary>
		/// Values reach rows by key, as the defaults below show, so config must use the row keys
		/// given above.
		/// </summary>
		public void LoadForm(IDictionary config)
		{
			SetFormProperties(config);
		}

		/// <summary>The defaults: no archiving (files deleted), no automatic download, UTF-8.</summary>
		public void LoadForm()
		{
			Hashtable t = new Hashtable();
			t["EnableArchive"] = false;
			t["MoveDeleteFiles"] = "DeleteFiles";
			t["LogFilePath"] = "";
			// LogRotate "1" selects every day, and DownloadSchedule "0" also selects every day
			// even though automatic download starts off; LogFilePath starts empty.
			t["LogRotate"] = "1";
			t["EnableAutoDownload"] = false;
			t["DownloadSchedule"] = "0";
			t["encodingType"] = "utf-8";
			SetFormProperties(t);
		}
	}
}
