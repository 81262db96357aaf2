using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Lost code of 002 (InvalidLicenseKey's form): asks for the master licence key
	/// ("LicenseControl") and registers it (Command "register").
	/// </summary>
	public class MasterLicenseForm : FormTable
	{
		public MasterLicenseForm()
		{
			HasButtons = false;
			Rows.Add(new SubtitleRow(_("MSGID_350B2617")));
			Rows.Add(new TextBoxRow("LicenseControl", _("MSGID_LICENSEKEY"), FormTableFlags.Mandatory));
			AddButton("register", _("MSGID_1F9FFCB5"), true);
		}

		public Hashtable GetData()
		{
			Hashtable hash = new Hashtable();
			hash["LicenseControl"] = GetFormProperties()["LicenseControl"];
			return hash;
		}
	}
}
