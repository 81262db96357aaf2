/*
 * Builds a two-row form: the secret question, shown read-only, above a mandatory answer box, with
 * two command buttons. LoadForm fills the rows from a dictionary, and SecretAnswer reads back what
 * was typed.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Lib.UI.PasswordHint
{
	/// <summary>
	/// Asks the secret question (shown, from LoadForm's "SecretQuestion") for its answer; buttons
	/// raise Command "EmailMePassword" (answer required) and "Cancel".
	/// </summary>
	public class ValidatePasswordHint : Minonex.Lib.UI.FormTable.FormTable
	{
		private TextBoxRow _question;
		private TextBoxRow _answer;

		public ValidatePasswordHint(Unit width)
		{
			Width = width;
			HasButtons = false;
			_question = new TextBoxRow("SecretQuestion", _("MSGID_SECRET_QUESTION"), FormTableFlags.None);
			_question.EditStyle = FormTableRowStyle.ViewOnly;
			// Only this row is flagged Mandatory; the question row carries no flag.
			_answer = new TextBoxRow("SecretAnswer", _("MSGID_SECRET_ANSWER"), FormTableFlags.Mandatory);
			Rows.Add(_question);
			Rows.Add(_answer);
			AddButton("EmailMePassword", _("MSGID_EMAIL_ME_PASSWORD"), true);
			AddButton("Cancel", _("MSGID_CANCEL"), false);
		}

		public void LoadForm(IDictionary data)
		{
			SetFormProperties(data);
		}

		public string SecretAnswer
		{
			// Child controls are created first, so the answer row exists before its value is read.
			get { EnsureChildControls(); return (string)_answer.DataItem; }
		}
	}
}
