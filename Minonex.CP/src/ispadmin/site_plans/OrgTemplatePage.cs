/*
 * Base for plan-template admin pages: it fixes which plan the page works on, loads that plan's
 * data once and gives subclasses two hooks. During OnInit the plan ID is taken from the query
 * string or, failing that, from the login-level store. On the first, non-post-back load the plan's
 * name is stored and InitializePageData runs. RenderForm calls RenderCanvas and turns any
 * exception into the page's error message, so subclasses build their controls in RenderCanvas and
 * fill them in InitializePageData.
 */
namespace Minonex.CP.ispadmin.site_plans
{
    using System;
    using Minonex;
    using Minonex.CP.Lib;
    using Minonex.WVH;
    using Minonex.Lib.UI;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Minonex.Lib;
    public class OrgTemplatePage : ISPAdminPage
    {
        protected int PlanID = -1;
        private SitePlanInfo _PlanInfo;

        protected override void OnInit(EventArgs e)
        {
            // Runs before Load is wired, so PlanID is set before any handler or PlanInfo read uses
            // it.
            ReadQueryString();
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        protected virtual void ReadQueryString()
        {
            try
            {
                if (Request.QueryString["planDefID"] != null)
                {
                    Globals.LoginLevelData["planDefID"] = int.Parse(Request.QueryString["planDefID"]);
                }
            }
            catch (FormatException)
            {
            }
            // A planDefID must already be in the login-level store, from this request or an
            // earlier one; an unparsable query value is ignored and the stored one is kept.
            PlanID = (int)Globals.LoginLevelData["planDefID"];
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Child controls are created before a subclass fills them with data in
                // InitializePageData.
                EnsureChildControls();
                Globals.LoginLevelData["OrgPlanName"] = PlanInfo.SitePlan.Name;
                InitializePageData();
            }
        }

        protected virtual void InitializePageData()
        {

        }

        protected SitePlanInfo PlanInfo
        {
            get
            {
                if (_PlanInfo == null)
                {
                    // The cache key is the fixed "planID": the plan is kept for the page's post-backs
                    // and read again when the page is opened anew.
                    object o = GetFromCache("planID");
                    if (o != null)
                        _PlanInfo = (SitePlanInfo)o;
                    else
                    {
                        _PlanInfo = ProvEngine.GetSiteTemplateInfo(new PlanDefKey(PlanID));
                        AddToCache("planID", _PlanInfo);
                    }
                }
                return _PlanInfo;
            }
        }

        public override void RenderForm()
        {
            try
            {
                RenderCanvas();
            }
            catch (Exception e)
            {
                SetErrorMessage(e);
            }
        }

        protected virtual void RenderCanvas()
        {		
        }
    }
}
