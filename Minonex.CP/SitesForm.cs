// Missing Minonex.CP form of 002's site pages (EditSite, OrgOverviewPage).
using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>
	/// A site's details: its name (never edited here), display name and contact; the contact's name
	/// and e-mail are required.
	/// </summary>
	public class SitesForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			TextBoxRow name = new TextBoxRow("Name", _("MSGID_1035"));
			name.EditStyle = FormTableRowStyle.ViewOnly;
			Rows.Add(name);
			Rows.Add(new TextBoxRow("DisplayName", _("MSGID_933")));
			Rows.Add(new SubtitleRow(_("MSGID_CONTACT")));
			Rows.Add(new TextBoxRow("ContactName", _("MSGID_CONTACT_NAME"), FormTableFlags.Required));
			Rows.Add(new EmailRow("ContactEmail", _("MSGID_CONTACT_EMAIL"), FormTableFlags.Required));
			Rows.Add(new TextBoxRow("ContactPhone", _("MSGID_CONTACT_PHONE")));
			base.OnInit(e);
		}

		public void LoadForm(SiteInfo info)
		{
			Hashtable t = new Hashtable();
			t["Name"] = info.Site.Name;
			t["DisplayName"] = info.Site.DisplayName;
			t["ContactName"] = info.Site.ContactName;
			t["ContactEmail"] = info.Site.ContactEmail;
			t["ContactPhone"] = info.Site.ContactPhone;
			SetFormProperties(t);
		}

		/// <summary>Writes the form's values into info's site and returns info.</summary>
		public SiteInfo mapToSiteInfo(SiteInfo info)
		{
			IDictionary d = GetFormProperties();
			info.Site.DisplayName = (string)d["DisplayName"];
			info.Site.ContactName = (string)d["ContactName"];
			info.Site.ContactEmail = (string)d["ContactEmail"];
			info.Site.ContactPhone = (string)d["ContactPhone"];
			return info;
		}
	}
}
