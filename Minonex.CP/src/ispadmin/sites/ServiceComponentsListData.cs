/*
 * Supplies the rows of the service-component list for one site and one service. The constructor
 * loads the site's info from the provisioning engine and picks the component list of the service
 * whose ID matches. It keeps the site info public so the page can change and resend it. GetPage
 * then turns one page of components into a DataTable whose column names are the keys
 * ServiceComponentsList binds to. If loading fails, an error message is set and the list is empty.
 */
namespace Minonex.CP.ispadmin.sites
{
	using System;
	
	using Minonex;
	using Minonex.CP.Lib;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.WVH;

	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	public class ServiceComponentsListData : DataSource
	{
        private VirtualServiceComponentData[] m_serviceList=null;
        private string  siteName;
        private ServiceKey serviceID;
        public SiteInfo siteinfo;

		public ServiceComponentsListData(String siteName,int serviceID)
		{
            this.siteName = siteName;
            this.serviceID = new ServiceKey(serviceID);

            try
            {
                siteinfo = CP.ConnectionManager.CurrentProvEngine().GetSiteInfo(new OUKey(siteName));
                

                foreach (VirtualServiceInfo s in siteinfo.Services)
                {
                    // If more than one service matches, the last match's components are kept; if
                    // none does, the list stays null and ItemCount reports 0.
                    if (serviceID == s.VirtualService.ServiceID.ID)
                    {
                        LocalLog.Log("Got list of service components for serviceID=" + serviceID);
                        m_serviceList = s.VirtualServiceComponents;
                    }
                }
                m_DataSource = m_serviceList;
            }
            catch (Exception e)
            {
                SetErrorMessage("Failed to get the list of service components", e);
                m_serviceList = new VirtualServiceComponentData[0];
                m_DataSource = m_serviceList;
            }
			
		}

		public override void SetActualDataSource()
		{
            // Rebuilds a typed array from the object array held in m_DataSource; an element that
            // is not a component makes the cast throw.
            m_serviceList = new VirtualServiceComponentData[((object[])m_DataSource).Length];
            for (int i = 0; i < ((object[])m_DataSource).Length; i++)
            {
                m_serviceList[i] = (VirtualServiceComponentData)((object[])m_DataSource)[i];
            }
			m_DataSource = m_serviceList;
		}
        
		public override int ItemCount
		{
            get
            {
                try
                {
                    // A null list (no matching service) throws here, and the catch turns that into
                    // 0.
                    return m_serviceList.Length;
                }
                catch (Exception)
                {

                    return 0;
                }
            }
		}

		/// <summary>
		/// Helper method to get a new data view for the requested 'page'.		
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		public override DataView GetPage(int page)
		{
			DataTable table = new DataTable("Fliplist Data Table");
			table.Columns.Add(new DataColumn("uid", typeof(int)));
			table.Columns.Add(new DataColumn("ServiceComponentName", typeof(string)));
	        table.Columns.Add(new DataColumn("Version", typeof(string)));			
			table.Columns.Add(new DataColumn("servicecomp", typeof(string)));
			table.Columns.Add(new DataColumn("status", typeof(bool)));
			table.Columns.Add(new DataColumn("servicestatus" , typeof(bool)));
			table.Columns.Add(new DataColumn("removestatus" , typeof(bool)));
            // calc the correct offset
			int page_s = Math.Max(0, page * m_PageSize);

			// for each element on the page
			for (int i = page_s, e=Math.Min(((page_s+m_PageSize)), ItemCount); i<e; i++)
			{

                // Rows cover the absolute indexes from page*m_PageSize to the end of that page or
                // of the list: with a page size of 10 and 25 items, page 2 gives indexes 20 to 24,
                // and uid holds that absolute index.
                VirtualServiceComponentData cur = m_serviceList[i];
				DataRow rd = table.NewRow();

				rd["uid"] = i;
				rd["ServiceComponentName"]  = _(cur.DisplayName);
                rd["Version"] = cur.Version;
				// Removal is offered unless the component is startable and currently running.
				rd["removestatus"] = true;
				if (cur.IsStartable)
				{
					rd["removestatus"] = !cur.CurrentStatus;
				}
				// A non-startable component shows CurrentServiceStatus with servicestatus left
				// false; a startable one shows CurrentStatus with servicestatus set to
				// CurrentServiceStatus.
				rd["status"] = cur.CurrentServiceStatus;

				rd["servicestatus"] = false;
				if (cur.IsStartable)
				{
					rd["status"] = cur.CurrentStatus;
					rd["servicestatus"] = cur.CurrentServiceStatus;
				}
            
                ComponentIdentifierBundle bundle = new ComponentIdentifierBundle();
				bundle.serviceID = serviceID.ID;
				bundle.componentID = cur.ServiceComponentID.ID;
				// Stored as "serviceID:componentID", the form the page decodes when an action
				// fires.
				rd["servicecomp"] = ComponentIdentifierBundle.Serialize(bundle);
				
				table.Rows.Add(rd);
			}
			return table.DefaultView;
		}
	}

}
