/*
 * Login-stage page for registering a new master license key after the current one was rejected.
 * RenderForm shows a backend message summary above a license form whose register command reaches
 * OnClick. OnClick upper-cases the entered key, hands it to the provisioning engine and routes by
 * the response code: to the login page, to the grace-period message page, or back to this page
 * with a messageId that Page_Load translates into the error shown. In one grace-period case the
 * key is also written to the local machine registry.
 */
namespace Minonex.CP.login
{
    using System;
    using Minonex;
    using Minonex.CP.Lib;
    using Minonex.Lib;
    using Minonex.WVH;
    using Minonex.Lib.UI;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Collections;
    using Minonex.CP.ispadmin.appliance;
    using Minonex.WVH.Licensing.Product;
    /// <summary>
    /// Page shown when the license key is invalid; lets the user register
    /// a new license key.
    /// </summary>
    public class InvalidLicenseKey : BaseWebForm
    {
        
        private MasterLicenseForm mLicenseForm;

        public InvalidLicenseKey() 
        {
            CssFiles.Add(GetApplicationPath()+"/brandingFiles/isp/isp_standard.css");
            CssFiles.Add(CP.Lib.Globals.CssPath + "/styles/" + Minonex.WVH.Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");

        }

        private void Page_Load(object sender, EventArgs e)
        {
            // messageId is a message ID passed through the translator, as set by the redirects in
            // OnClick.
            if (Request["messageId"] != null) SetErrorMessage(_(Request["messageId"]));
        }

        public override void RenderForm()
        {
            Html html = new Html();
            mLicenseForm = new MasterLicenseForm();
            mLicenseForm.Mode = Minonex.Lib.UI.FormTable.FormTableMode.AddNonRepeating;
            mLicenseForm.Command += new CommandEventHandler(OnClick);
            mLicenseForm.Title =_("MSGID_29782562");
            Panel pnlMsg = new Panel();
            pnlMsg.Controls.Add(new BackendMsgSummary());
            html += pnlMsg;
            html += mLicenseForm;
            SetHtml(html);
        }

        private void OnClick(Object sender, CommandEventArgs e)	
        {
            switch (e.CommandName) 
            {
                case "register":		
                    try
                    {
                        Hashtable hash = mLicenseForm.GetData();
                        string mlk = (string)hash["LicenseControl"];
                        // A missing key makes this throw, which ends in the catch below and a
                        // redirect to the login page.
                        mlk = mlk.ToUpper();
                        Minonex.Lib.LocalLog.Log("In InvalidLicensePage before getting ELS Info", "Calling");
						License objlicense = CP.ConnectionManager.CurrentProvEngine().SetLicenseInformationForRegister(mlk);
                        Minonex.Lib.LocalLog.Log("In InvalidLicensePage After getting ELS Info", "Called");
                        // Each redirect passes false, so the request is not ended and the later
                        // checks still run on the same response code.
                        if(objlicense.ResponseCode == -200)
                        {
                            Minonex.Lib.LocalLog.Log("Good Response from ELS", objlicense.ProductStatus);
                            Response.Redirect("Login.aspx", false);
                        }

						if(objlicense.ResponseCode == (int)LicenseValidationError.InvalidGracePeriod)
						{
                            // The & evaluates both sides; the message page needs both a grace
                            // period and a stored GracePeriodTime in the session.
                            if (objlicense.IsGracePeriod & this.Session["GracePeriodTime"] != null)
                            {
                                Minonex.Lib.LocalLog.Info("Product In GracePeriod", "");
                                Response.Redirect("GraceperiodMsg.aspx", false);
                            }
                            else
                            {
                                // A connection failure recorded in the session sends the user back
                                // here with the engine's message instead of saving the key.
                                if (this.Session["connectionFailed"] != null && this.Session["connectionFailed"].ToString() == "true")
                                {
                                    Response.Redirect("InvalidLicenseKey.aspx?messageId=" + objlicense.ResponseMessage, false);
                                }
                                else
                                {
                                    Minonex.Lib.LocalLog.Log("In GracePeriod But not logged in", objlicense.ResponseCode);
                                    // Otherwise the key is saved locally before the return to
                                    // login.
                                    SetMLKValue(mlk);
                                    Response.Redirect("Login.aspx", false);
                                }
                            }
						}
                        
                        if(objlicense.ResponseCode == (int)LicenseValidationError.InvalidLicenseKey)
						{
							Minonex.Lib.LocalLog.Log("Not Valid Key", objlicense.ResponseCode);
							Response.Redirect("InvalidLicenseKey.aspx?messageId=" + objlicense.ResponseMessage, false);
						}
                    }
                    catch(Exception obj)
                    {
                        // Any failure, including in the engine call, logs the exception and falls
                        // back to the login page.
                        Minonex.Lib.LocalLog.Log("Error", obj.ToString());
                        Response.Redirect("Login.aspx", false);
                    }
                    break;
                default:
                    // Commands other than register are ignored.
                    return;
            }	
        }

        private void SetMLKValue(string masterLicense)
        {
            Microsoft.Win32.RegistryKey regKey = null; ;
            try
            {
                // The key is opened writable; OpenSubKey returns null if it does not exist, and
                // the SetValue call then throws and, like a denied write, ends in the catch as an
                // error message.
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                regKey.SetValue("LicenseKey", masterLicense);
                regKey.Close();
                regKey = null;
            }
            catch(Exception e)
            {
                SetErrorMessage(e.ToString());
            }
        }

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
    }
}
