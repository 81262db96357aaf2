// Missing Minonex.CP form of 002's end-user profile page (useradmin/summary/edit.aspx.cs).
using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP
{
	/// <summary>
	/// A user's profile (full name, e-mail) followed by the password-hint details of
	/// PasswordHintEditForm (alternate e-mail, secret question and answer).
	/// </summary>
	public class UsersForm : PasswordHintEditForm
	{
		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new TextBoxRow("FullName", _("MSGID_1035")));
			Rows.Add(new EmailRow("Email", _("MSGID_EMAIL"), FormTableFlags.Editable));
			base.OnInit(e);
		}

		public new void LoadForm(UserInfo user)
		{
			SortedList row = mapFromPasswordHintInfo(user);
			row["FullName"] = user.User.FullName;
			row["Email"] = user.User.Email;
			SetFormProperties(row);
		}

		/// <summary>Writes the form's values into info's user and returns info.</summary>
		public UserInfo mapToUserInfo(UserInfo info)
		{
			IDictionary d = GetFormProperties();
			info.User.FullName = (string)d["FullName"];
			info.User.Email = (string)d["Email"];
			return mapToPasswordHintInfo(info);
		}
	}
}
