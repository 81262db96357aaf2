using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>The form's mode; the other spellings the pages use are aliases of the same values.</summary>
	public enum FormTableMode
	{
		Add = 0, ADD = Add, AddNonRepeating = 1,
		Edit = 2, EDIT = Edit, Modify = Edit, ReadWrite = Edit,
		Overview = 3, Display = Overview, RO = Overview, View = Overview,
		UserView = Edit, StandAlone = Edit
	}

	[Flags]
	public enum FormTableFlags
	{
		None = 0,
		Editable = 1,
		Mandatory = 2, Required = Mandatory, REQUIRED = Mandatory, ValueRequired = Mandatory, NotEmpty = Mandatory
	}

	public enum FormTableRowStyle
	{
		Standard = 0, ViewOnly = 1, Hidden = 2, ClearText = 3, Edit = Standard, Overview = ViewOnly, ReadOnly = ViewOnly
	}

	/// <summary>
	/// A two-column form (label, field) built from rows; in Add/Edit modes it ends with Add (Add mode) or Save and
	/// Cancel buttons (commands add, save, cancel) (and any added with AddButton) that raise Command. A button other than cancel
	/// raises it only when every mandatory row has a value and confirmation rows match.
	/// </summary>
	public class FormTable : WebControl, INamingContainer, IGlobalization
	{
		private FormTableRowCollection _rows = new FormTableRowCollection();
		private ArrayList _buttons = new ArrayList();
		public FormTableMode Mode = FormTableMode.Edit;
		public string Title;
		public bool HasButtons = true;
		/// <summary>Whether the default buttons end with Cancel.</summary>
		public bool HasReset = true;
		public event CommandEventHandler Command;
		/// <summary>Raised by the default Add or Save button (after Command).</summary>
		public event EventHandler Submit;

		public FormTable() : base(HtmlTextWriterTag.Table)
		{
			CssClass = "formtable";
		}

		public FormTableRowCollection Rows
		{
			get { return _rows; }
			set { _rows = value; }
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public bool ReadOnly
		{
			get { return Mode == FormTableMode.Overview; }
		}

		/// <summary>Adds a button below the rows; the caller may set more on it (such as an onclick).</summary>
		public Button AddButton(string commandName, string text, bool validate)
		{
			Button button = NewButton(commandName, text, validate);
			_buttons.Add(button);
			return button;
		}

		Button NewButton(string commandName, string text, bool validate)
		{
			Button button = new Button();
			button.ID = "btn_" + commandName;
			button.CommandName = commandName;
			button.Text = text;
			button.CausesValidation = validate;
			button.CommandArgument = validate.ToString();
			button.Command += new CommandEventHandler(ButtonCommand);
			return button;
		}

		public virtual void SetFormProperties(IDictionary properties)
		{
			foreach (FormTableRow row in _rows)
			{
				if (row.Key != null && properties.Contains(row.Key))
					row.DataItem = properties[row.Key];
			}
		}

		public virtual IDictionary GetFormProperties()
		{
			Hashtable result = new Hashtable();
			GetFormProperties(result);
			return result;
		}

		public virtual void GetFormProperties(IDictionary properties)
		{
			EnsureChildControls();
			foreach (FormTableRow row in _rows)
			{
				if (row.Key != null) properties[row.Key] = row.DataItem;
			}
		}

		internal FormTableRow FindRow(string key)
		{
			foreach (FormTableRow row in _rows)
				if (row.Key == key) return row;
			return null;
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			if (Title != null && Title != "")
				Controls.Add(new LiteralControl("<tr><th class=\"formtable-title\" colspan=\"2\">" + HttpUtility.HtmlEncode(Title) + "</th></tr>"));
			foreach (FormTableRow row in _rows)
			{
				row.Build(this);
			}
			ArrayList buttons = new ArrayList(_buttons);
			if (HasButtons && !ReadOnly)
			{
				// A button added with AddButton stands in place of the built-in one of its command; HasReset gives the cancel button.
				foreach (Button button in new Button[] { Mode == FormTableMode.Add || Mode == FormTableMode.AddNonRepeating
					? NewButton("add", _("MSGID_ADD"), true) : NewButton("save", _("MSGID_SAVE"), true), HasReset ? NewButton("cancel", _("MSGID_CANCEL"), false) : null })
					if (button != null && !_buttons.Cast<Button>().Any(b => b.CommandName == button.CommandName)) buttons.Add(button);
			}
			if (buttons.Count > 0)
			{
				Controls.Add(new LiteralControl("<tr><td></td><td class=\"formtable-buttons\">"));
				foreach (Button button in buttons)
				{
					Controls.Add(button);
					Controls.Add(new LiteralControl(" "));
				}
				Controls.Add(new LiteralControl("</td></tr>"));
			}
		}

		private void ButtonCommand(object sender, CommandEventArgs e)
		{
			if (e.CommandArgument as string == "True" && !Validate())
				return;
			OnCommand(new CommandEventArgs(e.CommandName, null));
		}

		protected virtual void OnCommand(CommandEventArgs e)
		{
			if (Command != null) Command(this, e);
			if (Submit != null && (e.CommandName == "add" || e.CommandName == "save")) Submit(this, EventArgs.Empty);
		}

		/// <summary>Checks every row; the failures go to the page's error messages.</summary>
		public bool Validate()
		{
			bool ok = true;
			foreach (FormTableRow row in _rows)
			{
				string error = row.Validate(this);
				if (error != null)
				{
					ok = false;
					BaseWebForm page = Page as BaseWebForm;
					if (page != null) page.SetErrorMessage(error);
				}
			}
			return ok;
		}
	}

	public class FormTableRowCollection : CollectionBase
	{
		public virtual void Add(FormTableRow row)
		{
			List.Add(row);
		}

		public FormTableRow this[int index]
		{
			get { return (FormTableRow)List[index]; }
		}
	}

	/// <summary>One labelled row of a FormTable; its value is DataItem.</summary>
	public class FormTableRow
	{
		public string Key;
		public string Label;
		public FormTableFlags Flags;
		public FormTableRowStyle EditStyle = FormTableRowStyle.Standard;
		public FormTableRowStyle AddStyle = FormTableRowStyle.Standard;
		public string EmbeddedHelpMsg;
		protected object _dataItem;
		protected Control _field;

		public FormTableRow(string key, string label, FormTableFlags flags)
		{
			Key = key;
			Label = label;
			Flags = flags;
		}

		public bool Required
		{
			get { return (Flags & FormTableFlags.Mandatory) != 0; }
			set { Flags = value ? Flags | FormTableFlags.Mandatory : Flags & ~FormTableFlags.Mandatory; }
		}

		public virtual object DataItem
		{
			get { return _field == null ? _dataItem : GetDataItem(); }
			set { _dataItem = value; if (_field != null) OnDataItem(value); }
		}

		protected FormTableRowStyle StyleIn(FormTable table)
		{
			if (table.ReadOnly) return FormTableRowStyle.ViewOnly;
			return table.Mode == FormTableMode.Add || table.Mode == FormTableMode.AddNonRepeating ? AddStyle : EditStyle;
		}

		internal virtual void Build(FormTable table)
		{
			FormTableRowStyle style = StyleIn(table);
			if (style == FormTableRowStyle.Hidden)
			{
				// Not shown, but its value goes with the form (a post back keeps it).
				_field = new HiddenField();
				_field.ID = "f_" + Key;
				table.Controls.Add(_field);
				if (_dataItem != null || table.Page == null || !table.Page.IsPostBack) OnDataItem(_dataItem);
				return;
			}
			table.Controls.Add(new LiteralControl("<tr><td class=\"formtable-label\">" + HttpUtility.HtmlEncode(Label)
				+ (Required && style != FormTableRowStyle.ViewOnly ? " *" : "") + "</td>"));
			TableCell cell = new TableCell();
			cell.CssClass = "formtable-field";
			table.Controls.Add(cell);
			if (style == FormTableRowStyle.ViewOnly) CreateRightOverviewColumn(cell);
			else CreateRightEditColumn(cell);
			// On a post back a shown value comes back with the field's view state, unless set again.
			if (_dataItem != null || table.Page == null || !table.Page.IsPostBack) OnDataItem(_dataItem);
			if (EmbeddedHelpMsg != null && style != FormTableRowStyle.ViewOnly)
				cell.Controls.Add(new LiteralControl("<div class=\"formtable-help\">" + HttpUtility.HtmlEncode(EmbeddedHelpMsg) + "</div>"));
			table.Controls.Add(new LiteralControl("</tr>"));
		}

		public string ID
		{
			get { return Key; }
		}

		protected string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>Fills the field cell of a row that is edited.</summary>
		public virtual void CreateRightEditColumn(TableCell cell)
		{
			_field = CreateEditControl();
			_field.ID = "f_" + Key;
			cell.Controls.Add(_field);
		}

		/// <summary>Fills the field cell of a row that is only shown.</summary>
		public virtual void CreateRightOverviewColumn(TableCell cell)
		{
			_field = CreateViewControl();
			_field.ID = "f_" + Key;
			cell.Controls.Add(_field);
		}

		protected virtual Control CreateViewControl()
		{
			return new EncLabel();
		}

		protected virtual Control CreateEditControl()
		{
			return new TextBox();
		}

		/// <summary>Shows value in the field.</summary>
		protected virtual void OnDataItem(object value)
		{
			if (_field is Label) ((Label)_field).Text = value == null ? "" : value.ToString();
			else if (_field is TextBox && (_field.Page == null || !_field.Page.IsPostBack)) ((TextBox)_field).Text = value == null ? "" : value.ToString();
			else if (_field is HiddenField) ((HiddenField)_field).Value = value == null ? "" : value.ToString();
		}

		/// <summary>The value in the field.</summary>
		protected virtual object GetDataItem()
		{
			if (_field is TextBox) return ((TextBox)_field).Text;
			if (_field is HiddenField) return ((HiddenField)_field).Value;
			if (_field is Label && _dataItem == null) return ((Label)_field).Text;
			return _dataItem;
		}

		/// <summary>Null when the row's value is acceptable, else the message.</summary>
		internal virtual string Validate(FormTable table)
		{
			if (Required && _field != null && !(_field is Label) && !(_field is HiddenField))
			{
				object v = DataItem;
				if (v == null || v.ToString().Trim() == "")
					return String.Format(table._("MSGID_FIELD_REQUIRED") + ": {0}", Label);
			}
			return null;
		}
	}

	public class TextBoxRow : FormTableRow
	{
		public bool StringLenValidationRequired;
		public int StringLenMin;
		public int StringLenMax;
		/// <summary>Lines of the text box (more than one: a multi-line box).</summary>
		public int Rows = 1;

		public TextBoxRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}

		public TextBoxRow(string key, string label) : base(key, label, FormTableFlags.Editable)
		{
		}

		public TextBoxRow(string key, string label, FormTableFlags flags, bool editable) : base(key, label, editable ? flags | FormTableFlags.Editable : flags)
		{
		}

		protected override Control CreateEditControl()
		{
			TextBox box = new TextBox();
			if (Rows > 1) { box = new TextArea(); box.TextMode = TextBoxMode.MultiLine; box.Rows = Rows; }
			return box;
		}

		/// <summary>A multi-line box written without the page's indentation, which would become part of its text.</summary>
		class TextArea : TextBox
		{
			protected override void Render(HtmlTextWriter writer)
			{
				System.IO.StringWriter text = new System.IO.StringWriter();
				base.Render(new HtmlTextWriter(text, ""));
				writer.Write(text.ToString());
			}
		}

		internal override string Validate(FormTable table)
		{
			string error = base.Validate(table);
			if (error == null && StringLenValidationRequired && DataItem != null)
			{
				int len = DataItem.ToString().Length;
				if (len < StringLenMin || (StringLenMax > 0 && len > StringLenMax))
					return String.Format(table._("MSGID_FIELD_LENGTH") + ": {0}", Label);
			}
			return error;
		}
	}

	public class UsernameRow : TextBoxRow
	{
		public UsernameRow(string key, string label) : base(key, label, FormTableFlags.Editable)
		{
		}

		public UsernameRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}
	}

	public class EmailRow : TextBoxRow
	{
		public EmailRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}
	}

	public class PasswordRow : TextBoxRow
	{
		public PasswordRow(string key, string label) : base(key, label, FormTableFlags.Editable)
		{
		}

		public PasswordRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}

		protected override Control CreateEditControl()
		{
			TextBox box = new TextBox();
			box.TextMode = TextBoxMode.Password;
			return box;
		}

		/// <summary>A password box keeps no value: the one there is written in, unless the row shows it in clear (ClearText).</summary>
		protected override void OnDataItem(object value)
		{
			if (_field is Label) ((Label)_field).Text = value == null ? "" : "********";
			else if (_field is TextBox && ((TextBox)_field).TextMode == TextBoxMode.Password) ((TextBox)_field).Attributes["value"] = value == null ? "" : value.ToString();
		}
	}

	public class OldPasswordRow : PasswordRow
	{
		public OldPasswordRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}
	}

	/// <summary>Repeats a password; its value must equal the row named by matchKey.</summary>
	public class ConfirmPWRow : PasswordRow
	{
		private string _matchKey;
		private string _oldKey;

		public ConfirmPWRow(string key, string label, string matchKey, FormTableFlags flags) : this(key, label, matchKey, flags, null)
		{
		}

		public ConfirmPWRow(string key, string label, string matchKey, FormTableFlags flags, string oldKey) : base(key, label, flags)
		{
			_matchKey = matchKey;
			_oldKey = oldKey;
		}

		internal override string Validate(FormTable table)
		{
			string error = base.Validate(table);
			if (error != null) return error;
			FormTableRow match = table.FindRow(_matchKey);
			if (match != null && (string)match.DataItem != (string)DataItem)
				return table._("MSGID_PASSWORDS_DIFFER");
			FormTableRow old = _oldKey == null ? null : table.FindRow(_oldKey);
			if (old != null && (string)old.DataItem == (string)DataItem && (string)DataItem != "")
				return table._("MSGID_PASSWORD_UNCHANGED");
			return null;
		}
	}

	public class SubtitleRow : FormTableRow
	{
		public SubtitleRow(string text) : base(null, text, FormTableFlags.None)
		{
		}

		public SubtitleRow(string text, int columns) : this(text)
		{
		}

		internal override void Build(FormTable table)
		{
			table.Controls.Add(new LiteralControl("<tr><td class=\"formtable-subtitle\" colspan=\"2\">" + HttpUtility.HtmlEncode(Label) + "</td></tr>"));
		}
	}

	/// <summary>A heading over the rows that follow.</summary>
	public class TitleRow : FormTableRow
	{
		public TitleRow(string text) : base(null, text, FormTableFlags.None)
		{
		}

		internal override void Build(FormTable table)
		{
			table.Controls.Add(new LiteralControl("<tr><th class=\"formtable-title\" colspan=\"2\">" + HttpUtility.HtmlEncode(Label) + "</th></tr>"));
		}
	}

	/// <summary>A row of several lines of text; EncodeHtml false shows its value as markup.</summary>
	public class TextAreaRow : TextBoxRow
	{
		public bool EncodeHtml = true;

		public TextAreaRow(string key, string label) : base(key, label)
		{
			Rows = 5;
		}

		protected override Control CreateViewControl()
		{
			return EncodeHtml ? base.CreateViewControl() : new Label();
		}
	}

	/// <summary>A row that holds a value of the form (as against a title or subtitle).</summary>
	public class FormTableDataRow : FormTableRow
	{
		public FormTableDataRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}
	}

	public class DropDownListRow : FormTableRow
	{
		private ListItemCollection _items = new ListItemCollection();

		public DropDownListRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}

		public DropDownListRow(string key, string label) : this(key, label, FormTableFlags.Editable)
		{
		}

		public void AddItem(string text)
		{
			AddItem(text, text);
		}

		public void AddItem(string text, string value)
		{
			_items.Add(new ListItem(text, value));
		}

		protected override Control CreateEditControl()
		{
			DropDownList list = new DropDownList();
			foreach (ListItem item in _items) list.Items.Add(new ListItem(item.Text, item.Value));
			return list;
		}

		protected override void OnDataItem(object value)
		{
			DropDownList list = _field as DropDownList;
			if (list == null) { base.OnDataItem(value); return; }
			if (value != null && list.Items.FindByValue(value.ToString()) != null)
				list.SelectedValue = value.ToString();
		}

		protected override object GetDataItem()
		{
			DropDownList list = _field as DropDownList;
			return list == null ? _dataItem : list.SelectedValue;
		}
	}

	public class InputFileRow : FormTableRow
	{
		public string[] Extensions;
		public string FileName = "";

		public InputFileRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}

		/// <summary>A row for a file whose name should end in one of extensions; fileName names it when sent on ("" keeps its own).</summary>
		public InputFileRow(string key, string label, string fileName, string[] extensions) : base(key, label, FormTableFlags.Editable)
		{
			FileName = fileName;
			Extensions = extensions;
		}

		protected override Control CreateEditControl()
		{
			return new FileUpload();
		}

		/// <summary>The posted file (HttpPostedFile), or null when none was sent.</summary>
		protected override object GetDataItem()
		{
			FileUpload upload = _field as FileUpload;
			return upload == null || !upload.HasFile ? null : upload.PostedFile;
		}
	}

	/// <summary>A yes/no row: its value is a bool.</summary>
	public class CheckBoxRow : FormTableRow
	{
		public CheckBoxRow(string key, string label) : base(key, label, FormTableFlags.Editable)
		{
		}

		protected override Control CreateEditControl()
		{
			return new CheckBox();
		}

		protected override void OnDataItem(object value)
		{
			bool on = value is bool && (bool)value || value is string && String.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase);
			CheckBox box = _field as CheckBox;
			if (box != null) { if (box.Page == null || !box.Page.IsPostBack) box.Checked = on; }
			else base.OnDataItem(value == null ? null : GlobalStrings.GetString(on ? "MSGID_YES" : "MSGID_NO"));
		}

		protected override object GetDataItem()
		{
			CheckBox box = _field as CheckBox;
			return box == null ? _dataItem : box.Checked;
		}
	}

	/// <summary>A text row whose value must be an IPv4 address.</summary>
	public class IPRow : TextBoxRow
	{
		public IPRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}

		internal override string Validate(FormTable table)
		{
			string error = base.Validate(table);
			if (error == null && _field is TextBox && DataItem.ToString() != "" && !Validation.ValueCheck.IsIPv4(DataItem.ToString()))
				return String.Format(table._("MSGID_INVALID_IP") + ": {0}", Label);
			return error;
		}
	}

	public enum Units
	{
		None, Kb, Mb, Gb
	}

	/// <summary>A text row whose value must be a whole number (shown with its unit and any text after it).</summary>
	public class NumericRow : TextBoxRow
	{
		public Units Unit = Units.None;
		public string ExtraRightColumnText;

		public NumericRow(string key, string label) : base(key, label, FormTableFlags.Editable)
		{
		}

		public NumericRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}

		private void After(TableCell cell)
		{
			string text = (Unit == Units.None ? "" : " " + Unit) + (ExtraRightColumnText == null ? "" : " " + ExtraRightColumnText);
			if (text != "") cell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(text)));
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			base.CreateRightEditColumn(cell);
			After(cell);
		}

		public override void CreateRightOverviewColumn(TableCell cell)
		{
			base.CreateRightOverviewColumn(cell);
			After(cell);
		}

		/// <summary>Null when the text is a whole number within the row's bounds, else the message.</summary>
		protected virtual string Check(FormTable table, long value)
		{
			return null;
		}

		internal override string Validate(FormTable table)
		{
			string error = base.Validate(table);
			long value;
			if (error == null && _field is TextBox && DataItem.ToString().Trim() != "")
			{
				if (!long.TryParse(DataItem.ToString().Trim(), out value))
					return String.Format(table._("MSGID_FIELD_NUMERIC") + ": {0}", Label);
				return Check(table, value);
			}
			return error;
		}
	}

	/// <summary>A whole number from min to max.</summary>
	public class RangeNumericRow : NumericRow
	{
		public long Min, Max;

		public RangeNumericRow(string key, string label, long min, long max) : base(key, label)
		{
			Min = min;
			Max = max;
		}

		protected override string Check(FormTable table, long value)
		{
			return value < Min || value > Max ? String.Format(table._("MSGID_FIELD_RANGE") + ": {0} ({1}-{2})", Label, Min, Max) : null;
		}
	}

	/// <summary>A whole number, or a negative one for no limit (shown as such).</summary>
	public class InfiniteNumericRow : NumericRow
	{
		public InfiniteNumericRow(string key, string label) : base(key, label)
		{
			EmbeddedHelpMsg = GlobalStrings.GetString("MSGID_NEGATIVE_INFINITE");
		}

		protected override void OnDataItem(object value)
		{
			long n;
			if (_field is Label && value != null && long.TryParse(value.ToString(), out n) && n < 0) value = GlobalStrings.GetString("MSGID_INFINITE");
			base.OnDataItem(value);
		}
	}

	/// <summary>A text row whose value must be a host name (letters, digits, '-', dot-separated labels).</summary>
	public class FQDNRow : TextBoxRow
	{
		public FQDNRow(string key, string label, FormTableFlags flags) : base(key, label, flags)
		{
		}

		internal override string Validate(FormTable table)
		{
			string error = base.Validate(table);
			if (error == null && _field is TextBox && DataItem.ToString() != "" && Uri.CheckHostName(DataItem.ToString()) != UriHostNameType.Dns)
				return String.Format(table._("MSGID_INVALID_FQDN") + ": {0}", Label);
			return error;
		}
	}
}
