using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

using System.Web.UI.HtmlControls;


namespace Minonex.CP.ispadmin.appliance
{
	//Subclass of FormTable to add form to let the user update the Master License
	// key
	public class UpdateMsterLicenseForm : FormTable
	{
		protected override void OnInit(EventArgs e) {
			string header= _("MSGID_350B2617");

			Rows.Add (new SubtitleRow(header));

			LicenseTextBoxRow license = 
				new LicenseTextBoxRow("LicenseControl",
				"LicenseKey",FormTableFlags.Mandatory,5);
			
			AddButton ("register", _("MSGID_1F9FFCB5"), false); // register
			AddButton ("cancel", _("MSGID_21596F1D"), false);
			// The license row is added after the buttons; only LicenseTextBoxRow rows are read
			// back, under their ID.
			Rows.Add (license);
		}

		public void LoadData () {
			Hashtable hash = new Hashtable ();
			
			hash.Add ("LicenseControl", "");

			SetFormProperties (hash);
		}
		
		// gets the license strings
		public Hashtable GetData() {

			Hashtable hash = new Hashtable();

			Hashtable propsHash = (Hashtable) GetFormProperties();
			hash["LicenseControl"] = propsHash["LicenseControl"];
			return (hash);
		}
		
		public override System.Collections.IDictionary GetFormProperties()
		{
			Hashtable hash = new Hashtable();
			GetFormProperties(hash);
			return ( hash );
		}

		public override void GetFormProperties(System.Collections.IDictionary properties)
		{
			EnsureChildControls();
			
			foreach ( FormTableRow row in Rows )
			{
				try
				{
					//	If this is a data row then get the corresponding filed
					if ( ( row is FormTableDataRow ) && ( row is LicenseTextBoxRow ) )
					{
						LicenseTextBoxRow item = ( LicenseTextBoxRow ) row;
						//We are reading the license key here.
						properties[((FormTableDataRow)row).ID] = item.DataItem;
					}
				}
				catch( Exception ex)
				{
					// A row that fails to read is written to the console and skipped, leaving its
					// key unset.
					System.Console.WriteLine(ex);
				}
			}
		}

	}
}
