/*
 * Turns a plan list supplied by a subclass into a fliplist DataView. GetData builds a five-column
 * table, calls the abstract LoadPlanList with the caller's search, records the total count, and
 * adds one row per returned ServiceBundle. When Globals.HasServices is set, each row's Services
 * cell is filled by generateServiceIcons, which asks getServicePlugin for each service's plugin
 * and makes an icon for every plugin it finds. Subclasses supply the data through LoadPlanList and
 * may replace the plugin lookup.
 */
using System;
using System.Data;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH;
using ServiceFrontendPlugin = Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.common.widgets.plans
{
    public abstract class PlansDataSource : DBDataSource
    {
        /// <summary>
        /// Subclasses return the plans matching the search along with a total count, which GetData
        /// copies into itemCount.
        /// </summary>
        protected abstract PlanInfoList LoadPlanList(SearchObject search);

        protected override DataView GetData(SearchObject search)
        {
            DataTable dt = new DataTable("Fliplist Data Table");
            dt.Columns.Add(new DataColumn("Enabled",        typeof(bool)));
            dt.Columns.Add(new DataColumn("Name",           typeof(String)));
            dt.Columns.Add(new DataColumn("Description",    typeof(String)));
            dt.Columns.Add(new DataColumn("Services",       typeof(String)));
            dt.Columns.Add(new DataColumn("PlanDefID",      typeof(String)));
            
            PlanInfoList result = LoadPlanList(search);
            // itemCount takes the reported total, which need not equal the number of rows built
            // below.
            itemCount = result.totalCount;
            ServiceBundle[] infoList = result.plans;
                        
            foreach (ServiceBundle info in infoList)
            {
                // Each bundle's Data is read as PlanDefData, and its Enabled, Name, Description
                // and PlanDefID fill the row.
                PlanDefData data = info.Data as PlanDefData;

                DataRow r = dt.NewRow();
                r["Enabled"]    = data.Enabled;
                r["Name"]       = data.Name;
                r["Description"] = data.Description;
		// Without services the Services cell of the row is never assigned and stays DBNull.
		if (Globals.HasServices)
		{
                    r["Services"] = generateServiceIcons(info.ServiceList as ServicePlanConfigInfo[]);
		}

                // The ID is taken from PlanDefID cast to Key and stored as text, because the
                // column is typed String.
                r["PlanDefID"] = ((Key)data.PlanDefID).ID.ToString(); 
                dt.Rows.Add(r);
            }
            
            return dt.DefaultView;
        }
        protected virtual MinonexIconsList generateServiceIcons(ServicePlanConfigInfo[] services)
        {
            MinonexIconsList icons = new MinonexIconsList();
            // A service whose plugin lookup returns null gets no icon, so the icon list can be
            // shorter than the services array.
            foreach (ServicePlanConfigInfo info in services)
            {
                ServiceComponentID id = new ServiceComponentID(info.ServicePlanConfig.Name, info.ServicePlanConfig.Version);
                ServiceFrontendPlugin.IPageNavigation plugIn = getServicePlugin(id);
                // The icon's label is the translated display name, a hyphen and the version:
                // display name Mail at version 2 gives Mail-2.
                if (plugIn != null)
                {
                    //in marketing we need both the display name as well 
                    //as the version. but in siteadmin we just want to display
                    //just the display name, so using format string.
                    MinonexIcon icon = new MinonexIcon(plugIn.IconURL, String.Format("{0}-{1}", @_(info.ServicePlanConfig.DisplayName), info.ServicePlanConfig.Version));
                    icons += icon;
                }
            }
            return icons;
        }
        /// <summary>
        /// Virtual so subclasses can change where plugins come from; the default asks
        /// ServiceManager for the virtual service with this name and version.
        /// </summary>
        protected virtual ServiceFrontendPlugin.IPageNavigation getServicePlugin(ServiceComponentID pluginID)
        {
            return ServiceManager.GetVirtualService(pluginID);
        }
    }
}
