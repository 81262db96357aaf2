/*
 * Implements the page that adds IP addresses to an existing scope, plus a form row for choosing
 * between an explicit end IP and a generated one. addIPAddress builds an AddIPForm in RenderCanvas
 * and loads it from the current scope in InitializePageData. On an add or save command it reads
 * the start and end addresses back from the form, starts an asynchronous add through the
 * provisioning engine, and redirects to a status page. AddIPForm keeps the scope ID in view state
 * because that ID is not one of the displayed fields. EndIPRow converts between its two radio
 * buttons and text box and an EndIPSelectionData object.
 */
namespace Minonex.CP.ispadmin.ip_manager
{
	using System;
	using Minonex;
	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.Fliplist;
	using System.Collections;
	using System.Web.UI.WebControls;
	using DataBase = Minonex.Lib.DataBase;
	using System.Web.UI.HtmlControls;
	using System.Web.UI;
	using System.Xml.Serialization;

	internal class ScopeDS
	{
		public ScopeData sd;
		public bool     addIPs;
		public bool	addAllIPs;
		public ScopeDS(ScopeData scpData, bool add, bool all)
		{
			sd = scpData;
			addIPs = add;
			addAllIPs = all;

		}
	}

	// row to take end IP or auto generate end IP for BP case
	public class EndIPRow: TextBoxRow
	{
		private HtmlInputRadioButton _rbUseEndIP, _rbGenerateEndIP;
		private String textboxLabel;
		private String radioButtonLabel;
		private String radioButtonID;
		private String textboxID;
		private TextBox _EndIP;
		
		public EndIPRow(String id, String label): base(id, label){}

		/// <summary>
		/// Only edit rendering is provided; asking this row for an overview column throws.
		/// </summary>
		public override void CreateRightOverviewColumn(TableCell cell)
		{
			throw new NotImplementedException(_("MSGID_C737396"));
		}		
		public String TextboxLabel
		{
			get { return textboxLabel; }
			set { textboxLabel = value; }
		}

		public String RadioButtonLabel
		{
			get { return radioButtonLabel; }
			set { radioButtonLabel = value; }
		}

		public String TextboxID
		{
			get { return textboxID; }
			set { textboxID = value; }
		}
		
		public String RadioButtonID
		{
			get { return radioButtonID; }
			set { radioButtonID = value; }
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			// The base output is cleared so the cell holds only these controls: the use-end-IP
			// radio, its label, the text box with its validators, two line breaks, then the
			// generate radio and its label.
			base.CreateRightEditColumn(cell);
			cell.Controls.Clear();
			
			_rbUseEndIP = new HtmlInputRadioButton();
			// Both radios share the name "RadioGroup" plus ID, so the browser lets only one of
			// them be selected.
			_rbUseEndIP.Name = "RadioGroup" + ID;
			_rbUseEndIP.ID = radioButtonID;
			cell.Controls.Add(_rbUseEndIP);
			
			EncLabel label2 = new EncLabel(textboxLabel);
			cell.Controls.Add(label2);

			addHorizontalSpaces(cell, 2);

			_EndIP = new TextBox();
			_EndIP.ID = textboxID;
			cell.Controls.Add(_EndIP);

			// The radio/text-box validator ties the text box to the use-end-IP radio and has
			// Display None, so its message is not shown inline; the IP validator checks the
			// address format separately.
			RadioButtonTextBoxValidator cValidator = new RadioButtonTextBoxValidator();
			IPAddressValidator textboxValidator = new IPAddressValidator(_EndIP,
				_("MSGID_15A5D5C1"));
			
			cValidator.TextBoxControl = _EndIP;
			cValidator.RadioButtonControl = _rbUseEndIP;
			cValidator.ErrorMessage = _("MSGID_D18C2E");
			cValidator.Display = ValidatorDisplay.None;
			cell.Controls.Add(cValidator);
			cell.Controls.Add(textboxValidator);
			addVerticalSpaces(cell, 2);

			_rbGenerateEndIP = new HtmlInputRadioButton();
			_rbGenerateEndIP.Name = "RadioGroup" + ID;
			// Prefixing "bln" keeps the second radio's ID distinct from RadioButtonID.
			_rbGenerateEndIP.ID = "bln" + radioButtonID;
			cell.Controls.Add(_rbGenerateEndIP);

			EncLabel label1 = new EncLabel(radioButtonLabel);
			cell.Controls.Add(label1);
		}
		protected void addHorizontalSpaces(Control c, int n)
		{
			for(int i = 0; i < n; i++)
			{
				c.Controls.Add(HtmlUtil.nbsp());
			}
		}

