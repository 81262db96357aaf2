/*
 * Concrete ODBC pages built on the base admin page. Add pages map the form to a typed data source,
 * reject names with forbidden characters and call AddODBCDataSource. Edit pages take the name and
 * driver from the datasource_info request value, load the stored settings on the first request and
 * save with SetODBCDataSource. Success and cancel both redirect to list.aspx. Per-driver
 * subclasses pick the form type and help id, and hook Page_Load to Load in OnInit.
 */
namespace Minonex.Services.ODBC {
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using System.Web.UI.WebControls;
using System;
using System.Collections;

using Minonex.WVH.ServiceFrontendPlugin;

///
/// Add form
///
public class AddDSNPage : ODBCOrgAdminPage
{
	/// <summary>
	/// Title for the form
	/// </summary>
	protected override string FormTitle
	{
		get
		{
			return _("MSGID_WVH_8403D56");
		}
	}

	protected override FormTableMode FormMode
	{
		get
		{
			return FormTableMode.Add;
		}
	}

	/// <summary>
	/// Form action handler. Takes care of both submit and cancel actions of the form
	/// </summary>
	protected override void FormActionHandler(Object sender, CommandEventArgs e)
	{
		// Only "cancel" and "add" are handled; any other command name does nothing. Cancel skips
		// validation.
		switch (e.CommandName)
		{
		case "cancel":
			Response.Redirect("list.aspx");
			break;

		case "add":
			if (Page.IsValid)
			{
				// The form submit, call the backend service
				try
				{
					AddDSN();
					Response.Redirect("list.aspx");
				}
				catch (Exception ex)
				{
					// Any failure in AddDSN, including the name check, is shown as an error on the
					// same page instead of redirecting.
					ErrorHandler eh = new ErrorHandler(Minonex.Lib.UI.Severity.Error, _("MSGID_WVH_161597FC"), ex);
					SetErrorMessage(eh.getMessage());
				}
			}
			break;
		}
	}

	protected virtual void AddDSN()
	{
		ODBCDataSource dsn = ODBCDSNForm.GetODBCDataSource();
		string invalidDSNchars = _( " `~#^&*()|<>{}[];\"'");
		// Example: the name "my dsn" has a space at index 2, so IndexOfAny returns 2 and the check
		// throws; the handler then shows the error. The name "mydsn" returns -1 and passes.
		char[] invalidDSNCharacters = invalidDSNchars.ToCharArray();
		/*
		We do not allow spaces or characters not supported on Windows NT file systems in 
		the Data Source Name (DSN) for a new File DSN. 
		For example, you cannot include a double quotation mark (") in the name.
		(http://support.microsoft.com/support/kb/articles/Q136/1/40.asp)
		*/
		if( dsn.DataSourceName.IndexOfAny(invalidDSNCharacters) > -1 )
			throw new Exception("Invalid Characters in Data Source Name");
		VSCBackend.AddODBCDataSource(EDictionary.Class2EDictionary(dsn));
	}
}

/// <summary>
/// Edit form
/// </summary>
public class EditDSNPage : ODBCOrgAdminPage
{
	/// <summary>
	/// Name and driver of the data source being edited, filled by ReadQueryString; they stay null
	/// when the request has no datasource_info value.
	/// </summary>
	protected string _dataSourceName;
	protected string _dataSourceDriver;

	protected override void ReadQueryString()
	{
		base.ReadQueryString();
		if (Request["datasource_info"] != null)
		{
			// The single datasource_info value, as written into the list page's links, is parsed
			// back into a name and a driver.
			ODBCDataSource dsn = new ODBCDataSource(Request["datasource_info"]);
			_dataSourceName = dsn.DataSourceName;
			_dataSourceDriver = dsn.Driver;
		}
	}
	
	protected override void Page_Load(Object sender, EventArgs e)
	{
		if (!Page.IsPostBack)
		{
			EnsureChildControls();
			// Unlike the add page, the form is filled with stored settings fetched by name and
			// driver, which relies on ReadQueryString having already set those fields.
			ODBCDSNForm.LoadForm(GetDNSInfo());
		}
	}
	
	protected override string FormTitle
	{
		get
		{
			return _("MSGID_WVH_20B58571");
		}
	}
	
	protected override Minonex.Lib.UI.FormTable.FormTableMode FormMode
	{
		get
		{
			return Minonex.Lib.UI.FormTable.FormTableMode.Edit;
		}
	}
	
	/// <summary>
	/// Form action handler. Takes care of both submit and cancel actions of the form
	/// </summary>
	protected override void FormActionHandler(Object sender, CommandEventArgs e)
	{
		switch (e.CommandName)
		{
		case "cancel":
			Response.Redirect("list.aspx");
			break;

		case "save":
			if (Page.IsValid)
			{
				// The form submit, call the backend service
				try
				{
					EditDSN();
					Response.Redirect("list.aspx");
				}
				catch (Exception ex)
				{
					ErrorHandler eh = new ErrorHandler(Minonex.Lib.UI.Severity.Error, _("MSGID_WVH_300663A9"), ex);
					SetErrorMessage(eh.getMessage());
				}
			}
			break;
		}
	}

