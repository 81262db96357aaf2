/*
 * Read-only grace-period notice with two buttons, "continue" and "licensekey". LoadData builds one
 * HTML message from localized pieces and the session's GracePeriodTime value, and stores it in the
 * single "graceperiod" row. GetData then reads form properties back out.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.Lib.UI.FormTable;


namespace Minonex.CP.ispadmin.appliance
{

	public class GracePeriodInfo : FormTable
	{
		protected override void OnInit (EventArgs e)
		{
			string header= _("MSGID_2D5966CC");

			Rows.Add (new TitleRow(header));

			TextAreaRow graceperiod = new TextAreaRow ("graceperiod", _("MSGID_6019D12"));
			graceperiod.AddStyle = FormTableRowStyle.ReadOnly;
			// The message is built with br and anchor markup, so encoding it would show the tags
			// as text.
			graceperiod.EncodeHtml = false;
			Rows.Add (graceperiod);

			AddButton ("continue", _("MSGID_27073A8"), false); // continue

			AddButton ("licensekey", _("MSGID_3EB08CF"), false); //login
			}

		public void LoadData ()
		{
			Hashtable hash  = new Hashtable ();

			// Session["GracePeriodTime"] must hold a boxed int before LoadData runs. A missing
			// entry makes this cast throw.
			int graceperiodTime =(int)(System.Web.HttpContext.Current.Session["GracePeriodTime"]);

			string graceperiodMessage = _("MSGID_350E2617");
			graceperiodMessage += "<br>";
			graceperiodMessage += _("MSGID_350P2617");
			graceperiodMessage += "<br>";
			graceperiodMessage += _("MSGID_350P2618");
			graceperiodMessage += "<br><br>";
			graceperiodMessage += _("MSGID_350P2658");
			graceperiodMessage += "\"register\" ";
			graceperiodMessage += _("MSGID_350P2678");
			graceperiodMessage += "<br><br>";
			graceperiodMessage += _("MSGID_350P4658");
			graceperiodMessage += "\"continue\".";			
			// The localized text is a format string, and the session's day count goes into its {0}
			// slot.
			graceperiodMessage += String.Format( _("MSGID_350Y4658"), graceperiodTime );
			graceperiodMessage += "<br><br>";
			graceperiodMessage += _("MSGID_350Y4698");
			graceperiodMessage += "<a href=\"http://www.hostingvendor.example\">";
			graceperiodMessage += _("MSGID_16529866");
			graceperiodMessage += "</a>";
			hash.Add ("graceperiod", graceperiodMessage);

			SetFormProperties (hash);
		}

		/// <summary>
		/// Copies only the "license" entry of the form properties into a new table. Every other
		/// entry is left out.
		/// </summary>
		public Hashtable GetData()
		{
			Hashtable hash = new Hashtable();

			Hashtable propsHash = (Hashtable) GetFormProperties();
			hash["license"] = propsHash["license"];

			return (hash);
		}
	}
}
