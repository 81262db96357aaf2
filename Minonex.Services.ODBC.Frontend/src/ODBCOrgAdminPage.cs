/*
 * Base page for the ODBC data-source screens. It lazily creates one backend wrapper and one DSN
 * form per page, and fills the form on the first request. RenderForm copies the title, mode,
 * button flag and help id from virtual properties onto the form, then hooks FormActionHandler to
 * the form's Command event. Subclasses change behaviour only through those properties, the form
 * factory and the handler.
 */
namespace Minonex.Services.ODBC {
using System;

using Minonex.CP.siteadmin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using System.Web.UI.WebControls;

public class ODBCOrgAdminPage : VirtualServiceComponentOrgAdminPage
{

	private ODBCVSCBackend _VSCBackend;
	protected virtual ODBCVSCBackend VSCBackend
	{
		get 
		{
			if (null == _VSCBackend)
				_VSCBackend = new ODBCVSCBackend();
			
			return _VSCBackend;
		}
	}

	protected DSNForm m_dsnform;

	/// <summary>
	/// Things that should be done on page_load even before the child controls are created
	/// </summary>
	protected virtual void Page_Load(Object sender, EventArgs e)
	{
		// Loading only on the first request keeps a postback from resetting the form before its
		// command handler reads the entered values.
		if (!Page.IsPostBack)
		{
			EnsureChildControls();
			ODBCDSNForm.LoadForm();
		}
	}
	
	protected virtual DSNForm ODBCDSNForm
	{
		get
		{
			if (null == m_dsnform)
				m_dsnform = new DSNForm();
			return m_dsnform;
		}
	}

	/// <summary>
	/// Help ID to be shown with the page
	/// </summary>
	protected virtual string ContextHelpId
	{
		get
		{
			return "iis_access_ds";
		}
	}
	
	protected virtual string FormTitle
	{
		get
		{
			return _("MSGID_WVH_8403D56");
		}
	}
	
	protected virtual FormTableMode FormMode
	{
		get
		{
			return FormTableMode.Display;
		}
	}
	
	protected virtual bool FormHasButtons
	{
		get
		{
			return true;
		}
	}

	protected virtual void FormActionHandler(Object sender, CommandEventArgs e)
	{
	}
	
	public override void RenderForm()
	{
		Html _html = new Html();
		
		ODBCDSNForm.Title = FormTitle;
		ODBCDSNForm.Mode = FormMode;
		ODBCDSNForm.HasButtons = FormHasButtons;

		ODBCDSNForm.Command += new CommandEventHandler(this.FormActionHandler);
		
		HelpId = ContextHelpId;

		_html += ODBCDSNForm;

		SetHtml(_html);
	}
}
}
