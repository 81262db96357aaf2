/*
 * Draws a titled box of icon rows: ControlPanel writes its HTML-encoded title and then the rows
 * made with AddItemRow. Each ControlPanelRow wraps every item in its own cell, either a link
 * around an image and name, or an image button whose Command goes to the given handler.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>A titled box of icon rows; each item is an icon with its name, a link or a command button.</summary>
	public class ControlPanel : WebControl, INamingContainer, IGlobalization
	{
		public string Title;

		public ControlPanel() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "controlpanel";
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public ControlPanelRow AddItemRow()
		{
			ControlPanelRow row = new ControlPanelRow();
			Controls.Add(row);
			return row;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// A null Title writes no title div, while an empty one writes an empty div.
			if (Title != null)
				writer.Write("<div class=\"controlpanel-title\">" + HttpUtility.HtmlEncode(Title) + "</div>");
			base.RenderContents(writer);
		}
	}

	public class ControlPanelRow : WebControl
	{
		public ControlPanelRow() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "controlpanel-row";
		}

		public void AddItem(string name, string icon, string url)
		{
			HyperLink link = new HyperLink();
			link.NavigateUrl = url;
			// The literal is sent as raw markup, so the icon is attribute-encoded and the name
			// HTML-encoded; the alt text is empty because the name is shown under the image.
			link.Controls.Add(new LiteralControl("<img src=\"" + HttpUtility.HtmlAttributeEncode(icon) + "\" alt=\"\"><br>" + HttpUtility.HtmlEncode(name)));
			Add(link);
		}

		public void AddItem(string name, string icon, string id, CommandEventHandler handler)
		{
			ImageButton button = new ImageButton();
			button.ID = id;
			button.ImageUrl = icon;
			button.AlternateText = name;
			// CommandName repeats the id, so one handler shared by several buttons can tell them
			// apart by e.CommandName.
			button.CommandName = id;
			button.Command += handler;
			Add(button);
		}

		private void Add(Control item)
		{
			// Cells are appended in call order, so items appear in the order they were added.
			Panel cell = new Panel();
			cell.CssClass = "controlpanel-item";
			cell.Controls.Add(item);
			Controls.Add(cell);
		}
	}
}
