namespace Minonex.CP.login
{
	using System;
	using System.Web.UI.WebControls;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;
	using Minonex.CP;
	using Minonex.CP.ispadmin.appliance;
	using Minonex.CP.Lib;
	using System.Data;
	using Minonex.Lib.WVH;
	using Minonex.WVH;
	
	public class EULAForm : BaseWebForm
	{
		private ShowEULAForm m_EULAform;		

		public EULAForm()
		{
			CssFiles.Add(GetApplicationPath()+"/brandingFiles/isp/isp_standard.css");
			CssFiles.Add(Globals.CssPath+"/styles/"+WVH.Constants.SYSTEMS_DEFAULT_SKIN+"/styles.css");
		}

#region Web Form Designer generated code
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
#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if ( !this.Page.IsPostBack )
			{
				EnsureChildControls();
				m_EULAform.LoadData();
			}
		}

		public override void RenderForm ()
		{
			Html html = new Html();
			m_EULAform = new ShowEULAForm(Globals.ExactApplicationPath);
			m_EULAform.Mode = Minonex.Lib.UI.FormTable.FormTableMode.RO;
			m_EULAform.Command += this.OnClick;
			m_EULAform.Title = _("MSGID_2289F9FD");
			html+=m_EULAform;
			SetHtml (html);
		}

		private void OnClick (object sender, CommandEventArgs e)
		{
			// figure out what the pressed button was based on the command.
			switch (e.CommandName)
			{
				case "agree":
					SetFirstLoginValue();
					Response.Redirect("Login.aspx");
					break; 
			}
		}
	
		
		private void SetFirstLoginValue ()
		{
			try {
					
				Microsoft.Win32.RegistryKey root = null;
				root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance",true);
				if (root.GetValue("FirstLogin").ToString() == "1") {
					root.SetValue("FirstLogin", "0");		
				}
				root.Close ();
				root = null;
			} catch (Exception) {
			}
		}
	}
}
