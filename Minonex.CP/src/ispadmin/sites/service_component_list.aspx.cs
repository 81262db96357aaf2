/*
 * Admin page that lists the components of one service on one site and acts on them. RenderForm
 * reads the site name and service ID from the login-level store and binds a ServiceComponentsList
 * to a ServiceComponentsListData built from them. List commands reach ActionHandler, which decodes
 * the service and component IDs and then suspends, resumes or removes the component. Both kinds of
 * change edit the site info held by the data source, start an asynchronous provisioning job and
 * redirect to its status page. ComponentIdentifierBundle carries the IDs through the command
 * argument.
 */
namespace Minonex.CP.ispadmin.sites
{
    using System;
    using Minonex;
    using Minonex.CP.Lib;
    using Minonex.Lib;
    using Minonex.Lib.UI;
    using Minonex.WVH;

    using System.Collections;
    using System.Globalization;
    using System.Threading;
    using System.Web;
    using System.Web.UI.WebControls;

	/// <summary>
	///		Summary description for service_component_list.
	/// </summary>
	public class service_component_list : ISPAdminPage
	{
        public ServiceComponentsList list;

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, EventArgs e)
		{
		}

        public override void RenderForm()
        {
			Html html = new Html();
			
            // Both values must already be in the login-level store; the casts fail if either is
            // missing.
            string siteName = (string) Globals.LoginLevelData["siteName"];
            int serviceID = (int) Globals.LoginLevelData["serviceID"]; 

            list = new ServiceComponentsList();
			HelpId = "list_service_components";
			list.DataSource = new ServiceComponentsListData(siteName, serviceID);
			list.Command += new CommandEventHandler(ActionHandler);
			html += (list);

			SetHtml(html);
        }

        

        private void ActionHandler(Object sender, CommandEventArgs e)
        {
            int serviceID = 0;
            int componentID = 0; 

			string rawparams = (string)e.CommandArgument;

			// The argument is the "serviceID:componentID" string written by
			// ServiceComponentsListData; a malformed one throws FormatException before any branch
			// runs.
			ComponentIdentifierBundle bundle = ComponentIdentifierBundle.Deserialize(rawparams);
			serviceID = bundle.serviceID;
			componentID = bundle.componentID;
			
            LocalLog.Log("Action '" + e.CommandName + "' serviceID=" + serviceID + " componentID="+componentID);

            // Only these three command names act, and any other is ignored; failures come back
            // wrapped by the called method and are shown as the page's error message.
            if (e.CommandName == "suspendresume?suspend")
            {				
                try
                {
                    ChangeComponentStatus(false, serviceID, componentID);
                    Response.Redirect("svc_component_list.aspx", false);
                }
                catch (Exception ex)
                {
                    SetErrorMessage(ex);
                }
            }
            else if (e.CommandName == "suspendresume?resume")
            {				
                try
                {
                    ChangeComponentStatus(true, serviceID, componentID);
                    Response.Redirect("svc_component_list.aspx", false);
                }
                catch (Exception ex)
                {
                    SetErrorMessage(ex);
                }
            }
            else if (e.CommandName == "remove")
            {
                try
                {
                    //call the provengine to remove the service component
                    RemoveServiceComponent(serviceID, componentID);
                    Response.Redirect("svc_component_list.aspx", false);
                }
                catch (Exception ex)
                {

                    SetErrorMessage(ex);
                }
            }
        }
        private void RemoveServiceComponent(int serviceid, int componentid)
        {
            try
            {
                // Works on the site info loaded by the data source that RenderForm attached, so
                // list must be built before a command is handled.
                SiteInfo site = ((ServiceComponentsListData)list.DataSource).siteinfo;
                VirtualServiceInfo[] services = null;
                foreach (VirtualServiceInfo s in site.Services)
                {
                    if (s.VirtualService.ServiceID.ID == serviceid)
                    {
                        // The components are copied into an ArrayList so one can be removed; the
                        // break right after Remove stops the enumeration before the changed list
                        // is stepped through again, which would throw.
                        ArrayList components = new ArrayList(s.VirtualServiceComponents);
                        foreach (VirtualServiceComponentData c in components)
                        {
                            if (c.ServiceComponentID.ID == componentid)
                            {

                                components.Remove(c);
                                s.VirtualServiceComponents = (VirtualServiceComponentData[])components.ToArray(typeof(VirtualServiceComponentData));                                
                                // Only the changed service is sent to the update, not the whole
                                // site.
                                services = new VirtualServiceInfo[]{s};
                                break;
                            }
                        }
                    }
                }
                //update the vitual services list
                if (services!=null)
                {
                    // Reached only when a component matched; otherwise the method returns without
                    // any update.
                    string asyncResult = ProvEngine.AsyncSiteUpdateServices(site.Site.OUID, services);
                    ISPAdminGlobals.RedirectToAsyncStatusPage(asyncResult, "svc_component_list.aspx");
                }
            }
            catch (ThreadAbortException e)
            {
                // Rethrown unchanged so that a redirect's thread abort is not wrapped as an
                // internal error below.
                throw e;
            }
            catch (Exception e)
            {
                throw new InternalErrorException(_("MSGID_1039"), e);
            }
        }

