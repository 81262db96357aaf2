// Missing Minonex.CP base pages of 002's ISP-admin pages (compiled into cp.dll: they stand on 008's ISPAdminPage).
using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.CP.ispadmin;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>
	/// A page about one site (organisation): the site named by the query's siteName, else the one
	/// kept in the login data ("siteName"); RenderCanvas draws it, InitializePageData fills it on
	/// the first request. Errors while drawing become the page's message.
	/// </summary>
	public abstract class OrgBasePage : ISPAdminPage
	{
		private SiteInfo _siteInfo;

		protected override void OnInit(EventArgs e)
		{
			if (Request.QueryString["siteName"] != null)
				Globals.LoginLevelData["siteName"] = Request.QueryString["siteName"];
			Load += new EventHandler(OrgPage_Load);
			base.OnInit(e);
		}

		private void OrgPage_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				EnsureChildControls();
				if (_siteInfo != null) InitializePageData();
			}
		}

		protected string SiteName
		{
			get { return (string)Globals.LoginLevelData["siteName"]; }
		}

		protected SiteInfo SiteInfo
		{
			get
			{
				if (_siteInfo == null)
				{
					_siteInfo = ProvEngine.GetSiteInfo(new OUKey(SiteName));
					Globals.LoginLevelData["orgID"] = _siteInfo.Site.OUID.ID;
					Globals.LoginLevelData["OrgName"] = _siteInfo.Site.Name;
				}
				return _siteInfo;
			}
		}

		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch (Exception ex)
			{
				_siteInfo = null;
				SetErrorMessage(ex);
				SetHtml(new Html());
			}
		}

		protected abstract void RenderCanvas();

		protected virtual void InitializePageData()
		{
		}
	}

	/// <summary>A site page about one of the site's services: the query's serviceID, else the login data's "serviceID".</summary>
	public abstract class OrgServiceBasePage : OrgBasePage
	{
		protected override void OnInit(EventArgs e)
		{
			if (Request.QueryString["serviceID"] != null)
				Globals.LoginLevelData["serviceID"] = int.Parse(Request.QueryString["serviceID"]);
			base.OnInit(e);
		}

		protected VirtualServiceInfo VirtualServiceInfo
		{
			get
			{
				int id = (int)Globals.LoginLevelData["serviceID"];
				foreach (VirtualServiceInfo vs in SiteInfo.Services)
					if (vs.VirtualService.ServiceID.ID == id) return vs;
				throw new InternalErrorException("MSGID_955");
			}
		}
	}
}

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>A page about one reseller: the query's resellerName, else the login data's "ResellerName".</summary>
	public abstract class ResellerBasePage : ISPAdminPage
	{
		protected override void OnInit(EventArgs e)
		{
			if (Request.QueryString["resellerName"] != null)
				Globals.LoginLevelData["ResellerName"] = Request.QueryString["resellerName"];
			base.OnInit(e);
		}

		protected string ResellerName
		{
			get { return Globals.LoginLevelData["ResellerName"] as string; }
		}

		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
				SetHtml(new Html());
			}
		}

		protected abstract void RenderCanvas();
	}
}

namespace Minonex.CP.ispadmin.reseller_plans
{
	/// <summary>A page about one reseller plan: the query's planDefID, else the login data's "resellerPlanDefID".</summary>
	public abstract class ResellerTemplatePage : ISPAdminPage
	{
		protected int PlanID = -1;

		protected override void OnInit(EventArgs e)
		{
			if (Request.QueryString["planDefID"] != null)
				Globals.LoginLevelData["resellerPlanDefID"] = int.Parse(Request.QueryString["planDefID"]);
			PlanID = (int)Globals.LoginLevelData["resellerPlanDefID"];
			base.OnInit(e);
		}

		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
				SetHtml(new Html());
			}
		}

		protected abstract void RenderCanvas();
	}
}

namespace Minonex.CP
{
	/// <summary>The toolbar of a page about one object that offers no actions of its own.</summary>
	public class SingularToolbar : IEToolbar
	{
	}
}
