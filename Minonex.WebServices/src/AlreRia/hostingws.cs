namespace AlreRia
{
	using System.ComponentModel;
	using System.Web;
	using System.Web.Services;


	/// <summary>
	/// Web service class with no web methods of its own; it only sets up and releases the designer
	/// component container.
	/// </summary>
	public class hostingws : System.Web.Services.WebService
	{

		public hostingws()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
		private void InitializeComponent()
		{
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The container is null unless the designer adds components, so the check avoids a
			// null dereference.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#endregion
	}
}
