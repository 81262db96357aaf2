/*
 * Builds a password-change form from FormTable rows: OnInit adds view-only full-name and user
 * rows, an optional old-password row, a new-password row and a confirm row. LoadForm fills the two
 * view-only rows and GetData or GetFormData read the entered values back. The row names given in
 * OnInit are the same keys used by LoadForm and GetData, so they must stay in step.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using Minonex.CP;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP
{
    //-------------------------------------------------------------------------------------
    //  PasswordForm
    //    
    //-------------------------------------------------------------------------------------
    public class PasswordForm : Minonex.Lib.UI.FormTable.FormTable
    {

        /// <summary>
        /// Must be set before OnInit runs, since it decides whether the old-password row is built.
        /// </summary>
        public bool VerifyRow = false;

        /// <summary>
        /// Rows are added in the order they are shown, with the view-only identity rows first and
        /// the editable password rows after them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            UsernameRow fullnameRow = new UsernameRow("FullName", _("MSGID_1035"));
            fullnameRow.EditStyle = FormTableRowStyle.ViewOnly;
            Rows.Add(fullnameRow);

            UsernameRow userRow = new UsernameRow("user", _("MSGID_179"));
            userRow.EditStyle = FormTableRowStyle.ViewOnly;
            Rows.Add(userRow);

            if (VerifyRow)
            {
                PasswordRow oldpasswordRow = new OldPasswordRow("oldpassword", _("MSGID_321"), FormTableFlags.Editable);
                oldpasswordRow.EditStyle = FormTableRowStyle.Standard;
                Rows.Add(oldpasswordRow);
            }

            PasswordRow passwordRow = new PasswordRow("password", _("MSGID_1099"), FormTableFlags.Editable);
            passwordRow.EditStyle = FormTableRowStyle.Standard;
            passwordRow.EmbeddedHelpMsg = _("MSGID_618E589");
            Rows.Add(passwordRow);

            // The confirm row refers to the new-password row by its name "password", so renaming
            // that row means changing this argument too.
            ConfirmPWRow password2Row;
            if (VerifyRow)
            {
                // With verification on, the confirm row is also given the old-password field.
                password2Row = new ConfirmPWRow("password2", _("MSGID_959"), "password", FormTableFlags.Editable, "oldpassword");
            }
            else
            {
                password2Row = new ConfirmPWRow("password2", _("MSGID_959"), "password", FormTableFlags.Editable);
            }

            password2Row.EditStyle = FormTableRowStyle.Standard;
            Rows.Add(password2Row);
        }

        public void LoadForm(string fullname, string user)
        {
            // These keys are the names given to the two view-only rows in OnInit.
            SortedList slist = new SortedList();
            slist.Add("FullName", fullname);
            slist.Add("user", user);
            SetFormProperties(slist);
        }

        public string GetData()
        {
            System.Collections.IDictionary data = GetFormProperties();
            // Only the value stored under the "password" row name is returned; GetFormData gives
            // the whole dictionary instead.
            return (string)data["password"];
        }

        public System.Collections.IDictionary GetFormData()
        {
            System.Collections.IDictionary data = GetFormProperties();
            return data;
        }
    }
}
