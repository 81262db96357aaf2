using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>
	/// A list of rows from a DataSource, shown a page at a time as a table: a title, the global
	/// actions (links), a header per column (a sortable column's header sorts by it, a second click
	/// reverses), the rows, and links to the other pages. Its columns' commands reach Command
	/// through ParentCommandHandler.
	/// </summary>
	public class Fliplist : WebControl, INamingContainer, IGlobalization
	{
		private ArrayList _columns = new ArrayList();
		private Minonex.Lib.DataSource _dataSource;
		public string Title;
		public bool ShowAlwaysAllItems;
		public ArrayList GlobalActions = new ArrayList();
		public event CommandEventHandler Command;

		public Fliplist() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "fliplist";
		}

		public Minonex.Lib.DataSource DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; }
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public int CurrentPage
		{
			get { return ViewState["page"] == null ? 0 : (int)ViewState["page"]; }
			set { ViewState["page"] = value; }
		}

		public string SortBy
		{
			get { return (string)ViewState["sort"]; }
			set { ViewState["sort"] = value; }
		}

		public bool SortAscending
		{
			get { return ViewState["asc"] == null || (bool)ViewState["asc"]; }
			set { ViewState["asc"] = value; }
		}

		public void AddColumn(FliplistColumn column)
		{
			_columns.Add(column);
			column.List = this;
		}

		public void AddColumn(string field, string header)
		{
			AddColumn(new FliplistColumn(field, header));
		}

		public void AddColumn(string field, string header, bool sortable, bool filterable, bool hidden)
		{
			AddColumn(new FliplistColumn(field, header), sortable, filterable, hidden);
		}

		public void AddColumn(FliplistColumn column, bool sortable, bool filterable, bool hidden)
		{
			column.Sortable = sortable;
			column.Filterable = filterable;
			column.Visible = !hidden;
			AddColumn(column);
		}

		/// <summary>Passes a column's command on to the list's Command.</summary>
		public void ParentCommandHandler(object sender, CommandEventArgs e)
		{
			if (Command != null) Command(this, e);
		}

		/// <summary>Loads the rows again (after a change) when the list is shown.</summary>
		public void UpdateData()
		{
			ChildControlsCreated = false;
		}

		public void InvalidateCache()
		{
			UpdateData();
		}

		private ArrayList _drawn;

		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			_drawn = (ArrayList)ViewState["source"];
			Page.LoadComplete += delegate { _drawn = null; };
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			if (_dataSource == null) return;
			if (ShowAlwaysAllItems) _dataSource.PageSize = 100000;
			if (SortBy != null) _dataSource.SetSortBy(SortBy, SortAscending);
			// Until a post-back's events are raised the rows are the ones drawn (sorted and filtered
			// as then, whatever the page sets later), so a row's button acts on the row it showed.
			ArrayList own = _drawn == null ? null : _dataSource.State;
			if (own != null) _dataSource.State = _drawn;
			DataView view = _dataSource.GetPage(CurrentPage);
			int count = _dataSource.ItemCount;
			if (own != null) _dataSource.State = own;
			else ViewState["source"] = _dataSource.State;

			if (Title != null && Title != "")
				Controls.Add(new LiteralControl("<div class=\"fliplist-title\">" + HttpUtility.HtmlEncode(Title) + "</div>"));
			if (GlobalActions.Count > 0)
			{
				Controls.Add(new LiteralControl("<div class=\"fliplist-actions\">"));
				foreach (Control c in GlobalActions)
				{
					Controls.Add(c);
					Controls.Add(new LiteralControl(" "));
				}
				Controls.Add(new LiteralControl("</div>"));
			}
			Controls.Add(new LiteralControl("<table class=\"fliplist-table\"><tr>"));
			foreach (FliplistColumn column in _columns)
			{
				if (!column.Visible) continue;
				Controls.Add(new LiteralControl("<th>"));
				if (column.Sortable)
				{
					Button sort = new Button();
					sort.ID = "sort_" + column.DataField;
					sort.Text = HttpUtility.HtmlEncode(column.HeaderText);
					sort.CommandArgument = column.DataField;
					sort.Command += new CommandEventHandler(SortCommand);
					Controls.Add(sort);
				}
				else
					Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(column.HeaderText)));
				Controls.Add(new LiteralControl("</th>"));
			}
			Controls.Add(new LiteralControl("</tr>"));
			for (int i = 0; i < view.Count; i++)
			{
				Controls.Add(new LiteralControl("<tr>"));
				foreach (FliplistColumn column in _columns)
				{
					if (!column.Visible) continue;
					TableCell cell = new TableCell();
					cell.ApplyStyle(column.ItemStyle);
					column.FillCell(cell, view[i], i);
					Controls.Add(cell);
				}
				Controls.Add(new LiteralControl("</tr>"));
			}
			if (view.Count == 0)
				Controls.Add(new LiteralControl("<tr><td class=\"fliplist-empty\" colspan=\"" + _columns.Count + "\">" + HttpUtility.HtmlEncode(_("MSGID_NO_ITEMS")) + "</td></tr>"));
			Controls.Add(new LiteralControl("</table>"));
			int pages = _dataSource.PageSize <= 0 ? 1 : (count + _dataSource.PageSize - 1) / _dataSource.PageSize;
			if (pages > 1)
			{
				Controls.Add(new LiteralControl("<div class=\"fliplist-pages\">"));
				for (int p = 0; p < pages; p++)
				{
					if (p == CurrentPage)
					{
						Controls.Add(new LiteralControl("<b>" + (p + 1) + "</b> "));
						continue;
					}
					Button link = new Button();
					link.ID = "page_" + p;
					link.Text = (p + 1).ToString();
					link.CommandArgument = p.ToString();
					link.Command += new CommandEventHandler(PageCommand);
					Controls.Add(link);
					Controls.Add(new LiteralControl(" "));
				}
				Controls.Add(new LiteralControl("</div>"));
			}
		}

		private void SortCommand(object sender, CommandEventArgs e)
		{
			string field = (string)e.CommandArgument;
			SortAscending = SortBy == field ? !SortAscending : true;
			SortBy = field;
			UpdateData();
		}

		private void PageCommand(object sender, CommandEventArgs e)
		{
			CurrentPage = int.Parse((string)e.CommandArgument);
			UpdateData();
		}
	}

	/// <summary>A column showing the row's DataField value as text.</summary>
	public class FliplistColumn
	{
		public string DataField;
		public string HeaderText;
		public bool Sortable;
		public bool Filterable;
		public bool Visible = true;
		public TableItemStyle ItemStyle = new TableItemStyle();
		internal Fliplist List;

		public FliplistColumn(string field, string header)
		{
			DataField = field;
			HeaderText = header;
		}

		protected string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		protected object Value(DataRowView row)
		{
			return Field(row, DataField);
		}

		/// <summary>The row's value of field; null where the list's data has no such column.</summary>
		internal static object Field(DataRowView row, string field)
		{
			return row.DataView.Table.Columns.Contains(field) ? row[field] : null;
		}

		public virtual void FillCell(TableCell cell, DataRowView row, int index)
		{
			object v = Value(row);
			cell.Text = v == null ? "" : HttpUtility.HtmlEncode(v.ToString());
		}
	}

	/// <summary>A boolean column shown as on or off, with the tooltips given.</summary>
	public class StatusColumn : FliplistColumn
	{
		public string StatusOnToolTip;
		public string StatusOffToolTip;

		public StatusColumn(string field, string header) : base(field, header)
		{
		}

		public override void FillCell(TableCell cell, DataRowView row, int index)
		{
			object v = Value(row);
			bool on = v is bool && (bool)v;
			cell.CssClass = on ? "status-on" : "status-off";
			cell.ToolTip = on ? StatusOnToolTip : StatusOffToolTip;
			cell.Text = HttpUtility.HtmlEncode(on ? StatusOnToolTip : StatusOffToolTip);
		}
	}

	/// <summary>The row's DataField value as a link to DataNavigateUrlFormatString with DataNavigateUrlField's value in {0} (URL-encoded unless EncodeUrl is false).</summary>
	public class HLinkColumn : FliplistColumn
	{
		public string DataNavigateUrlField;
		public string DataNavigateUrlFormatString = "{0}";
		public bool EncodeUrl = true;

		public HLinkColumn(string field, string header) : base(field, header)
		{
		}

		public override void FillCell(TableCell cell, DataRowView row, int index)
		{
			HyperLink link = new HyperLink();
			object v = Value(row);
			link.Text = v == null ? "" : HttpUtility.HtmlEncode(v.ToString());
			object u = DataNavigateUrlField == null ? v : Field(row, DataNavigateUrlField);
			string url = u == null ? "" : u.ToString();
			link.NavigateUrl = String.Format(DataNavigateUrlFormatString, EncodeUrl ? HttpUtility.UrlEncode(url) : url);
			cell.Controls.Add(link);
		}
	}

	/// <summary>A column whose value is a control (a MinonexIconsList), or text.</summary>
	public class IconsColumn : FliplistColumn
	{
		public IconsColumn(string field, string header) : base(field, header)
		{
		}

		public override void FillCell(TableCell cell, DataRowView row, int index)
		{
			object v = Value(row);
			if (v is Control) cell.Controls.Add((Control)v);
			else base.FillCell(cell, row, index);
		}
	}

	public enum ActionType
	{
		Overview, Edit, Remove, BooleanStatus, POSTBACK, OPTIONAL, EDIT = Edit, REMOVE = Remove
	}

	/// <summary>
	/// A command on a row, posted back: its CommandName is the type's name in lower case (overview,
	/// edit, remove), its argument the value of the ActionsColumn's field (that object). With an enable field the
	/// action is offered only where that boolean column is true. BooleanStatus switches between
	/// two commands by the status column: "suspendresume?suspend" where it is true,
	/// "suspendresume?resume" where it is false.
	/// </summary>
	public class Action
	{
		public static Action Overview { get { return new Action(ActionType.Overview); } }

		public ActionType Type;
		public string EnableField;
		public string StatusField;
		public string Text;
		public string OffText;

		public Action(ActionType type)
		{
			Type = type;
			Text = GlobalStrings.GetString("MSGID_" + type.ToString().ToUpper());
		}

		/// <summary>confirmation: whether the click is to be confirmed first (the list asks for none).</summary>
		public Action(ActionType type, bool confirmation) : this(type)
		{
		}

		public Action(string enableField, ActionType type) : this(type)
		{
			EnableField = enableField;
		}

		public Action(string enableField, string statusField, ActionType type, string onText, string offText) : this(enableField, type)
		{
			StatusField = statusField;
			Text = onText;
			OffText = offText;
		}

		internal virtual Control Create(DataRowView row, string argument, ActionsColumn column)
		{
			if (EnableField != null && !(FliplistColumn.Field(row, EnableField) is bool && (bool)row[EnableField]))
				return null;
			Button button = new Button();
			button.CommandArgument = argument;
			if (Type == ActionType.BooleanStatus)
			{
				bool on = row[StatusField] is bool && (bool)row[StatusField];
				button.CommandName = on ? "suspendresume?suspend" : "suspendresume?resume";
				button.Text = HttpUtility.HtmlEncode(on ? Text : OffText);
			}
			else
			{
				button.CommandName = Type.ToString().ToLower();
				button.Text = HttpUtility.HtmlEncode(Text);
			}
			// The command's argument is the row's value itself (as the list has it now) where it is still the one written,
			// unless the value is a plain one (a number, a string): then it is its text, as a button's argument is.
			object value = row[column.DataField];
			button.Command += delegate(object sender, CommandEventArgs e)
			{
				column.OnCommand(sender, new CommandEventArgs(e.CommandName, value != null && !(value is IConvertible) && value.ToString() == (string)e.CommandArgument ? value : e.CommandArgument));
			};
			return button;
		}
	}

	/// <summary>A link on a row: its URL is the format with the ActionsColumn's value in {0} (URL-encoded unless encode is false).</summary>
	public class ActionLink : Action
	{
		public string Name;
		public string NavigateUrl;
		public string TargetFrame;
		private bool _encode = true;

		public ActionLink(string name, string text, string urlFormat) : this(name, text, urlFormat, true)
		{
		}

		public ActionLink(string name, string text, string urlFormat, bool encode) : base(ActionType.Overview)
		{
			Name = name;
			Text = text;
			NavigateUrl = urlFormat;
			_encode = encode;
		}

		/// <summary>A link of the type's text to the URL format.</summary>
		public ActionLink(ActionType type, string urlFormat) : base(type)
		{
			NavigateUrl = urlFormat;
		}

		public void Init(string name, string text)
		{
			Name = name;
			Text = text;
		}

		/// <summary>The link's URL for the row: NavigateUrl with the value in {0}.</summary>
		public virtual string RenderJavascriptValue(Control commandHandler, string val, DataRowView datarowview)
		{
			return String.Format(NavigateUrl, _encode ? HttpUtility.UrlEncode(val) : val);
		}

		internal override Control Create(DataRowView row, string argument, ActionsColumn column)
		{
			HyperLink link = new HyperLink();
			link.Text = HttpUtility.HtmlEncode(Text);
			link.NavigateUrl = RenderJavascriptValue(column.List, argument, row);
			if (TargetFrame != null) link.Target = TargetFrame;
			return link;
		}
	}

	/// <summary>The actions of an ActionsColumn; `Actions += action` adds one.</summary>
	public class ActionCollection : CollectionBase
	{
		public static ActionCollection operator +(ActionCollection actions, Action action)
		{
			actions.List.Add(action);
			return actions;
		}
	}

	/// <summary>The row's actions, each given the value of DataField; their commands raise Command.</summary>
	public class ActionsColumn : FliplistColumn
	{
		public ActionCollection Actions = new ActionCollection();
		public event CommandEventHandler Command;

		public ActionsColumn(string field, string header) : base(field, header)
		{
		}

		public ActionsColumn(string field) : this(field, "")
		{
		}

		internal void OnCommand(object sender, CommandEventArgs e)
		{
			if (Command != null) Command(sender, e);
		}

		public override void FillCell(TableCell cell, DataRowView row, int index)
		{
			object v = Value(row);
			int n = 0;
			foreach (Action action in Actions)
			{
				Control c = action.Create(row, v == null ? "" : v.ToString(), this);
				if (c == null) continue;
				c.ID = DataField + "_" + index + "_" + n++;
				cell.Controls.Add(c);
				cell.Controls.Add(new LiteralControl(" "));
			}
		}
	}
}
