/*
 * Lists online services and sends the user on to a service's own pages. A first request with a
 * ServiceID query value goes straight to that service's overview through DoOverviewEdit. A
 * SuperAdmin or TopReseller gets a ServicesList, and only a SuperAdmin gets commands on it. Any
 * other role sees just an Organization text box form. List commands route to Action_Command:
 * overview and edit redirect, while suspend and resume call the provisioning engine and then clear
 * the list's cache. A message stored in Session["NoConfigMessage"] before a redirect is shown once
 * by RenderForm and then removed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.services;
using Table = Minonex.Lib.UI.Table;

namespace Minonex.CP.ispadmin.services
{
    /// <summary>
    /// Summary description for ServiceListForm.
    /// </summary>
    public class ServiceListForm : ISPAdminPage
    {
        private ServicesList list;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Only first requests are handled here; a postback is served by the list's command
            // events.
            if (!Page.IsPostBack)
            {
                // for service edit links
                if (Request.QueryString["ServiceID"] != null)
                {
                    // A ServiceID that is not a number makes Convert.ToInt32 throw.
                    WVH.ServiceKey ID = new WVH.ServiceKey(Convert.ToInt32(Request.QueryString["ServiceID"]));
                    DoOverviewEdit(ID, "overview");
                }
                else
                {
                    EnsureChildControls();
                }
            }       
        }

        /// <summary>
        /// Looks up the service and its frontend plugin and records the service ID in the
        /// login-level data. It then redirects to the plugin's overview or edit URL. An action
        /// other than those two sets the ID but does not redirect.
        /// </summary>
        private void DoOverviewEdit(WVH.ServiceKey ServiceID, String action)
        {
            ServiceInfo info = null;

            try
            {
                info = ProvEngine.GetServiceInfo(ServiceID);
            }
            catch (Exception ex)
            {
                String msg = _("MSGID_1164"/*No Online Services are configured*/);

                SetSessionErrorMessage(msg, ex);

                // Redirect without a second argument ends the response, so the code below never
                // runs with a null info.
                Response.Redirect("list.aspx");
            }

            WVH.ServiceFrontendPlugin.IService service = ServiceManager.GetService(info.Service);

            if (service == null)
            {
                // The message is kept in session because the redirect discards this request;
                // RenderForm shows it on list.aspx.
                Session["NoConfigMessage"] = _("MSGID_521"/*A Site must have been added to each Organization in order to be able to view its Online Services*/);

                Response.Redirect("list.aspx");
            }

            // Stored before redirecting so that the service's pages can tell which service they
            // are working on.
            Globals.LoginLevelData["ServiceID"] = ((Key)info.ServiceID).ID;

            switch (action)
            {
                case "overview":
                    Response.Redirect(service.OverviewPageURL);
                    break;
                case "edit":
                    Response.Redirect(service.EditPageURL);
                    break;
            }
        }

        protected void Action_Command(Object sender, CommandEventArgs e)
        {
            // Every command carries the service ID as its argument, so it is parsed before the
            // command name is examined.
            ServiceKey ServiceID = new ServiceKey(Convert.ToInt32(e.CommandArgument));
            
            switch (e.CommandName)
            {
                case "overview":
                case "edit":
                    DoOverviewEdit(ServiceID, e.CommandName);
                    break;

                // The suspend and resume command names include "?suspend" and "?resume" as literal
                // text.
                case "suspendresume?suspend":
                    try
	                {
                        // The role is checked again on the server, so a non-SuperAdmin gets an
                        // error message and no change is made.
                        if (Login.role != LoginRole.SuperAdmin)
                        {
                            throw new Exception(_("MSGID_15CA2814"));
                        }

		                ProvEngine.SuspendService(ServiceID);
                        // Clearing the cache lets the list show the new state on this render.
                        list.InvalidateCache();
	                }
	                catch(Exception ex)
	                {
		                SetErrorMessage(_("MSGID_961"/*Cannot disable Online Service*/), ex);
	                }
                  
                    break;

                case "suspendresume?resume":
                    try
	                {
                        if (Login.role != LoginRole.SuperAdmin)
                        {
                            throw new Exception(_("MSGID_15CA2814"));
                        }

		                ProvEngine.ResumeService(ServiceID);
                        list.InvalidateCache();
	                }
	                catch(Exception ex)
	                {
		                SetErrorMessage(_("MSGID_1184"/*Cannot enable Online Service*/), ex);
	                }
                    break;
            }
        }
        
        private Table RenderMessage(string msg)
		{
			Table table = new Table();
			table.body_cell_class = "class=error";
            table.Title = _("MSGID_737"/*Information*/);
			table.AddRow(msg);
			return table;
		}

        public override void RenderForm()
        {
            Html html = new Html();

            String noConfigMsg = Session["NoConfigMessage"] as String;

            if (noConfigMsg != null)
            {
                html += RenderMessage(noConfigMsg);
                html += HtmlUtil.Br();

                // Removed right after it is displayed so that it shows only once.
                Session.Remove("NoConfigMessage");
            }

            if (Login.role == LoginRole.SuperAdmin || Login.role == LoginRole.TopReseller)
            {
         
				// A TopReseller sees the list with commands disabled.
				bool allowCommands = false;
				if (Login.role == LoginRole.SuperAdmin)
				{
					allowCommands = true;
				}
                list = new ServicesList(allowCommands);
                list.DataSource = new ServiceListData();
                list.Command += new CommandEventHandler(Action_Command);
                html += list;
                HelpId = "service_list";
            }
            else
            {
                // Other roles get a form without buttons that holds only the Organization text
                // box.
                FormTable formtable = new FormTable();
                formtable.HasButtons = false;

                TextBoxRow tbr = new TextBoxRow("ID", _("MSGID_779"/*Organization*/));

                formtable.Rows.Add(tbr);

                html += formtable;
            }
            SetHtml(html);
        }


        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }

}
