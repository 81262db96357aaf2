/*
 * Defines the forms that edit ODBC data sources. DSNForm builds the name, driver and description
 * rows and routes GetODBCDataSource through GetFormProperties into MapToODBCDataSource. Each
 * driver subclass adds its own rows in OnInit, maps the same keys into its typed data source,
 * supplies defaults in LoadForm() and names its driver. The row keys, the default keys and the
 * mapping keys must match for values to round-trip. ODBCOverviewForm separately shows three source
 * counts taken from a config object.
 */
namespace Minonex.Services.ODBC {

using System;
using System.Collections;

using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;

public class DSNForm: FormTable
{
	protected override void OnInit(EventArgs e)
	{
		TextBoxRow dsn_row = new TextBoxRow("DataSourceName", _("MSGID_WVH_28490022"), FormTableFlags.Required);
		// The name row is hidden in Edit mode and the driver row in both Edit and Add. The driver
		// sent to the backend never comes from this row, because each MapToODBCDataSource sets it
		// from ODBCDriverNames.
		dsn_row.EditStyle = FormTableRowStyle.Hidden;
		Rows.Add(dsn_row);

		TextBoxRow driver_row = new TextBoxRow("Driver", _("MSGID_WVH_F9E2AF5"), FormTableFlags.Required);
		driver_row.EditStyle = FormTableRowStyle.Hidden;
		driver_row.AddStyle = FormTableRowStyle.Hidden;
		Rows.Add(driver_row);

		TextBoxRow description_row = new TextBoxRow("Description", _("MSGID_WVH_1FF2DFF6"));
		description_row.Rows = 3;
		Rows.Add(description_row);
	}
	
	protected virtual ODBCDataSource MapToODBCDataSource(IDictionary prop)
	{
		// The base fallback returns an empty data source; each driver form overrides this with its
		// own mapping from row keys to properties.
		return new ODBCDataSource();
	}

	/// <summary>
	/// Get the form and process the data to store in the database
	/// </summary>
	public virtual ODBCDataSource GetODBCDataSource()
	{
		IDictionary ht = GetFormProperties();
		return MapToODBCDataSource(ht);
	}

	/// <summary>
	/// Load the default form
	/// </summary>
	public virtual void LoadForm()
	{
	}

	/// <summary>
	/// Load the form with the given values
	/// </summary>
	public virtual void LoadForm(Hashtable ht)
	{
		// The stored driver value is replaced by the display name before loading, so the driver
		// row shows the readable name; this writes into the caller's table.
		ht["Driver"] = DriverDisplayName;
		SetFormProperties(ht);
	}

	/// <summary>
	/// The name of the driver in the INI file, unmodifiable cause this is hardcoded into the backend as well
	/// </summary>
	public virtual string DriverInternalName
	{
		// Base forms have no driver names; the driver subclasses return the ODBCDriverNames
		// values.
		get
		{
			return null;
		}
	}

	/// <summary>
	/// The display name of the driver
	/// </summary>
	public virtual string DriverDisplayName
	{
		get
		{
			return null;
		}
	}
}

public class AccessDSNForm: DSNForm
{
	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);

		TextBoxRow DBQ_row = new TextBoxRow("DBQ", _("MSGID_WVH_46ED109"), FormTableFlags.Required);
		DBQ_row.EmbeddedHelpMsg = _("MSGID_WVH_2FDDE074");

		Rows.Add(DBQ_row);

		Rows.Add(new SubtitleRow(_("MSGID_WVH_2B381CB8")));

		// Accepts 1 to 65535; the default of 5 set in LoadForm lies inside this range.
		RangeNumericRow PageTimeout_row = new RangeNumericRow("PageTimeout", _("MSGID_WVH_158E8D4A"), 1, 65535);
		PageTimeout_row.ExtraRightColumnText = _("MSGID_WVH_1B566C69");
		Rows.Add(PageTimeout_row);

		NumericRow MaxBufferSize_row = new NumericRow("MaxBufferSize", _("MSGID_WVH_139891AD"));
		MaxBufferSize_row.Unit = Units.Kb;
		Rows.Add(MaxBufferSize_row);

		Rows.Add(new CheckBoxRow("Exclusive", _("MSGID_WVH_B71026E")));
		Rows.Add(new CheckBoxRow("ReadOnly", _("MSGID_WVH_3068A4D2")));

		Rows.Add(new SubtitleRow(_("MSGID_WVH_377DEDCB")));
		
		Rows.Add(new TextBoxRow("UID", _("MSGID_WVH_1270DFC7")));
		PasswordRow password_row = new PasswordRow("PWD", _("MSGID_WVH_1ACB30D5"), FormTableFlags.Required);
		password_row.EditStyle = FormTableRowStyle.ClearText;
		Rows.Add(password_row);

