/*
 * About page for the admin panel. RenderForm lays out a general about form and, when services are
 * installed, a header form followed by one form per service the login may see. Admins see every
 * installed service. Resellers see only the installed services that are also assigned to their
 * working domain. Other roles see just the header. On the first, non-postback load, each built
 * form is told to load its data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.Lib.UI;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin
{
  public class About : Minonex.CP.ispadmin.ISPAdminPage
  {
    private AboutForm about;
    private ICollection installedServicesList = new ArrayList();
    private ArrayList aboutServicesList = new ArrayList();

    private void Page_Load (System.Object sender, EventArgs e)
    {
      if (!Page.IsPostBack)
      {
        // about and aboutServicesList are filled only in RenderForm, so the forms must be built
        // before LoadForm is called on them.
        this.EnsureChildControls();

        about.LoadForm();

        // This includes the header form built with a null service, which is the first entry.
        foreach (AboutServiceForm serviceForm in aboutServicesList)
        {
          serviceForm.LoadForm();
        }
      }
    }

    public override void RenderForm()
    {
      int serviceIndex = 0;

      installedServicesList = PluginManager.Instance.GetInstalledServices();

      Html canvas = new Html();


      // Reports information for IspAdmin

      about = new AboutForm();
      about.HasButtons = false;
      canvas += about;


      // Reports information for Services


      if (installedServicesList != null && installedServicesList.Count > 0)
      {

        // A null service marks this as the title form for the section.
        AboutServiceForm tempForm = new AboutServiceForm(null);
        tempForm.Title = @_("MSGID_37055297");
        aboutServicesList.Add(tempForm);
        canvas += tempForm;

        // The role decides which services are listed. Any role other than admin or reseller gets
        // only the header.
        if (((Minonex.WVH.ILogin)base.ProvEngine).Login.role == Minonex.WVH.LoginRole.admin)
        {
          foreach (ServiceInfo instSvcInfo in installedServicesList)
          {
            serviceIndex++;
            tempForm = new AboutServiceForm(instSvcInfo);
            tempForm.CssClass = "SubTitle";
            aboutServicesList.Add(tempForm);
            canvas += tempForm;
          }
        }
        else if (((Minonex.WVH.ILogin)base.ProvEngine).Login.role == Minonex.WVH.LoginRole.reseller)
        {
          ResellerInfo ResInfo = new ResellerInfo();
          // The reseller is looked up by the working domain, not by the login.
          ResInfo = ConnectionManager.CurrentProvEngine().GetResellerInfo(new OUKey(Minonex.CP.Lib.Globals.WorkingDomain));
          ResellerServiceInfo[] ResSvcInfo = ResInfo.Services;
          // Matching is by numeric service ID. A service is added once for each reseller entry
          // with its ID, so installed services 1, 2 and 3 against reseller services 2 and 3 give
          // forms for 2 and 3.
          foreach (ServiceInfo instSvcInfo in installedServicesList)
          {
            for (int i = 0; i < ResSvcInfo.Length; i++)
            {
              if (ResSvcInfo[i].ServiceID.ID == instSvcInfo.Service.ServiceID.ID)
              {
                serviceIndex++;

                tempForm = new AboutServiceForm(instSvcInfo);
                tempForm.CssClass = "SubTitle";
                aboutServicesList.Add(tempForm);
                canvas += tempForm;
              }
            }
          }
        }
      }

      SetHtml(canvas);
  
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
