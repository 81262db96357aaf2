using System;
using System.Collections;

using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.Backend;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP
{
	/////////////////////////////
	/// PasswordHint Info Object
	/////////////////////////////
	/// <summary>
	/// enpasswdHint User Info Editor for Virtual Acct
	/// </summary>
	public class PasswordHintEditForm : Minonex.Lib.UI.FormTable.FormTable
	{
		/////////////////////////////
		/// Let's get this thing up on the screen.
		/////////////////////////////

		protected override void OnInit(EventArgs e)
		{
			/// your password hint
			SubtitleRow psstitle = new SubtitleRow(_("MSGID_B973197"));
			Rows.Add(psstitle);
			/// alternate email address
			EmailRow alternateEmail = new EmailRow("alternateEMail", _("MSGID_EF2CDF1"), FormTableFlags.Mandatory);
			Rows.Add(alternateEmail);
			/// secret password hint list
			DropDownListRow hintlist = new DropDownListRow("secretQuestion", _("MSGID_28A8760A"), FormTableFlags.Mandatory);
			/// what is your mother's maiden name?
			hintlist.AddItem("motherMaidenName", _("MSGID_2E6D12B2"));
			/// what is your best friend's name?
			hintlist.AddItem("bestFriendName", _("MSGID_13532F7"));
			/// what was the name of your first pet?
			hintlist.AddItem("petName", _("MSGID_27E55959"));
			/// what month and year were you born in?
			hintlist.AddItem("birthTime", _("MSGID_BC97C32"));
			/// where was your first school?
			hintlist.AddItem("firstSchool", _("MSGID_35A5BF93"));
			/// what is your favorite pastime?
			hintlist.AddItem("favouritePastime", _("MSGID_1120AAAB"));
			/// what is your favorite song?
			hintlist.AddItem("favouriteSong", _("MSGID_5607EA8"));
			/// what is your favorite restaurant?
			hintlist.AddItem("favouriteRestaurant", _("MSGID_2E97E9F3"));
			/// what is your favorite food?
			hintlist.AddItem("favouriteFood", _("MSGID_16BCC41E"));
			/// what is your favorite color?
			hintlist.AddItem("favouriteColour", _("MSGID_13558389"));
			/// what make was your car or bikes?
			hintlist.AddItem("makeCarBike", _("MSGID_1C3B102C"));
			/// who was your childhood hero?
			hintlist.AddItem("childhoodHero", _("MSGID_3A4E4E91"));
			/// where did you meet your spouse?
			hintlist.AddItem("meetSpouse", _("MSGID_1ABE9E2F"));
			Rows.Add(hintlist);
			/// hint answer
			TextBoxRow ans = new TextBoxRow("secretAnswer", _("MSGID_39E3346"), FormTableFlags.Mandatory);
			Rows.Add(ans);
			/// Hint Answer string length validation
			ans.StringLenValidationRequired = true;
			// The 255 limit applies to the plain answer the user types, before it is encrypted.
			ans.StringLenMax = 255;
		}

		public void LoadForm(UserInfo user)
		{
			SortedList l_row = mapFromPasswordHintInfo(user);
			SetFormProperties(l_row);
		}

		public void LoadForm()
		{
			// These keys must match the row names given in OnInit.
			SortedList l_row = new SortedList();
			l_row.Add("alternateEMail", "");
			l_row.Add("secretQuestion", "");
			l_row.Add("secretAnswer", "");
			SetFormProperties(l_row);
		}

		public SortedList mapFromPasswordHintInfo(UserInfo info)
		{
			SortedList l_row = new SortedList();
			String s_hintAnswer = "";

			UserData ud = info.User;

			// A non-empty serialized UserDetails blob takes precedence: its three hint fields
			// overwrite the ones on info.User in place, so the caller's object changes too.
			if((ud.UserDetails != null) && (ud.UserDetails.ToString() != ""))
			{
				UserData newUd = Minonex.Lib.WVH.MinonexFormatter.Deserialize(ud.UserDetails) as UserData;

				ud.AlternateEMail = newUd.AlternateEMail;
				ud.SecretQuestion = newUd.SecretQuestion;
				ud.SecretAnswer = newUd.SecretAnswer;
			}

			l_row.Add("alternateEMail", ud.AlternateEMail);
			l_row.Add("secretQuestion", ud.SecretQuestion);
			// The answer is kept encrypted under USERPWD_KEY. A null answer shows as an empty box.
			if (ud.SecretAnswer != null)
			{
				s_hintAnswer = Util.SimpleDecrypt(ud.SecretAnswer, Util.USERPWD_KEY);
			}
			l_row.Add("secretAnswer", s_hintAnswer);

			return l_row;
		}

		
		/// <summary>
		/// Updates and returns the same UserInfo instance.
		/// </summary>
		public UserInfo mapToPasswordHintInfo(UserInfo info)
		{
			IDictionary l_row = GetFormProperties();
			String s_hintAnswerEncrypt = "";
			UserData ud = info.User;

			ud.AlternateEMail = (string)l_row["alternateEMail"];
			ud.SecretQuestion = (string)l_row["secretQuestion"];
			// A null answer is stored as an empty string rather than null. A non-null answer is
			// encrypted with the same key that the load path decrypts with.
			if((string)l_row["secretAnswer"] != null)
			{
				s_hintAnswerEncrypt = Util.SimpleEncrypt((string)l_row["secretAnswer"], Util.USERPWD_KEY);
			}
			ud.SecretAnswer = s_hintAnswerEncrypt;

			// Only on an appliance is the edited UserData written back into UserDetails, which is
			// the blob the load path prefers when it is non-empty.
			if (Minonex.CP.Lib.Globals.IsAppliance)
			{
				info.User.UserDetails = Minonex.Lib.WVH.MinonexFormatter.Serialize(ud);
			}
			return info;
		}

		public IDictionary GetFormData()
		{
			IDictionary l_row = GetFormProperties();
			return l_row;
		}
	}
}
