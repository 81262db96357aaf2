/*
 * Shows a read-only overview of an organization site. RenderCanvas builds a display-mode SitesForm
 * without buttons behind a toolbar with no save button. It then adds one usage-only quota table
 * for each capacity entry the provisioning engine reports for the site's organization unit.
 * InitializePageData fills the form from SiteInfo, so it needs m_site_form to have been created by
 * RenderCanvas.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.DataBase;

using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.CP.ispadmin.rm;

namespace Minonex.CP.ispadmin.sites
{
    public class OrgOverviewPage : OrgBasePage
    {
	  /// <summary>
	  /// Created in RenderCanvas and loaded in InitializePageData; it is null until RenderCanvas
	  /// runs.
	  /// </summary>
	  SitesForm m_site_form;

	  protected override void InitializePageData()
	  {
	        m_site_form.LoadForm(SiteInfo);
      	  }

	  protected override void RenderCanvas()
	  {
	        //
	        // hide save button
	        //
	        SetDiveInToolbar (new SingularToolbar ());

	        Html html = new Html();
	        
	        m_site_form = new SitesForm();
	        m_site_form.Title = @_("MSGID_347");
	        m_site_form.Mode = FormTableMode.Display;
	        m_site_form.HasButtons = false;
		HelpId = "overview_organization_site";
	        html += m_site_form;
	        html += HtmlUtil.Br();

	        ResellerServiceInfo[] list = this.GetResellerServiceInfoList(SiteInfo);

	        foreach (ResellerServiceInfo serviceInfo in list)
	        {
	            // Only the usage column is turned on; allocated, available and sold are all
	            // hidden.
	            SiteServiceInfo_QuotaTable table = new SiteServiceInfo_QuotaTable(serviceInfo, SiteInfo);
	            table.ShowUsage = true;
	            table.ShowAllocated = false;
	            table.ShowAvailable = false;
	            table.ShowSold = false;
	            // An empty table adds neither itself nor the line break that follows it.
	            if (!table.IsEmpty)
	            {
		              html += table;
		              html += HtmlUtil.Br();
	            }
	        }

	        SetHtml(html);
	   }

	   private ResellerServiceInfo[] GetResellerServiceInfoList(SiteInfo s)
        {
        	try
	        {
	            new RoleData(s.Site.RoleID);
	            ResellerServiceInfo[] list = ConnectionManager.CurrentProvEngine().GetResellerCapacity(s.Site.OUID, null);
	            return list;
	        }
	        catch (Exception e)
	        {
	            // Any failure, whether from building the role data or from the capacity lookup, is
	            // wrapped in InternalErrorException with a localized message and the original
	            // exception as its inner exception.
	            throw new InternalErrorException(@_("MSGID_582"), e);
	        }
	    }
    }
}
