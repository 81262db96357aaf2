using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>A boxed message table: a title row, then one row per AddRow (markup as given); body_cell_class is the cells' attribute text (e.g. "class=error").</summary>
	public class Table : WebControl
	{
		public string Title;
		public string body_cell_class = "";
		private ArrayList _rows = new ArrayList();

		public void AddRow(string markup)
		{
			_rows.Add(markup);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<table class=\"box\">");
			if (Title != null) writer.Write("<tr><th>" + HttpUtility.HtmlEncode(Title) + "</th></tr>");
			foreach (string row in _rows) writer.Write("<tr><td " + body_cell_class + ">" + row + "</td></tr>");
			writer.Write("</table>");
		}
	}

	public enum Severity
	{
		Error, ErrorMessage
	}

	/// <summary>
	/// The text shown for a failure: the message alone (ErrorMessage), or followed by the
	/// exception's message (Error).
	/// </summary>
	public class ErrorHandler
	{
		private Severity _severity;
		private string _message;
		private Exception _exception;

		public ErrorHandler(Severity severity, string message, Exception exception)
		{
			_severity = severity;
			_message = message;
			_exception = exception;
		}

		public string getMessage()
		{
			return _severity == Severity.Error && _exception != null ? _message + ": " + _exception.Message : _message;
		}
	}

	/// <summary>A table of the page's own rows and cells.</summary>
	public class MinonexTable : System.Web.UI.WebControls.Table
	{
	}

	/// <summary>A link of a toolbar or a list's global actions.</summary>
	public class ToolbarLink : HyperLink
	{
		public ToolbarLink() : this("", "")
		{
		}

		public ToolbarLink(string text, string url)
		{
			Text = HttpUtility.HtmlEncode(text);
			NavigateUrl = url;
			CssClass = "toolbar-item";
		}
	}
}

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>An icon with its text as tooltip and alternative text.</summary>
	public class MinonexIcon : System.Web.UI.WebControls.Image
	{
		public MinonexIcon(string url, string text)
		{
			ImageUrl = url;
			AlternateText = text;
			ToolTip = text;
		}
	}

	/// <summary>Icons side by side; `list += icon` adds one.</summary>
	public class MinonexIconsList : WebControl
	{
		public MinonexIconsList() : base(HtmlTextWriterTag.Span)
		{
		}

		public static MinonexIconsList operator +(MinonexIconsList list, MinonexIcon icon)
		{
			list.Controls.Add(icon);
			return list;
		}
	}
}
