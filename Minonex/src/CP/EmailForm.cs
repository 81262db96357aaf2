/*
 * Shows a user name read-only above an editable e-mail field; OnInit adds the two rows and
 * LoadForm fills them.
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
    //  EmailForm
    //    
    //-------------------------------------------------------------------------------------
    public class EmailForm : Minonex.Lib.UI.FormTable.FormTable
    {
        protected override void OnInit(EventArgs e)
        {
            UsernameRow userRow = new UsernameRow("user", _("MSGID_525"));
            userRow.EditStyle = FormTableRowStyle.ViewOnly;
            Rows.Add(userRow);

            EmailRow emailRow = new EmailRow("email", _("MSGID_701"), FormTableFlags.Editable);
            Rows.Add(emailRow);
        }

        /// <summary>
        /// The keys "user" and "email" must match the row names given in OnInit for
        /// SetFormProperties to find them.
        /// </summary>
        public void LoadForm(string user, string email)
        {
            SortedList slist = new SortedList();
            slist.Add("user", user);
            slist.Add("email", email);
            SetFormProperties(slist);
        }
    }
}
