/*
 * Toolbar for a single server resource. OnInit adds items only when Globals.IsSystems is set: an
 * edit link, a revoke-sale command when the resource has a childId, and an unregister command for
 * a SuperAdmin. OnToolbarCommand carries out these commands through the current provisioning
 * engine and redirects on success. On failure it stores the message in Session["errorMessage"] and
 * redirects as well. A backend failure that reports a needed cleanup gets its own retry message
 * and severity.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP;
namespace Minonex.CP.ispadmin.rm.server
{
	/// <summary>
	/// Summary description for ResourceSingularToolbar.
	/// </summary>
	public class ResourceSingularToolbar : IEToolbar
	{
		/// <summary>
		/// The resource whose childId decides whether revoke-sale is offered and also serves as the
		/// ID to undelegate.
		/// </summary>
		private ResourceManager.ResourceData resource;

		public ResourceSingularToolbar(ResourceManager.ResourceData res):base ()
		{
			resource = res;
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			this.MenuPosition = Position.Top;
			this.NeedSeparator = true;
		}
		private void OnToolbarCommand(Object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "revoke_sale":
					
						try
						{
							// A fresh ResourceData carrying childId as its id and the resource's
							// name is what is handed to UndelegateResource, not the resource
							// itself.
							ResourceManager.ResourceData res = new ResourceManager.ResourceData();
							res.id = (int)resource.childId;
							res.name = resource.name;
							ConnectionManager.CurrentProvEngine().UndelegateResource(res);

							// Passing false lets the request finish without ending the response,
							// so no abort exception is raised inside this try.
							Context.Response.Redirect("resource_overview.aspx", false);
						}
						catch(Exception ex)
						{
							//If (re)selling fails due to need of cleanup
							WVH.SDPException resex = ex as WVH.SDPException;
							// Backend errors arrive as SDPException, so the cleanup case is
							// recognised by comparing the type name held in ExcDetails.
							if (resex != null && resex.ExcDetails.Type == "Minonex.WVH.ResourceNeedsCleanupException")
							{
								string errmsg1 = _("MSGID_924"/* Resource reselling failed because required cleanup step is not successful Retry.*/);
								ErrorHandler errorHandler1 = new ErrorHandler(Severity.ErrorMessage, errmsg1, ex);
								Context.Session["errorMessage"] = errorHandler1.getMessage();
								Context.Response.Redirect("resource_overview.aspx");
							}
							else
							{
								//For any other backend exception
								string errmsg2 = _("MSGID_860"/*Resource reselling failed.*/);
								// Other failures are logged with Error severity, while the cleanup
								// case above uses ErrorMessage.
								ErrorHandler errorHandler2 = new ErrorHandler(Severity.Error, errmsg2, ex);
								Context.Session["errorMessage"] = errorHandler2.getMessage();
								Context.Response.Redirect("resource_overview.aspx");
							}
						}
						break;
				case "unregister_server":
					
					try
					{
						ConnectionManager.CurrentProvEngine().UnregisterServer(resource);

						Context.Response.Redirect("resource_list.aspx", false);
					}
					catch(Exception ex)
					{
						//If unregistration fails due to need of cleanup
						WVH.SDPException resex = ex as WVH.SDPException;
						if (resex != null && resex.ExcDetails.Type == "Minonex.WVH.ResourceNeedsCleanupException")
						{
							string errmsg1 = _("MSGID_913"/*Server unregistration failed because required cleanup step is not successful Retry.*/);
							ErrorHandler errorHandler1 = new ErrorHandler(Severity.ErrorMessage, errmsg1, ex);
							Context.Session["errorMessage"] = errorHandler1.getMessage();
							Context.Response.Redirect("resource_list.aspx");
						}
						else
						{
							//For any other backend exception
							string msg = _("MSGID_252"/*Server unregistration failed.*/);
							ErrorHandler errorHandler2 = new ErrorHandler(Severity.Error, msg, ex);
							Context.Session["errorMessage"] = errorHandler2.getMessage();
							Context.Response.Redirect("resource_overview.aspx");
						}
					}
					break;
			}
		}
		override protected void OnInit(EventArgs e)
		{
			if (Lib.Globals.IsSystems )
			{
				AddItem(_("MSGID_31"), "resource_edit.aspx", "edit");
				// Revoke-sale is offered only when childId holds a value, since that value is what
				// the command undelegates.
				if (resource.childId != null)
				{
					AddItem(_("MSGID_363"), "revoke_sale");
				}
				if (ConnectionManager.CurrentProvEngine().Login.role == LoginRole.SuperAdmin)
				{	
					AddItem(_("MSGID_497"), "unregister_server");
				}
			}
		}
	}
}
