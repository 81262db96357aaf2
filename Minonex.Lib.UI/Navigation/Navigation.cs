/*
 * Renders three kinds of navigation as HTML: a tab strip over a body that holds the control's
 * children, a one-row table of top-level links, and a left panel built from named groups of links.
 * Each keeps its entries in the order they are added and turns them into markup only when it
 * renders or, for the panel, when Panel is read. Texts are HTML-encoded, and URLs are
 * attribute-encoded or assigned to a HyperLink.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Navigation
{
	/// <summary>A row of tabs over a body; the control's children are rendered in the body.</summary>
	public class TabNavigation : WebControl
	{
		private ArrayList _tabs = new ArrayList();

		public void AddTab(string text, string url, bool isSelected)
		{
			// Each tab is an object[] of text, url and selection flag, and Render casts the slots
			// back in that order.
			_tabs.Add(new object[] { text, url, isSelected });
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<table class=\"tabnavigation\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\"><tr><td class=\"tabs\">");
			foreach (object[] tab in _tabs)
			{
				RenderTab(writer, (string)tab[0], (string)tab[1], (bool)tab[2]);
			}
			writer.Write("</td></tr><tr><td class=\"tabbody\">");
			// Child controls are written inside the tabbody cell after all the tabs, so a page
			// fills the body by adding children to this control.
			RenderChildren(writer);
			writer.Write("</td></tr></table>");
		}

		protected virtual void RenderTab(HtmlTextWriter writer, string text, string url, bool isSelected)
		{
			writer.Write("<a class=\"{0}\" href=\"{1}\">{2}</a> ", isSelected ? "tab-selected" : "tab",
				HttpUtility.HtmlAttributeEncode(url), HttpUtility.HtmlEncode(text));
		}
	}

	/// <summary>The top navigation: one cell per link, then any custom cells.</summary>
	public class TopLevelNavigationBar : System.Web.UI.WebControls.Table
	{
		private TableRow _row = new TableRow();

		public TopLevelNavigationBar()
		{
			CssClass = "topnav";
			CellSpacing = 0;
			CellPadding = 0;
			Rows.Add(_row);
		}

		public void AddLink(string id, string name, string url, bool isSelected, string target)
		{
			TableCell cell = new TableCell();
			cell.CssClass = isSelected ? "topnav-selected" : "topnav-item";
			HyperLink link = new HyperLink();
			// A null or empty id leaves the link without an explicit ID.
			if (id != null && id != "") link.ID = id;
			// The name is HTML-encoded before it is assigned, so markup characters in it show as
			// text.
			link.Text = HttpUtility.HtmlEncode(name);
			link.NavigateUrl = url;
			if (target != null) link.Target = target;
			cell.Controls.Add(link);
			_row.Cells.Add(cell);
		}

		public void AddCustomCell(TableCell cell)
		{
			_row.Cells.Add(cell);
		}
	}
}

namespace Minonex.Lib.UI.Navigation.UltimatePanelBuilder
{
	/// <summary>One titled group of links of the left navigation panel.</summary>
	public class NavGroup
	{
		public string Name;
		public ArrayList Items = new ArrayList();

		public NavGroup(string name)
		{
			Name = name;
		}

		public void AddItem(string text, string url, string target)
		{
			// Items are string[] of text, url and target, and Panel treats a null url as a header
			// line.
			Items.Add(new string[] { text, url, target });
		}

		public void AddHeaderItem(string text)
		{
			Items.Add(new string[] { text, null, null });
		}
	}

	/// <summary>Builds the left navigation panel from groups of links.</summary>
	public class UltimatePanelBuilder
	{
		public string ID;
		public string BaseHyperlinkPath;
		public int Width;
		private string _title;
		private ArrayList _groups = new ArrayList();

		public UltimatePanelBuilder(string title, string jsDir, string imgDir)
		{
			_title = title;
		}

		public void AddGroup(NavGroup group)
		{
			_groups.Add(group);
		}

		/// <summary>Relative links are taken from BaseHyperlinkPath.</summary>
		private string Resolve(string url)
		{
			// Example: with BaseHyperlinkPath "/app/", "users.aspx" becomes "/app/users.aspx",
			// while "/users.aspx" and any url containing a colon, such as one with a scheme
			// prefix, come back unchanged. Every url comes back unchanged when BaseHyperlinkPath
			// is null.
			if (BaseHyperlinkPath == null || url.StartsWith("/") || url.IndexOf(":") >= 0)
				return url;
			return BaseHyperlinkPath.TrimEnd('/') + "/" + url;
		}

		public Control Panel
		{
			get
			{
				// Each read builds a new Panel from the current groups, so a group added later
				// shows on the next read.
				Panel panel = new Panel();
				if (ID != null) panel.ID = ID;
				panel.CssClass = "navpanel";
				if (Width > 0) panel.Width = Unit.Pixel(Width);
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				if (_title != null && _title != "")
					sb.AppendFormat("<div class=\"navpanel-title\">{0}</div>", HttpUtility.HtmlEncode(_title));
				foreach (NavGroup group in _groups)
				{
					// A group with no items writes nothing, not even its title.
					if (group.Items.Count == 0) continue;
					sb.AppendFormat("<div class=\"navgroup\"><div class=\"navgroup-title\">{0}</div><ul>", HttpUtility.HtmlEncode(group.Name));
					foreach (string[] item in group.Items)
					{
						// A null url marks a header item. Otherwise the url goes through Resolve,
						// and a target attribute is written only when the target is non-empty.
						if (item[1] == null)
							sb.AppendFormat("<li class=\"navgroup-header\">{0}</li>", HttpUtility.HtmlEncode(item[0]));
						else
							sb.AppendFormat("<li><a href=\"{0}\"{1}>{2}</a></li>", HttpUtility.HtmlAttributeEncode(Resolve(item[1])),
								item[2] == null || item[2] == "" ? "" : " target=\"" + HttpUtility.HtmlAttributeEncode(item[2]) + "\"",
								HttpUtility.HtmlEncode(item[0]));
					}
					sb.Append("</ul></div>");
				}
				// All the markup goes into one LiteralControl, so the links are plain anchors, not
				// server controls.
				panel.Controls.Add(new LiteralControl(sb.ToString()));
				return panel;
			}
		}
	}
}