		protected void addVerticalSpaces(Control c, int n)
		{
			for(int i = 0; i < n; i++)
			{
				c.Controls.Add(HtmlUtil.Br());
			}
		}
		/// <summary>
		/// This relies on the controls created in CreateRightEditColumn; an item that is not
		/// EndIPSelectionData becomes null through the as-cast.
		/// </summary>
		protected override void OnDataItem(Object item)
		{

			EndIPSelectionData data = item as EndIPSelectionData;

			//If used specifies EndIP checkbox(Backward Compatible Mode) choose EndIP radiobtn else Auto Generate EndIP radiobtn
			if(data.GenerateEndIP == true)
			{
				_rbUseEndIP.Checked = false;
				_rbGenerateEndIP.Checked = true;
				_EndIP.Text = "";				
			}
			else
			{
				_rbGenerateEndIP.Checked = false;
				_rbUseEndIP.Checked = true;
				_EndIP.Text = data.EndIP;
			}

		}
		
		protected override Object GetDataItem()
		{
			EndIPSelectionData data = new EndIPSelectionData();
			// The choice is read from the use-end-IP radio alone, and EndIP is copied from the
			// text box in both branches, so a generate choice can still carry typed text.
			if(_rbUseEndIP.Checked == true)
			{
				data.GenerateEndIP = false;
				data.EndIP = _EndIP.Text;
			}
			else
			{
				data.GenerateEndIP = true;
				data.EndIP = _EndIP.Text;
			}
			return data;
		}
	}
	
	[Serializable]
	public class EndIPSelectionData
	{
		public bool GenerateEndIP;
		public string EndIP;		
	}
	public class addIPAddress : ScopeBasePage
	{
		private AddIPForm addIPForm;

		protected override void InitializePageData()
		{
			addIPForm.LoadForm(ScopeInfo);
		}

		// Override RenderCanvas to create and render HTML
		protected override void RenderCanvas()
		{
			if(!Globals.IsSystems)
			{
				// Rendering continues only when Globals.IsSystems is set; otherwise it stops with
				// an internal error.
				throw new InternalErrorException(_("MSGID_538"));
			}
			ScopeInfo subnet = ScopeInfo;
			
			
			// instantiate child control
			addIPForm = new AddIPForm();
			HelpId = "add_IPAddress";
			// Compares the stored count with the size of the start-to-end range. For example, with
			// a start ending in .10 and an end ending in .19 the range holds 1+(19-10)=10
			// addresses, so a total of 10 selects Add mode and any other count selects Edit mode.
			if(subnet.scope.TotalIPAddresses == 1 + (IPConvert.RealToDBOrder(subnet.scope.EndIP) - IPConvert.RealToDBOrder(subnet.scope.StartIP)))
			{
				addIPForm.Mode = FormTableMode.Add;
			}
			else
			{
				addIPForm.Mode = FormTableMode.Edit;
			}

			// set callbacks
			addIPForm.Command += new CommandEventHandler(FormTable_Command);

			// initialize container with its children, render container via render to string
			Html html = new Html();
			html += addIPForm;

			this.SetHtml(html);
			
		}

		// Callback for the form
		private void FormTable_Command(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
					// Cancel goes back to the scope's IP list without running validation.
					Response.Redirect("scope_IPs.aspx?scopeid=" + scopeid.ToString());
					return;
					
				case "add":
				case "save":
					// Add and save share one path, and the IPs are created only when every
					// validator on the page passes.
					if(Page.IsValid)
					{
						CreateNewIPs();
					}
					return;

				default:
					return;
			}
		}

