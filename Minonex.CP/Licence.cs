// Missing Minonex.CP pieces of 002's licence forms (ispadmin/appliance/*License*, GracePeriodInfo,
// ErrorPageForUser): the 5-part key row, and the plainest host page of each form at the URL the menu
// (view_license.aspx), the toolbar (update_license.aspx) or the login pages (GraceperiodMsg.aspx) name.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.ispadmin;
using Minonex.CP.ispadmin.appliance;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>A licence key typed in parts, one box each; its value is the parts run together.</summary>
	public class LicenseTextBoxRow : FormTableDataRow
	{
		private TextBox[] _parts;

		public LicenseTextBoxRow(string key, string label, FormTableFlags flags, int parts) : base(key, label, flags)
		{
			_parts = new TextBox[parts];
		}

		protected override Control CreateEditControl()
		{
			PlaceHolder boxes = new PlaceHolder();
			for (int i = 0; i < _parts.Length; i++)
			{
				if (i > 0) boxes.Controls.Add(new LiteralControl(" - "));
				_parts[i] = new TextBox();
				_parts[i].ID = "f_" + Key + i;
				_parts[i].Columns = 6;
				boxes.Controls.Add(_parts[i]);
			}
			return boxes;
		}

		protected override object GetDataItem()
		{
			string key = "";
			foreach (TextBox part in _parts)
				key += part.Text.Trim();
			return key;
		}
	}

	/// <summary>The licence's state as the engine reads it (ViewLicenseForm), under the update/renew toolbar.</summary>
	public class view_license : ISPAdminPage
	{
		private ViewLicenseForm _form;

		public override void RenderForm()
		{
			Html main = new Html();
			main += new AddUpdateLicenseToolBar();
			_form = new ViewLicenseForm();
			_form.Mode = FormTableMode.Overview;
			main += _form;
			SetHtml(main);
		}

		protected override void OnLoad(EventArgs e)
		{
			EnsureChildControls();
			try
			{
				License license = ProvEngine.GetLicenseInformation();
				if (license.ResponseMessage != "") SetStatusMessage(_(license.ResponseMessage));
				_form.LoadData(license);
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
			}
			base.OnLoad(e);
		}
	}

	/// <summary>A new master licence key (UpdateMsterLicenseForm), registered as the login's licence page does; a key refused stays with its message.</summary>
	public class update_license : ISPAdminPage
	{
		private UpdateMsterLicenseForm _form;

		public override void RenderForm()
		{
			Html main = new Html();
			_form = new UpdateMsterLicenseForm();
			_form.HasButtons = false;
			_form.Command += new CommandEventHandler(OnCommand);
			main += _form;
			SetHtml(main);
		}

		private void OnCommand(object sender, CommandEventArgs e)
		{
			if (e.CommandName == "register")
			{
				try
				{
					License license = ProvEngine.SetLicenseInformationForRegister(((string)_form.GetData()["LicenseControl"]).ToUpper());
					if (license.ResponseCode != -200)
					{
						SetErrorMessage(_(license.ResponseMessage));
						return;
					}
				}
				catch (Exception ex)
				{
					SetErrorMessage(ex);
					return;
				}
			}
			Response.Redirect("view_license.aspx", false);
		}
	}
}

namespace Minonex.CP.login
{
	/// <summary>A licence notice shown before the panel (the login pages' style): the form, its buttons going back to the login pages.</summary>
	public abstract class LicenceNoticePage : BaseWebForm
	{
		protected LicenceNoticePage()
		{
			CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
			CssFiles.Add(Minonex.CP.Lib.Globals.CssPath + "/styles/" + Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");
		}

		protected abstract FormTable CreateForm();

		public override void RenderForm()
		{
			FormTable form = CreateForm();
			form.Mode = FormTableMode.Add;
			form.HasButtons = false;
			form.Command += new CommandEventHandler(OnCommand);
			Html html = new Html();
			html += new BackendMsgSummary();
			html += form;
			SetHtml(html);
		}

		/// <summary>"licensekey" goes to the licence-key page, any other button to the login.</summary>
		private void OnCommand(object sender, CommandEventArgs e)
		{
			Response.Redirect(e.CommandName == "licensekey" ? "InvalidLicenseKey.aspx" : "Login.aspx", false);
		}
	}

	/// <summary>GraceperiodMsg.aspx (where InvalidLicenseKey sends a key in its grace period): GracePeriodInfo with the session's days left.</summary>
	public class GraceperiodMsg : LicenceNoticePage
	{
		private GracePeriodInfo _form;

		protected override FormTable CreateForm()
		{
			return _form = new GracePeriodInfo();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			EnsureChildControls();
			try
			{
				_form.LoadData();
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
			}
		}
	}

	/// <summary>ErrorPageForUser.aspx: the unlicensed-copy notice (ErrorPageForUser).</summary>
	public class ErrorPageForUserPage : LicenceNoticePage
	{
		protected override FormTable CreateForm()
		{
			return new ErrorPageForUser();
		}
	}
}