		// Split for .NET framework 1.0 does not allow splitting with multiple delimiters
		// This should do.
		// If you are copying this to another file, remember to copy over the MySplit() function as well.
		private string[] MySplit(string str, string delim)
		{
			// Splits on a delimiter of any length: "a::b::" with "::" gives ["a","b"] because the
			// trailing empty piece is dropped, while "::a" gives ["","a"] because a leading or
			// inner empty piece is kept.
			ArrayList tokenlist = new ArrayList();
			int pos;
			while (true)
			{
				pos = str.IndexOf(delim);
				if (pos == -1)
				{
					break;
				}
				tokenlist.Add(str.Substring(0, pos));
				str = str.Substring(pos+delim.Length);
			}	
			if (str.Length > 0)
			{
				tokenlist.Add(str);
			}

			string[] retval = new string[tokenlist.Count];
			tokenlist.CopyTo(retval);
			return retval;
		}

		/// <summary>
		/// Finds the component, sets its new status in the cached site info and starts an
		/// asynchronous resume or suspend. If anything other than a thread abort fails, the old
		/// status is put back so the cached site info does not keep a change that was not applied,
		/// and the error is wrapped.
		/// </summary>
		private void ChangeComponentStatus(bool status, int serviceid, int servicecomponentid)
		{
			
			LocalLog.Log("New status '"+status+"' serviceID=" + serviceid + " componentID="+servicecomponentid);
			VirtualServiceComponentKey scKey = null;
			VirtualServiceComponentData changed = null;
			bool oldStatus = false;
			

			try
			{

				SiteInfo site = ((ServiceComponentsListData)list.DataSource).siteinfo;
				foreach (VirtualServiceInfo s in site.Services)
				{
					if (s.VirtualService.ServiceID.ID == serviceid)
					{
						
						foreach (VirtualServiceComponentData c in s.VirtualServiceComponents)
						{
							if (c.ServiceComponentID.ID == servicecomponentid)
							{

								changed = c;
								oldStatus = c.CurrentStatus;
								c.CurrentStatus = status;
								scKey = c.VirtualServiceComponentID;
							}
						}
					}
				}

				// scKey stays null when no component matched, and then no job is started.
				if (scKey != null)
				{
					string asyncResult;
					if (status)
					{
						asyncResult =ProvEngine.AsyncResumeVirtualServiceComponent(scKey);
					}
					else
					{
						asyncResult = ProvEngine.AsyncSuspendVirtualServiceComponent(scKey);
					}
					try 
					{
						ISPAdminGlobals.RedirectToAsyncStatusPage(asyncResult, "svc_component_list.aspx");
					} 
					catch (ThreadAbortException) 
					{
						throw;
					}
					
					
				}
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception e)
			{
				if (changed != null)
				{
					changed.CurrentStatus = oldStatus;
				}
				throw new InternalErrorException(_("MSGID_425"), e);
			}
		}
	}

	// Objects of this class are serialized and deserialized for passing around
	[Serializable]
	internal class ComponentIdentifierBundle
	{
		public int serviceID;
		public int componentID;


		public static string Serialize(ComponentIdentifierBundle bundle)
		{
			// Invariant culture keeps the digits plain whatever the server culture: service 12
			// with component 7 gives "12:7".
			return bundle.serviceID.ToString(CultureInfo.InvariantCulture) + ":" + bundle.componentID.ToString(CultureInfo.InvariantCulture);
		}

		public static ComponentIdentifierBundle Deserialize(string rawdata)
		{
			if (rawdata == null)
			{
				throw new ArgumentNullException("rawdata");
			}
			string[] parts = rawdata.Split(':');
			// Exactly one colon is required: "12:7" parses back to 12 and 7, while "12" or "1:2:3"
			// throws, and a sign, as in "-3:4", is accepted.
			if (parts.Length != 2)
			{
				throw new FormatException("Invalid component identifier.");
			}
			ComponentIdentifierBundle bundle = new ComponentIdentifierBundle();
			bundle.serviceID = int.Parse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture);
			bundle.componentID = int.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture);
			return bundle;
		}
	}
}