		Rows.Add(new SubtitleRow(_("MSGID_WVH_FAFDCE9")));
		
		Rows.Add(new NumericRow("NumThreads", _("MSGID_WVH_1A371C47")));
		// Range 1 to 16, with LoadForm's default of 8.
		Rows.Add(new RangeNumericRow("MaxScanRows", _("MSGID_WVH_239CB778"), 1, 16));
		Rows.Add(new CheckBoxRow("ImplicitCommitSync", _("MSGID_WVH_380C6BD6")));
		Rows.Add(new CheckBoxRow("UserCommitSync", _("MSGID_WVH_139D39C4")));
	}

	protected override ODBCDataSource MapToODBCDataSource(IDictionary prop)
	{
		AccessDataSource webdsn = new AccessDataSource();

		webdsn.DataSourceName = (string) prop["DataSourceName"];
		// The driver is always the Access internal name, whatever the driver row holds.
		webdsn.Driver = ODBCDriverNames.AccessInternalName;
		
		webdsn.Desc = (string) prop["Description"];
		webdsn.FileName = (string) prop["DBQ"];
		// Convert.ToInt32 turns a null field into 0 and a numeric string such as "5" into 5. The
		// bool casts below instead need each checkbox value to arrive as a boxed bool.
		webdsn.PageTimeout = Convert.ToInt32(prop["PageTimeout"]);
		webdsn.MaxBufferSize = Convert.ToInt32(prop["MaxBufferSize"]);
		webdsn.Exclusive = (bool) prop["Exclusive"];
		webdsn.ReadOnly = (bool) prop["ReadOnly"];
		webdsn.Login = (string) prop["UID"];
		webdsn.Password = (string) prop["PWD"];
		webdsn.NumThreads = Convert.ToInt32(prop["NumThreads"]);
		webdsn.MaxScanRows = Convert.ToInt32(prop["MaxScanRows"]);
		webdsn.ImplicitCommitSync = (bool) prop["ImplicitCommitSync"];
		webdsn.UserCommitSync = (bool) prop["UserCommitSync"];

		return webdsn;
	}
	
	public override void LoadForm()
	{
		// Defaults for a new Access source. The keys are those of the rows and of
		// MapToODBCDataSource, and SortedList is used only as an IDictionary.
		SortedList defprops = new SortedList();

		defprops["DataSourceName"] = "";
		defprops["Driver"] = DriverDisplayName;
		defprops["Description"] = "";
		defprops["DBQ"] = "";
		defprops["PageTimeout"] = 5;
		defprops["MaxBufferSize"] = 2048;
		defprops["Exclusive"] = false;
		defprops["ReadOnly"] = true;
		defprops["UID"] = "";
		defprops["PWD"] = "";
		defprops["NumThreads"] = 3;
		defprops["MaxScanRows"] = 8;
		defprops["ImplicitCommitSync"] = true;
		defprops["UserCommitSync"] = true;
		
		SetFormProperties(defprops);
	}

	public override string DriverInternalName
	{
		get
		{
			return ODBCDriverNames.AccessInternalName;
		}
	}

	public override string DriverDisplayName
	{
		get
		{
			return ODBCDriverNames.AccessDisplayName;
		}
	}
}

public class MSSQLDSNForm: DSNForm
{
	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);

		// Server uses an FQDN row and is required; the database name is optional.
		Rows.Add(new FQDNRow("Server", _("MSGID_WVH_90713B4"), FormTableFlags.Required));
		Rows.Add(new TextBoxRow("Database", _("MSGID_WVH_34FBC82F")));
	}

	protected override ODBCDataSource MapToODBCDataSource(IDictionary prop)
	{
		SQLServerDataSource webdsn = new SQLServerDataSource();

		webdsn.DataSourceName = (string) prop["DataSourceName"];
		webdsn.Driver = ODBCDriverNames.MSSQLInternalName;

		webdsn.Desc = (string) prop["Description"];
		webdsn.SQLServer = (string) prop["Server"];
		webdsn.DefaultDatabase = (string) prop["Database"];

		return webdsn;
	}
	
	public override void LoadForm()
	{
		SortedList defprops = new SortedList();

		defprops["DataSourceName"] = "";
		defprops["Driver"] = DriverDisplayName;
		defprops["Description"] = "";
		defprops["Server"] = "";
		defprops["Database"] = "";

		SetFormProperties(defprops);
	}

	public override string DriverInternalName
	{
		get
		{
			return ODBCDriverNames.MSSQLInternalName;
		}
	}

	public override string DriverDisplayName
	{
		get
		{
			return ODBCDriverNames.MSSQLDisplayName;
		}
	}
}

