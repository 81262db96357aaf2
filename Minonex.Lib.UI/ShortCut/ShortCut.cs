/*
 * Lays out shortcut links as a titled div holding one table per section, with one row per group
 * showing an optional icon, a bold title and a description, followed by the group's shortcuts,
 * each after a line break. The tree of sections, groups and shortcuts is filled through public
 * ArrayList fields and is read only when child controls are created.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.ShortCut
{
	/// <summary>Shortcuts under a title: sections of groups (an icon and a title) of links.</summary>
	public class ShortCutTable : WebControl, INamingContainer, IGlobalization
	{
		public string Title;
		/// <summary>
		/// Must hold only ShortCutSection objects, because the foreach in CreateChildControls casts
		/// each item and throws on any other type. The same holds for Groups and ShortCuts.
		/// </summary>
		public ArrayList Sections = new ArrayList();

		public ShortCutTable() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "shortcuts";
		}

		public string _(string str)
		{
			// GlobalStrings.GetString returns its id unchanged, so _("MSGID_X") yields "MSGID_X".
			return GlobalStrings.GetString(str);
		}

		protected override void CreateChildControls()
		{
			// Clearing first keeps a repeated call from adding the markup twice.
			Controls.Clear();
			if (Title != null) Controls.Add(new LiteralControl("<div class=\"shortcuts-title\">" + HttpUtility.HtmlEncode(Title) + "</div>"));
			foreach (ShortCutSection section in Sections)
			{
				Controls.Add(new LiteralControl("<table class=\"shortcuts-section\">"));
				if (section.Title != null) Controls.Add(new LiteralControl("<tr><th colspan=\"2\">" + HttpUtility.HtmlEncode(section.Title) + "</th></tr>"));
				foreach (ShortCutGroup group in section.Groups)
				{
					Controls.Add(new LiteralControl("<tr><td>" + (group.IconUrl == null ? "" : "<img src=\"" + HttpUtility.HtmlAttributeEncode(group.IconUrl) + "\" alt=\"\">")
						+ "</td><td><b>" + HttpUtility.HtmlEncode(group.Title) + "</b>"
						+ (group.Description == null ? "" : "<div>" + HttpUtility.HtmlEncode(group.Description) + "</div>")));
					foreach (ShortCut shortCut in group.ShortCuts)
					{
						Controls.Add(new LiteralControl("<br>"));
						// Each shortcut supplies its own control, so a ShortCut subclass changes
						// what is drawn here.
						Controls.Add(shortCut.Render());
					}
					Controls.Add(new LiteralControl("</td></tr>"));
				}
				Controls.Add(new LiteralControl("</table>"));
			}
		}
	}

	public class ShortCutSection
	{
		public string Title;
		public ArrayList Groups = new ArrayList();

		public ShortCutSection(string title)
		{
			Title = title;
		}
	}

	public class ShortCutGroup
	{
		public string IconUrl;
		public string Title;
		public string Description;
		public ArrayList ShortCuts = new ArrayList();

		public ShortCutGroup(string iconUrl, string title, string description)
		{
			IconUrl = iconUrl;
			Title = title;
			Description = description;
		}
	}

	/// <summary>A link with its title; subclasses may draw another control.</summary>
	public class ShortCut
	{
		public string Title;
		public string Url;

		public ShortCut(string title, string url)
		{
			Title = title;
			Url = url;
		}

		public virtual Control Render()
		{
			HyperLink link = new HyperLink();
			// Title is HTML-encoded before it is assigned, so its markup characters render as
			// text.
			link.Text = HttpUtility.HtmlEncode(Title);
			link.NavigateUrl = Url;
			return link;
		}
	}
}
