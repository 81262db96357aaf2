/*
 * Serves an array of VirtualServiceComponentData to a paged fliplist. One constructor takes the
 * array directly. The other, given a site name, fills it from GetServicesList, which returns two
 * fixed entries, and falls back to an empty array with an error message on failure.
 * SetActualDataSource copies whatever object array m_DataSource holds back into the typed list,
 * and GetPage turns one page of it into rows holding an index, name, version and a name-version
 * select value.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
    public class ServicesDataList : DataSource
    {
        private VirtualServiceComponentData[] m_ServicesList;
        private String SiteName;

        public ServicesDataList(String sitename)
        {
            try
            {
                SiteName = sitename;
                m_ServicesList = GetServicesList();
                m_DataSource = m_ServicesList;
            }
            catch (Exception sqle)
            {
                // On failure the list is set to an empty array rather than null, so ItemCount and
                // GetPage still work.
                SetErrorMessage(@_("MSGID_249"), sqle);
                m_ServicesList = new VirtualServiceComponentData[0];
                m_DataSource = m_ServicesList;
            }

        }

	public ServicesDataList(VirtualServiceComponentData[] services)
		{
			try
			{
                m_ServicesList = services;	
                m_DataSource = m_ServicesList;
			}
			catch (Exception) 
			{
				m_ServicesList = null;
				m_DataSource = null;
			}

		}

        private VirtualServiceComponentData[] GetServicesList()
        {
            VirtualServiceComponentData[] list =  new VirtualServiceComponentData[2];
            
            // Both entries are built from one Hashtable whose Name and Version are overwritten
            // between the two constructor calls.
            Hashtable h = new Hashtable();
            h["Name"] = "IIS FTP";
            h["Version"] = "5.0";
            list[0] = new VirtualServiceComponentData ( h );
            
            h["Name"] = "MS Exchange";
            h["Version"] = "5.0";
            list[1] = new VirtualServiceComponentData ( h );

            return list;
        }

        /// <summary>
        /// Generate a unique ID for this service component.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private String GenerateUID(String name,String version)
        {
            // Joins with a hyphen: name Web and version 2.0 give Web-2.0, the same form GetPage
            // uses for its select column.
            return name + "-" + version;
        }


	public override void SetActualDataSource ()
	{
		// m_DataSource must be an object array here; each element is cast to
		// VirtualServiceComponentData, so an element of another type throws InvalidCastException.
		m_ServicesList = new VirtualServiceComponentData[((Object[]) m_DataSource).Length];

		for (int i = 0; i < ((Object[])m_DataSource).Length; i++)
		{
			m_ServicesList[i] = (VirtualServiceComponentData) ((Object[]) m_DataSource)[i];
		}

		m_DataSource = m_ServicesList;
	}


    #region Implementation of IPagedList

        public override int ItemCount
	{
		get
		{
			try
			{
				// A null list makes Length throw, which is caught and reported as zero items.
				return m_ServicesList.Length;
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}

        public override DataView GetPage(int page)
        {
            DataTable dt = new DataTable("Fliplist Data Table");
            dt.Columns.Add( new DataColumn("uid",  typeof(int)));
            dt.Columns.Add( new DataColumn("service_name",  typeof(String)));
            dt.Columns.Add( new DataColumn("service_version",  typeof(String)));
            dt.Columns.Add( new DataColumn("select",  typeof(String)));
            
            // Pages are numbered from zero, and rows run from page*m_PageSize over the next
            // m_PageSize items, clamped to ItemCount. With page size 10 and 23 items, page 2 gives
            // indices 20 to 22, and a page past the end gives an empty view.
            for (int i=Math.Max(0, page*m_PageSize),end=Math.Min(i+m_PageSize, ItemCount); i<end; i++)
            {
                VirtualServiceComponentData	h = m_ServicesList[i];
                DataRow r = dt.NewRow();
                // uid is the item's position in the whole list, not its position within the page.
                r["uid"]                        = i;
                r["service_name"]               = h.Name;
                r["service_version"]            = h.Version;
                r["select"]                     = h.Name + "-" + h.Version;
                dt.Rows.Add(r);
            }
            return dt.DefaultView;
        }

        #endregion



    }
}
