/*
 * Page that shows the server's current local date, time and time-zone name in a single text row
 * without buttons. RenderForm creates the table, and OnLoad fills it on the first request.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;

using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.CP;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Displays the current system time
	/// </summary>

	public class system_time : ISPAdminPage
	{
		private SystemTimeTable _utbl;

		public override void RenderForm()
		{
			Html main = new Html ();

			_utbl = new SystemTimeTable ();
			_utbl.HasButtons = false;
			HelpId = "appliance_system_time";

			main += _utbl;
			
			SetHtml (main);
		}

		protected override void OnLoad(EventArgs e)
		{
			// On postbacks the row keeps its posted value, so the time is only read on the first
			// request.
			if (!Page.IsPostBack)
			{
				EnsureChildControls ();
				_utbl.LoadForm ();
			}		

			base.OnLoad (e);
		}		
	}
	
		
	public class SystemTimeTable : FormTable
	{
		public SystemTimeTable () : base ()
		{
		}	
		
		protected override void OnInit (EventArgs e)
		{			
			base.Title = _("MSGID_89");
						
			// The row ID "nhostname" is the key LoadForm uses to set the time text.
			Rows.Add (new TextBoxRow ( "nhostname", _("MSGID_89") ));//systime
		}

		public void LoadForm ()
		{
			Hashtable dict = new Hashtable ();
			string d, t;
			DateTime datetime = DateTime.Now;
			StringBuilder timeString= new StringBuilder();
			d = datetime.ToShortDateString();
			timeString.Append(d);
			timeString.Append(" ");
			t = datetime.ToLongTimeString();
			timeString.Append(t);
			timeString.Append(" ");
			// StandardName is the standard-time name even while daylight time is in effect. An
			// example result is the short date, a space, the long time, a space, then that name.
			timeString.Append((TimeZone.CurrentTimeZone).StandardName);
			dict.Add("nhostname", timeString.ToString());
			SetFormProperties (dict);
		}
	}
}
