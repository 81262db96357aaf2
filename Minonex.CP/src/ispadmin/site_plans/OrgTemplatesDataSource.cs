/*
 * Feeds organization site templates to the shared plan list. LoadPlanList can narrow the search to
 * enabled records, asks the current provisioning engine for site template info, and copies its
 * total count and plans into a PlanInfoList.
 */
using System;
using Minonex.CP.common.widgets.plans;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using ServiceFrontendPlugin = Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin.site_plans
{
    public class OrgTemplatesDataSource : PlansDataSource
    {

	/// <summary>
	/// Set by the page before the list loads; when true, only enabled templates are requested.
	/// </summary>
	public bool ShowOnlyActiveRecords;
	protected override PlanInfoList LoadPlanList(SearchObject search)
	{
	     if (ShowOnlyActiveRecords)
	     {
	         // The filter is added to the caller's SearchObject itself, so it stays on that object
	         // after the call.
	         search.AddComparison(new Comparison("Enabled", 1));	
	     }
	     IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
            SitePlanInfoList res = conn.GetSiteTemplateInfoList( search );
            PlanInfoList ret = new PlanInfoList();
            ret.totalCount = res.totalCount;
            ret.plans = res.plans;
       	    return ret;
	}

        protected override ServiceFrontendPlugin.IPageNavigation getServicePlugin(ServiceComponentID pluginID)
        {
            return ServiceManager.GetVirtualService(pluginID);
        }
    }
}
