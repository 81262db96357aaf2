/*
 * Page that sells services to an organization through a wizard. Access is limited by attribute to
 * the TopReseller secondary role. RenderForm reads the organization ID from the login-level data
 * and builds a SvcWizard for it. On submit, the site's selected services are added in an
 * asynchronous job, and the user is sent to its status page, which returns to service_list.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Wizard;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.sites
{
    [SecRoleAccess(SecondaryLoginRole.TopReseller)]
    public class AddServicePage : ISPAdminPage
    {
        private SvcWizard _wizard;

        public override void RenderForm()
        {
            HelpId = "selling_services_to_an_organization";

            Html html = new Html();

            int orgID = (int)Globals.LoginLevelData["orgID"];

            // An ID below 1 sets an error message, but the wizard is still built with that ID.
            if (orgID < 1)
            {
                InvalidRangeException ex = new InvalidRangeException();
                SetErrorMessage("Cannot retrieve Organization information", ex);
            }

            _wizard = new SvcWizard(orgID);

            _wizard.Title = _("MSGID_298");
            _wizard.Submit += new EventHandler(WizardSubmit);
            _wizard.CancelUrl = "service_list.aspx";
            _wizard.DoneUrl = "service_list.aspx";

            html += _wizard;

            SetHtml(html);
        }

        private void WizardSubmit(object sender, EventArgs e)
        {
            try
            {
                SiteInfo siteInfo = _wizard.SiteInfo;

                // The returned key identifies the background job that the status page follows.
                String key = ProvEngine.AsyncSiteAddServices(siteInfo.Site.OUID, siteInfo.Services);

                ISPAdminGlobals.RedirectToAsyncStatusPage(key, "service_list.aspx");   
            }
            catch (System.Threading.ThreadAbortException se)
            {
                // A thread abort from the redirect is passed on untouched so that it is not
                // reported as a failed creation.
                throw se;
            }
            catch (Exception ex)
            {
                SetErrorMessage(_("MSGID_175"/*Online Service creation failed*/), ex);
                // The message is set for the page, and the original exception is still rethrown.
                throw;
            }
        }
    }
}
