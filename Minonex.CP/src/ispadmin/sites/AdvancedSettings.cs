/*
 * Advanced settings page for an organization's service. It shows the parent-action shortcuts of
 * the current virtual service. A click stores the button's service component and virtual service
 * component keys in the login-level data, then redirects to the button's URL.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.ShortCut;
using Minonex.CP.Lib;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.sites
{
    public class AdvancedSettings : OrgServiceBasePage
    {
        protected override void RenderCanvas()
        {
            Html html = new Html();
            ParentActionsShortcuts advancedServices = new ParentActionsShortcuts(VirtualServiceInfo, new EventHandler(OnServiceClick));

            HelpId = "advanced_settings";

            html += advancedServices;
            SetHtml(html);
        }

        protected override void InitializePageData()
        {
        }

        void OnServiceClick(object sender, EventArgs e)
        {
            VSCLinkButton button = (VSCLinkButton)sender;

            Globals.LoginLevelData["SelectedVirtualService"] = button.SCKey;
            Globals.LoginLevelData["SelectedVirtualServiceComponent"] = button.VSCKey;

            // False keeps the response from being ended, so no abort exception is raised here.
            Response.Redirect(button.Url, false);
        }
    }
}
