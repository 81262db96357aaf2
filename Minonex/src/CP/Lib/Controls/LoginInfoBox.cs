namespace Minonex.CP.Lib.Controls {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Minonex.Lib.UI;
    using Minonex.Lib.UI.Controls;
    using Minonex.Lib.UI.I18N;
    using Table = System.Web.UI.WebControls.Table;

    /// <summary>
    /// Sidebar box that shows the signed-in account, the autologin target when there is one, and a
    /// logout button that asks for confirmation first.
    /// </summary>
    public class LoginInfoBox : Table
    {
        /// <summary>
        /// The longest autologin name shown whole. Longer names are cut to 17 characters plus
        /// "...", so a 25-character domain shows as its first 17 characters followed by "...".
        /// </summary>
        static private int AUTOLOGINTOSHOW = 20;

        public LoginInfoBox()
        {
            Width = Unit.Percentage(100);
            BorderWidth = 0;
            CellPadding = 0;
            CellSpacing = 0;
            CssClass = "sidebarWindow-login";
        }

        protected override void CreateChildControls()
        {
            // First Row.
            TableRow Row1 = new TableRow();
            Rows.Add(Row1);
            TableCell Cell1_1 = new TableCell();
            Row1.Cells.Add(Cell1_1);

            Cell1_1.Controls.Add(new EncLabel(_("MSGID_378")));
            Cell1_1.Controls.Add(HtmlUtil.Br());
            EncLabel AccountLabel = new EncLabel(Globals.MasterUsername);
            AccountLabel.CssClass = "text-normal";
            Cell1_1.Controls.Add(AccountLabel);

            // This is the case when someone chosen autologin
            if (Globals.IsAutoLoggedIn)
            {
                // Reseller and Org admin levels show the working domain, and User admin shows the
                // working username. Any other level leaves this null, and no autologin line is
                // drawn.
                string loginString = null;
                switch (Globals.WorkingLoginLevel)
                {
                    case Globals.LoginLevel.ResellerAdmin:
                    case Globals.LoginLevel.OrgAdmin:
                        loginString = Globals.WorkingDomain;
                        break;
                    case Globals.LoginLevel.UserAdmin:
                        loginString = Globals.WorkingUsername;
                        break;
                    default:
                        break;
                }

                // If the loginString can be found then it is the case where the person
                // is autologged in into either Reseller/Domain/User control panel
                if (loginString != null)
                {
                    Cell1_1.Controls.Add(HtmlUtil.Br());

                    // Printing the keyword <i> User/Domain </i>
                    // For Reseller also, since user hardly changes from Org to Reseller control panel
                    // he may not notice this
                    // In cobrand mode, you can automatically login into Reseller control panel
                    // without noticing, and may benefit from this indication.
                    Cell1_1.Controls.Add(HtmlUtil.Br());
                    Cell1_1.Controls.Add(new EncLabel(_("MSGID_1089")));

                    Cell1_1.Controls.Add(HtmlUtil.Br());
                    EncLabel LoginLabel = new EncLabel(loginString.Substring(0,
                                        (loginString.Length > AUTOLOGINTOSHOW) ? AUTOLOGINTOSHOW - 3 : loginString.Length)
                                        + ((loginString.Length > AUTOLOGINTOSHOW) ? "..." : ""));
                    LoginLabel.CssClass = "text-normal";

                    // show the full name in the status bar on mouseover, in addition to the tooltip
                    LoginLabel.Attributes.Add("onMouseOver", "status='" + HttpUtility.JavaScriptStringEncode(loginString) + "'");
                    LoginLabel.Attributes.Add("onMouseOut", "status=''");
                    LoginLabel.ToolTip = loginString;
                    Cell1_1.Controls.Add(LoginLabel);
                }
            }

            // Second Row -- Logout Button.
            TableRow Row2 = new TableRow();
            Rows.Add(Row2);
            TableCell Cell2_1 = new TableCell();
            Row2.Cells.Add(Cell2_1);
            Cell2_1.VerticalAlign = VerticalAlign.Bottom;

            // Add a Panel so that it floats to the right.
            Panel LogoutPanel;
            LogoutPanel = new Panel();
            Cell2_1.Controls.Add(LogoutPanel);
            LogoutPanel.CssClass = "float-right";

            HtmlButton button;
            button = new HtmlButton();
            LogoutPanel.Controls.Add(button);

            // Button.
            button.InnerText = _("MSGID_ABEA945");
            button.CausesValidation = false;
            button.Attributes.Add("class", "button-small");

            // On Click - JS.
            string confirmmsg = _("MSGID_28D08209");
            // The handler always returns false, so the button never posts back. Logout only
            // happens when the user confirms and the top window moves to LogoutPath.
            string javascript = String.Format("javascript: response=confirm('{1}');if (response) top.window.location.href='{0}'; return false;", Globals.LogoutPath, HttpUtility.JavaScriptStringEncode(confirmmsg));

            button.Attributes.Add("onclick", javascript);
        }

        public string _(String str)
        {
            return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
        }
    }
}
