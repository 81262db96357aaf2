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

	/// <summary>A link of a toolbar or a list's global actions.</summary>
	public class ToolbarLink : HyperLink
	{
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