		private void CreateNewIPs()
		{
			try
			{
				IProvEngineConn PE = ConnectionManager.CurrentProvEngine();
				ScopeData sd = new ScopeData();
				sd = addIPForm.GetData();
				// Only the scope ID and the start and end addresses reach the engine; the name and
				// mask read from the form are not sent.
				string taskID = PE.AsyncAddIPs(new ScopeKey(sd.ID), sd.StartIPAddress, sd.EndIPAddress);
				ISPAdminGlobals.RedirectToAsyncStatusPage(taskID, "scope_list.aspx");
			}
			catch(Exception e)
			{
				// Any exception from reading the form or calling the engine is shown on this page
				// instead of propagating.
				SetErrorMessage(_("MSGID_1021"), e);
			}
		}
	}

	internal class AddIPForm : FormTable
	{
		protected int ScopeID
		{
			get
			{
				// View state carries the ID across postbacks; -1 means no scope is loaded, as the
				// parameterless LoadForm sets.
				if(ViewState["scopeid"] == null)
					return -1;
				else
					return (int) ViewState["scopeid"];
			}
			set
			{
				ViewState["scopeid"] = value;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_141"); //"IP Addresses"
			// Mode must already be set when this runs, which RenderCanvas does right after
			// constructing the form. Add mode hides the form's buttons, and Edit mode shows the
			// pool subtitle only off an appliance.
			if(Mode == FormTableMode.Add)
			{
				Rows.Add(new SubtitleRow(_("MSGID_2525BC1C"), 2));
				HasButtons = false;
			}
			else if(!Globals.IsAppliance)
			{
				Rows.Add(new SubtitleRow(_("MSGID_C8A44D7"), 2)); //static_ip_pool_config
			}

			TextBoxRow scopename = new TextBoxRow("scopename", _("MSGID_1015")); // Name
			scopename.AddStyle = FormTableRowStyle.Edit;
			Rows.Add(scopename);

			TextBoxRow subnet = new TextBoxRow("subnetmask", _("MSGID_785")); // network mask
			subnet.EditStyle = FormTableRowStyle.Edit;
			subnet.AddStyle = FormTableRowStyle.Edit;
			Rows.Add(subnet);

			TextBoxRow startip = new IPRow("startip", _("MSGID_305"), FormTableFlags.Required);
			// In Edit mode the start and end IPs use Overview style, so addresses can be typed
			// only in Add mode.
			if(Mode == FormTableMode.Add)
			{
				startip.EditStyle = FormTableRowStyle.Edit;
			}
			else
			{
				startip.EditStyle = FormTableRowStyle.Overview;
			}
			Rows.Add(startip); // IP start

			TextBoxRow endip = new IPRow("endip", _("MSGID_1188"), FormTableFlags.Required);
			if(Mode == FormTableMode.Add)
			{
				endip.EditStyle = FormTableRowStyle.Edit;
			}
			else
			{
				endip.EditStyle = FormTableRowStyle.Overview;
			}
			Rows.Add(endip); // IP end
		}

		public void LoadForm()
		{
			SortedList sl = new SortedList();
			ScopeID = -1;
			// These keys must match the row IDs added in OnInit so that SetFormProperties can fill
			// each row.
			sl["scopename"] = "";
			sl["subnetmask"] = "";
			sl["startip"] = "";
			sl["endip"] = "";
			SetFormProperties(sl);
		}

		public void LoadForm(ScopeInfo info)
		{
			SortedList sl = new SortedList();
			ScopeID = info.scope.ID;
			sl["scopename"] = info.scope.Name;
			sl["subnetmask"] = info.scope.SubnetMaskIPAddress;
			sl["startip"] = info.scope.StartIPAddress;
			sl["endip"] = info.scope.EndIPAddress;
			SetFormProperties(sl);
		}
		public ScopeData GetData()
		{
			ScopeData ret = new ScopeData();
			IDictionary data = GetFormProperties();

			// Each key is expected to be present, because ToString is called on every value
			// directly.
			ret.StartIPAddress = data["startip"].ToString();
			ret.EndIPAddress = data["endip"].ToString();
			ret.ID = ScopeID;
			ret.Name = data["scopename"].ToString();
			ret.SubnetMaskIPAddress = data["subnetmask"].ToString();
			return ret;
		}
	}
}