	protected virtual void EditDSN()
	{
		ODBCDataSource dsn = ODBCDSNForm.GetODBCDataSource();

		// The save sends the whole form again. The name it carries comes from the form's loaded
		// name row, and the driver comes from the form's mapping, not from the query-string
		// fields.
		VSCBackend.SetODBCDataSource(EDictionary.Class2EDictionary(dsn));
	}

	protected virtual Hashtable GetDNSInfo()
	{
		return (Hashtable) VSCBackend.GetODBCDataSource(_dataSourceName, _dataSourceDriver);
	}
}

/// <summary>
/// Overview form
/// </summary>
public class OverviewDSNPage : EditDSNPage
{
	protected override string FormTitle
	{
		get
		{
			return _("MSGID_WVH_D63445F");
		}
	}

	/// <summary>
	/// Reuses the edit page's loading path but shows the values read-only and, through
	/// FormHasButtons, without buttons.
	/// </summary>
	protected override FormTableMode FormMode
	{
		get
		{
			return FormTableMode.Display;
		}
	}
	
	protected override bool FormHasButtons
	{
		get
		{
			return false;
		}
	}
}

public class AddAccessDSNPage : AddDSNPage
{
	protected override DSNForm ODBCDSNForm
	{
		// m_dsnform is created on first access, so whichever override runs first fixes the form
		// type; here it is always the Access form.
		get
		{
			if (null == m_dsnform)
				m_dsnform = new AccessDSNForm();
			return m_dsnform;
		}
	}
	
	protected override string ContextHelpId
	{
		get
		{
			return "iis_access_ds";
		}
	}
	
	protected override void OnInit(EventArgs e)
	{
		// Setting the ID and hooking Load run before base.OnInit. Page_Load runs only through this
		// hook, and the delegate binds to the most-derived override.
		InitializeComponent();
		base.OnInit(e);
	}

	private void InitializeComponent()
	{
		this.ID = "odbc_add";

		this.Load += new System.EventHandler(this.Page_Load);
	}
}

public class AddMSSQLDSNPage : AddDSNPage
{
	protected override DSNForm ODBCDSNForm
	{
		get
		{
			if (null == m_dsnform)
				m_dsnform = new MSSQLDSNForm();
			return m_dsnform;
		}
	}
	
	protected override string ContextHelpId
	{
		get
		{
			return "iis_sql_add_ds";
		}
	}
	
	protected override void OnInit(EventArgs e)
	{
		InitializeComponent();
		base.OnInit(e);
	}

	private void InitializeComponent()
	{
		this.ID = "odbc_add";
		this.Load += new System.EventHandler(this.Page_Load);
	}
}

public class AddMyODBCDSNPage : AddDSNPage
{
	protected override DSNForm ODBCDSNForm
	{
		get
		{
			if (null == m_dsnform)
				m_dsnform = new MyODBCDSNForm();
			return m_dsnform;
		}
	}
	
	protected override string ContextHelpId
	{
		get
		{
			return "iis_myodbc_add_ds";
		}
	}
	
	protected override void OnInit(EventArgs e)
	{
		InitializeComponent();
		base.OnInit(e);
	}

	private void InitializeComponent()
	{
		this.ID = "odbc_add";
		this.Load += new System.EventHandler(this.Page_Load);
	}
}

public class EditAccessDSNPage : EditDSNPage
{
	protected override DSNForm ODBCDSNForm
	{
		get
		{
			if (null == m_dsnform)
				m_dsnform = new AccessDSNForm();
			return m_dsnform;
		}
	}
	
	protected override string ContextHelpId
	{
		get
		{
			return "iis_access_edit_ds";
		}
	}
	
	protected override void OnInit(EventArgs e)
	{
		// On edit pages this hook reaches EditDSNPage.Page_Load, which loads stored values rather
		// than defaults. The ID is the same "odbc_add" that the add pages use.
		InitializeComponent();
		base.OnInit(e);
	}

	private void InitializeComponent()
	{
		this.ID = "odbc_add";
		this.Load += new System.EventHandler(this.Page_Load);
	}
}

public class EditMSSQLDSNPage : EditDSNPage
{
	protected override DSNForm ODBCDSNForm
	{
		get
		{
			if (null == m_dsnform)
				m_dsnform = new MSSQLDSNForm();
			return m_dsnform;
		}
	}
	
	protected override string ContextHelpId
	{
		get
		{
			return "iis_sql_edit_ds";
		}
	}
	
	protected override void OnInit(EventArgs e)
	{
		InitializeComponent();
		base.OnInit(e);
	}

	private void InitializeComponent()
	{
		this.ID = "odbc_add";
		this.Load += new System.EventHandler(this.Page_Load);
	}
}

public class EditMyODBCDSNPage : EditDSNPage
{
	protected override DSNForm ODBCDSNForm
	{
		get
		{
			if (null == m_dsnform)
				m_dsnform = new MyODBCDSNForm();
			return m_dsnform;
		}
	}
	
	protected override string ContextHelpId
	{
		get
		{
			return "iis_myodbc_edit_ds";
		}
	}
	
	protected override void OnInit(EventArgs e)
	{
		InitializeComponent();
		base.OnInit(e);
	}

	private void InitializeComponent()
	{
		this.ID = "odbc_add";
		this.Load += new System.EventHandler(this.Page_Load);
	}
}
}
