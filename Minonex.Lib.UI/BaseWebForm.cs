using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>
	/// Base of every CP page. The page builds its content in RenderForm() and hands it to SetHtml();
	/// CreateChildControls then lays out the document: head (title, CSS files), one server form
	/// holding the content. Error and status messages set by the page are shown by the
	/// BackendMsgSummary controls it holds.
	/// </summary>
	public class BaseWebForm : Page, IGlobalization
	{
		public const string SessionErrorKey = "Minonex.Lib.UI.SessionErrorMessage";

		public string BrowserTitle = "";
		public ArrayList CssFiles = new ArrayList();

		private Html _html;
		private ArrayList _errors = new ArrayList();
		private ArrayList _status = new ArrayList();

		public ArrayList ErrorMessages { get { return _errors; } }
		public ArrayList StatusMessages { get { return _status; } }

		public virtual void RenderForm()
		{
		}

		public virtual void SetHtml(Html html)
		{
			_html = html;
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>The application's virtual path without a trailing slash ("" at the site root).</summary>
		public string GetApplicationPath()
		{
			string path = HttpContext.Current.Request.ApplicationPath;
			return path.EndsWith("/") ? path.Substring(0, path.Length - 1) : path;
		}

		public virtual void SetErrorMessage(string msg)
		{
			_errors.Add(msg);
		}

		public virtual void SetErrorMessage(Exception exc)
		{
			SetErrorMessage(exc.Message, exc);
		}

		public virtual void SetErrorMessage(string msg, Exception exc)
		{
			_errors.Add(exc == null || exc.Message == msg ? msg : msg + ": " + exc.Message);
		}

		/// <summary>Keeps the message in the session for the next page that shows messages.</summary>
		public virtual void SetSessionErrorMessage(string msg, Exception exc)
		{
			Session[SessionErrorKey] = exc == null ? msg : msg + ": " + exc.Message;
		}

		private Hashtable _cache;

		/// <summary>Keeps a value for this page across its post-backs (in the session, by page path); opening the page anew begins it empty.</summary>
		public void AddToCache(string key, object value)
		{
			PageCache[key] = value;
		}

		public object GetFromCache(string key)
		{
			return PageCache[key];
		}

		private Hashtable PageCache
		{
			get
			{
				if (_cache == null)
				{
					string key = Request.FilePath + "#cache";
					_cache = IsPostBack ? Session[key] as Hashtable : null;
					if (_cache == null) Session[key] = _cache = new Hashtable();
				}
				return _cache;
			}
		}

		/// <summary>Where the page goes back to: the ReturnUrl query value, else the page it was opened from.</summary>
		public string ReturnUrl
		{
			get
			{
				if (Request.QueryString["ReturnUrl"] != null) return Request.QueryString["ReturnUrl"];
				if (ViewState["ReturnUrl"] == null)
					ViewState["ReturnUrl"] = Request.UrlReferrer == null ? GetApplicationPath() + "/" : Request.UrlReferrer.PathAndQuery;
				return (string)ViewState["ReturnUrl"];
			}
		}

		public virtual void SetStatusMessage(string msg)
		{
			_status.Add(msg);
		}

		private static int _requestCount, _sessionCount;
		private int _requestID;

		/// <summary>This request's number in the process (from 1), as the trace shows it.</summary>
		public int RequestID
		{
			get
			{
				if (_requestID == 0) _requestID = System.Threading.Interlocked.Increment(ref _requestCount);
				return _requestID;
			}
		}

		/// <summary>The session's number in the process (from 1, given on its first request that asks), as the trace shows it; 0 without a session.</summary>
		public int SessionID
		{
			get
			{
				if (Context.Session == null) return 0;
				if (Session["Minonex.Lib.UI.SessionID"] == null) Session["Minonex.Lib.UI.SessionID"] = System.Threading.Interlocked.Increment(ref _sessionCount);
				return (int)Session["Minonex.Lib.UI.SessionID"];
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			// A message kept by SetSessionErrorMessage on an earlier request is shown once.
			if (Session != null && Session[SessionErrorKey] != null)
			{
				_errors.Add(Session[SessionErrorKey]);
				Session.Remove(SessionErrorKey);
			}
			base.OnLoad(e);
		}

		protected override void CreateChildControls()
		{
			RenderForm();

			HtmlForm form = null;
			foreach (Control c in Controls)
			{
				if (c is HtmlForm) form = (HtmlForm)c;
			}
			System.Text.StringBuilder head = new System.Text.StringBuilder();
			head.Append("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>");
			head.Append(HttpUtility.HtmlEncode(BrowserTitle));
			head.Append("</title>\n");
			foreach (string css in CssFiles)
			{
				head.AppendFormat("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\">\n", HttpUtility.HtmlAttributeEncode(css));
			}
			head.Append("</head>\n<body>\n");
			if (form == null)
			{
				form = new HtmlForm();
				form.ID = "form1";
				// A page reached by Server.Transfer posts back to itself, in the same folder.
				if (Request.CurrentExecutionFilePath != Request.FilePath)
					form.Action = VirtualPathUtility.GetFileName(Request.CurrentExecutionFilePath);
				Controls.Add(new LiteralControl(head.ToString()));
				Controls.Add(form);
				Controls.Add(new LiteralControl("\n</body></html>\n"));
			}
			else
			{
				Controls.AddAt(0, new LiteralControl(head.ToString()));
			}
			if (_html != null)
			{
				foreach (Control c in _html.RenderToControls())
				{
					form.Controls.Add(c);
				}
			}
		}
	}

	/// <summary>Page content built in code: a sequence of markup strings and controls.</summary>
	public class Html
	{
		private ArrayList _items = new ArrayList();

		public void Add(string markup)
		{
			_items.Add(markup);
		}

		public void Add(Control control)
		{
			_items.Add(control);
		}

		public void Add(Html html)
		{
			_items.AddRange(html._items);
		}

		public void Add(object item)
		{
			if (item is Html) Add((Html)item);
			else if (item is Control) _items.Add(item);
			else if (item != null) _items.Add(item.ToString());
		}

		internal void Insert(int index, string markup)
		{
			_items.Insert(index, markup);
		}

		public static Html operator +(Html html, object item)
		{
			html.Add(item);
			return html;
		}

		/// <summary>Adjacent markup strings become one LiteralControl; controls are returned as they are.</summary>
		public ICollection RenderToControls()
		{
			ArrayList controls = new ArrayList();
			System.Text.StringBuilder text = null;
			foreach (object item in _items)
			{
				if (item is string)
				{
					if (text == null) text = new System.Text.StringBuilder();
					text.Append((string)item);
				}
				else
				{
					if (text != null) controls.Add(new LiteralControl(text.ToString()));
					text = null;
					controls.Add(item);
				}
			}
			if (text != null) controls.Add(new LiteralControl(text.ToString()));
			return controls;
		}
	}

	public class HtmlUtil
	{
		public static string UrlEncode(string s)
		{
			return HttpUtility.UrlEncode(s);
		}

		public static string Encode(string s)
		{
			return HttpUtility.HtmlEncode(s);
		}

		public static Control Br()
		{
			return Br(1);
		}

		public static Control Br(int count)
		{
			return new LiteralControl(Repeat("<br>", count));
		}

		public static Control nbsp()
		{
			return nbsp(1);
		}

		public static Control nbsp(int count)
		{
			return new LiteralControl(Repeat("&nbsp;", count));
		}

		/// <summary>Centres the whole content of html.</summary>
		public static void Center(Html html)
		{
			html.Insert(0, "<center>");
			html.Add("</center>");
		}

		private static string Repeat(string s, int count)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < count; i++) sb.Append(s);
			return sb.ToString();
		}
	}

	/// <summary>A label whose text is HTML-encoded when rendered.</summary>
	public class EncLabel : Label
	{
		public EncLabel()
		{
		}

		public EncLabel(string text)
		{
			Text = text;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write(HttpUtility.HtmlEncode(Text));
		}
	}

	public class SpacerVertical : LiteralControl
	{
		public SpacerVertical() : base("<div class=\"spacer-vertical\" style=\"height:8px\"></div>")
		{
		}
	}

	/// <summary>Shows the error and status messages the page (a BaseWebForm) collected.</summary>
	public class BackendMsgSummary : WebControl
	{
		private System.Web.UI.WebControls.Table _table = new System.Web.UI.WebControls.Table();

		public BackendMsgSummary()
		{
		}

		public BackendMsgSummary(Unit width)
		{
			_table.Width = width;
		}

		public System.Web.UI.WebControls.Table Table
		{
			get { return _table; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			BaseWebForm page = Page as BaseWebForm;
			if (page == null || page.ErrorMessages.Count + page.StatusMessages.Count == 0)
				return;
			_table.ID = ID;
			AddRows(page.ErrorMessages, "error-message");
			AddRows(page.StatusMessages, "status-message");
			_table.RenderControl(writer);
		}

		private void AddRows(ArrayList messages, string cssClass)
		{
			foreach (object msg in messages)
			{
				TableRow row = new TableRow();
				TableCell cell = new TableCell();
				cell.CssClass = cssClass;
				cell.Text = HttpUtility.HtmlEncode(msg.ToString());
				row.Cells.Add(cell);
				_table.Rows.Add(row);
			}
		}
	}

	/// <summary>A toolbar of links shown above (Top) or below the page content.</summary>
	public class IEToolbar : WebControl, IGlobalization
	{
		public enum Position { Left, Top }

		public Position MenuPosition = Position.Top;
		public bool NeedSeparator;
		/// <summary>Raised by the items added with AddItem(text, command).</summary>
		public event CommandEventHandler ToolbarCommand;

		public IEToolbar()
		{
		}

		public IEToolbar(Position position)
		{
			MenuPosition = position;
		}

		/// <summary>An item that posts back and raises ToolbarCommand with the command name.</summary>
		public void AddItem(string text, string command)
		{
			Button button = new Button();
			button.Text = HttpUtility.HtmlEncode(text);
			button.CommandName = command;
			button.ID = "tb_" + command;
			button.CssClass = "toolbar-item";
			button.Command += delegate(object sender, CommandEventArgs e) { if (ToolbarCommand != null) ToolbarCommand(this, e); };
			if (NeedSeparator && Controls.Count > 0) Controls.Add(new LiteralControl("| "));
			Controls.Add(button);
			Controls.Add(new LiteralControl(" "));
		}

		public void AddItem(string text, string url, string id)
		{
			HyperLink link = new HyperLink();
			link.Text = HttpUtility.HtmlEncode(text);
			link.NavigateUrl = url;
			link.ID = id;
			link.CssClass = "toolbar-item";
			Controls.Add(link);
			Controls.Add(new LiteralControl(" "));
		}

		/// <summary>The page the toolbar is on (its messages show there).</summary>
		public new BaseWebForm Page
		{
			get { return base.Page as BaseWebForm; }
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"toolbar\">");
			RenderChildren(writer);
			writer.Write("</div>");
		}
	}

	public class HelpAnchor : HtmlAnchor
	{
	}

	public interface IContextHelp
	{
		HelpAnchor getAnchor();
	}

	/// <summary>
	/// Link to the online help page of a help id, in the help folder of the admin level:
	/// {app}/help/{resadmin|ispadmin|siteadmin|useradmin}/{id}.htm.
	/// </summary>
	public class ContextHelp : IContextHelp
	{
		private string _id;
		private bool _resAdmin;

		public ContextHelp(string id) : this(id, false)
		{
		}

		public ContextHelp(string id, bool resAdmin)
		{
			_id = id;
			_resAdmin = resAdmin;
		}

		public HelpAnchor getAnchor()
		{
			HttpRequest request = HttpContext.Current.Request;
			string app = request.ApplicationPath.TrimEnd('/');
			string folder = "ispadmin";
			if (_resAdmin)
				folder = "resadmin";
			else
			{
				string rest = request.FilePath.Substring(app.Length).TrimStart('/');
				if (rest.StartsWith("siteadmin")) folder = "siteadmin";
				else if (rest.StartsWith("useradmin")) folder = "useradmin";
			}
			HelpAnchor anchor = new HelpAnchor();
			anchor.HRef = app + "/help/" + folder + "/" + _id + ".htm";
			anchor.Target = "_blank";
			anchor.InnerText = GlobalStrings.GetString("MSGID_HELP");
			anchor.Attributes["class"] = "help-link";
			return anchor;
		}
	}

	public class HelpSystem : ContextHelp
	{
		public HelpSystem(string id) : base(id)
		{
		}

		public HelpSystem(string id, bool resAdmin) : base(id, resAdmin)
		{
		}
	}
}