public class MyODBCDSNForm: DSNForm
{
	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);

		Rows.Add(new TextBoxRow("Server", _("MSGID_WVH_25BD8A56")));
		Rows.Add(new TextBoxRow("Database", _("MSGID_WVH_1251358B")));
		Rows.Add(new TextBoxRow("User", _("MSGID_WVH_8BC1B02")));
		PasswordRow password_row = new PasswordRow("Password", _("MSGID_WVH_1ACB30D5"));
		password_row.EditStyle = FormTableRowStyle.ClearText;
		Rows.Add(password_row);
		// Port accepts 0 to 99999. The default below is the string "3306", which Convert.ToInt32
		// in MapToODBCDataSource turns into 3306.
		Rows.Add(new RangeNumericRow("Port", _("MSGID_WVH_19DAE8D7"), 0, 99999));
	}

	protected override ODBCDataSource MapToODBCDataSource(IDictionary prop)
	{
		MyODBCDataSource webdsn = new MyODBCDataSource();

		webdsn.DataSourceName = (string) prop["DataSourceName"];
		webdsn.DatabaseName = (string) prop["Database"];
		webdsn.Desc = (string) prop["Description"];
		// As in the other forms, the driver comes from ODBCDriverNames rather than from the form.
		webdsn.Driver = ODBCDriverNames.MyODBCInternalName;
		webdsn.MyODBCServer = (string) prop["Server"];
		webdsn.User = (string) prop["User"];
		webdsn.Password = (string) prop["Password"];
		webdsn.Port = Convert.ToInt32(prop["Port"]);

		return webdsn;
	}

	public override void LoadForm()
	{
		SortedList defprops = new SortedList();

		defprops["DataSourceName"] = "";
		defprops["Driver"] = DriverDisplayName;
		defprops["Description"] = "";
		// Server defaults to localhost, unlike the empty server default of the SQL Server form.
		defprops["Server"] = "localhost";
		defprops["Database"] = "";
		defprops["User"] = "";
		defprops["Password"] = "";
		defprops["Port"] = "3306";
		
		SetFormProperties(defprops);
	}

	public override string DriverInternalName
	{
		get
		{
			return ODBCDriverNames.MyODBCInternalName;
		}
	}

	public override string DriverDisplayName
	{
		get
		{
			return ODBCDriverNames.MyODBCDisplayName;
		}
	}
}

public class ODBCOverviewForm : FormTable
{
	/// <summary>
	/// Counts copied once from the config in the constructor and shown later by LoadForm.
	/// </summary>
	private int _maxSqlSources;
	private int _maxAccessSources;
	private int _maxMyODBCSources;

	protected override void OnInit(EventArgs e)
	{
		TextBoxRow maxsqlsources_row = new TextBoxRow("MaxSQLSources", _("MSGID_WVH_313CFC42"));
		// The count rows are hidden in Edit mode, and OnInit also turns the form's buttons off.
		maxsqlsources_row.EditStyle = FormTableRowStyle.Hidden;
		Rows.Add(maxsqlsources_row);

		TextBoxRow maxaccesssources_row = new TextBoxRow("MaxAccessSources", _("MSGID_WVH_1A7FC0EE"));
		maxaccesssources_row.EditStyle = FormTableRowStyle.Hidden;
		Rows.Add(maxaccesssources_row);

		TextBoxRow maxmyodbcsources_row = new TextBoxRow("MaxMyODBCSources", _("MSGID_WVH_29C2A6DE"));
		maxmyodbcsources_row.EditStyle = FormTableRowStyle.Hidden;
		Rows.Add(maxmyodbcsources_row);

		HasButtons = false;
	}

	public ODBCOverviewForm(odbcVSCConfig Config) : base()
	{
		// The config must be non-null; its three totals are read here, before any other member of
		// the form runs.
		_maxSqlSources = Config.TotalSQLDSNCount;
		_maxAccessSources = Config.TotalAccessDSNCount;
		_maxMyODBCSources = Config.TotalMyODBCDSNCount;
	}

	public void LoadForm()
	{
		SortedList defprops = new SortedList();
		// The integers go in unconverted; the row keys set up in OnInit must match these keys.
		defprops["MaxSQLSources"] = _maxSqlSources;
		defprops["MaxAccessSources"] = _maxAccessSources;
		defprops["MaxMyODBCSources"] = _maxMyODBCSources;
		SetFormProperties(defprops);	
	}
}
}
