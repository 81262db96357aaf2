/*
 * Builds the page chrome for the control panel. It provides a tab strip whose labels can embed
 * $name$ placeholders filled from login-level data, and two layout frames that create their named
 * panels on demand. Both frames build their panel tree in CreateChildControls. Each panel accessor
 * calls EnsureChildControls first, so the first read of any accessor builds the whole tree once
 * and later reads return the same panels. TwoColumnPageFrame lays these panels out as a
 * full-height table, while BasePageFrame nests them as plain panels inside a wrapper.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.CP.Lib.Pages
{
	internal class DynamicLabelTabNavigation : Minonex.Lib.UI.Navigation.TabNavigation
	{
		protected override void RenderTab(System.Web.UI.HtmlTextWriter writer, string text, string url, bool isSelected)
		{
			// Only the displayed text is rewritten; the url and the selection state pass to the
			// base renderer unchanged.
			base.RenderTab(writer, replaceVars(text), url, isSelected);
		}
		/// <summary>
		/// Replaces each $name$ placeholder with the string stored under name in
		/// Globals.LoginLevelData; a name with no stored value stays as literal $name$ text.
		/// </summary>
		private string replaceVars(string str)
		{
			char x = Convert.ToChar("$");
			int indx,endIndx;
			string tempStr, varContent;
			string tmpLabel = str ;
			ArrayList varNames = new ArrayList() ;
			
			// make a list of all the string which appers between $ and $ for replacement
			// e.g if str = '$var1$ and $var2$' the output is 'var1' and 'var2'
			while(tmpLabel.IndexOf(x)!= -1)
			{
				// The scan cuts tmpLabel just past each closing $, so the next IndexOf finds the
				// following pair. For '$a$ and $b$': indx 0 and endIndx 1 give name 'a' and leave
				// ' and $b$'; then indx 5 and endIndx 1 give name 'b' and leave an empty string,
				// which ends the loop.
				indx = tmpLabel.IndexOf(x);
				tempStr =  (string) tmpLabel.Substring(indx+1) ;
				endIndx =  tempStr.IndexOf(x) ;
				// An opening $ with no closing partner ends the scan, so text after it yields no
				// further names.
				if(endIndx == -1)
					break;
				varNames.Add( tmpLabel.Substring(indx+1,endIndx)) ;
				tmpLabel = tmpLabel.Substring(indx+endIndx+2);
			}
			
			//repleaceing all the var with their respective values e.g. replace '$var1$' with the contents 'login name'
			if( varNames.Count > 0)
			{
				foreach(string var in varNames)
				{
					if ( Globals.LoginLevelData[var] != null)
					{
						varContent = (string) Globals.LoginLevelData[var] ;
						// Replace works on the whole original str, so every occurrence of a
						// placeholder is filled, including repeats of the same name.
						str= str.Replace("$"+var+"$",varContent);
					}
				}
			}
			return str ;
		}
	}

	public class TwoColumnPageFrame : System.Web.UI.WebControls.Table, IBasePageFrame
	{
		private System.Web.UI.WebControls.Panel _banner;
		private System.Web.UI.WebControls.Panel _topnav;
		private System.Web.UI.WebControls.Panel _topnavFiller;
		private System.Web.UI.WebControls.Panel _footer;
		private System.Web.UI.WebControls.Panel _left;
		private System.Web.UI.WebControls.Panel _main;
		private System.Web.UI.WebControls.Panel _login;
		private System.Web.UI.WebControls.Panel _favorites;
		private System.Web.UI.WebControls.Panel _taskboxes;

		/// <summary>
		/// Read only while CreateChildControls runs, so it must be set before any panel accessor is
		/// first read. When false, Left, Login, Favorites and TaskBoxes stay null and the content
		/// cell spans both columns.
		/// </summary>
		public bool ShowLeftColumn = true;

		public TwoColumnPageFrame() : base()
		{
			this.CssClass = "layoutTable";
			this.Width = Unit.Percentage(100);
			this.Height = Unit.Percentage(100);
			CellSpacing = 0;
			CellPadding = 0;
		}
		public System.Web.UI.WebControls.Panel Banner
		{
			get
			{
				EnsureChildControls();
				return _banner;
			}
		}
		public System.Web.UI.WebControls.Panel TopNavigation
		{
			get
			{
				EnsureChildControls();
				return _topnav;
			}
		}
		public System.Web.UI.WebControls.Panel TopNavigationFiller
		{
			get
			{
				EnsureChildControls();
				return _topnavFiller;
			}
		}
		public System.Web.UI.WebControls.Panel Footer
		{
			get
			{
				EnsureChildControls();
				return _footer;
			}
		}

		public System.Web.UI.WebControls.Panel Left
		{
			get
			{
				EnsureChildControls();
				return _left;
			}
		}
		public System.Web.UI.WebControls.Panel Login
		{
			get
			{
				EnsureChildControls();
				return _login;
			}
			
		}
		public System.Web.UI.WebControls.Panel Favorites
		{
			get
			{
				EnsureChildControls();
				return _favorites;
			}
		}
		public System.Web.UI.WebControls.Panel TaskBoxes
		{
			get
			{
				EnsureChildControls();
				return _taskboxes;
			}
			
		}

		/// <summary>
		/// Content and Main return the same panel.
		/// </summary>
		public System.Web.UI.WebControls.Panel Content
		{
			get
			{
				EnsureChildControls();
				return this._main;
			}
		}
		public System.Web.UI.WebControls.Panel Main
		{
			get
			{
				EnsureChildControls();
				return this._main;
			}
		}

		protected override void CreateChildControls()
		{
			TableRow tr;
			TableCell tc;

			tr = new TableRow();
			this.Rows.Add(tr);
			tr.CssClass = "bannerRow";
			tc = new TableCell();
			tr.Cells.Add(tc);
			tc.ColumnSpan = 2;
			tc.CssClass = "bannerCell";
			_banner = CreatePanel(tc, "banner");

			// The navigation row has two cells: the first holds the filler panel and the second
			// holds the topnav panel.
			tr = new TableRow();
			this.Rows.Add(tr);
			tr.CssClass = "topNavRow";
			tc = new TableCell();
			tr.Cells.Add(tc);
			tc.CssClass = "topNavCell";
			_topnavFiller = CreatePanel(tc, "navbar-background");

			tc = new TableCell();
			tr.Cells.Add(tc);
			tc.CssClass = "topNavCell";
			_topnav = CreatePanel(tc, "topnav");

			// CONTENT ROW
			tr = new TableRow();
			this.Rows.Add(tr);
			tr.CssClass = "twoColRow";
			if(ShowLeftColumn)
			{
				tc = new TableCell();
				tr.Cells.Add(tc);
				tc.CssClass = "twoColLeftCell";
				_left = CreatePanel(tc, "sidebar");
				// The login, favorites and task-box panels are stacked inside the sidebar panel in
				// that order; the login panel gets an empty CSS class.
				_login = CreatePanel(_left,"");
				_favorites = CreatePanel(_left,"sidebarWindow-find");
				_taskboxes = CreatePanel(_left,"sidebar-taskboxes");
			}
			tc = new TableCell();
			tr.Cells.Add(tc);
			tc.CssClass = "twoColRightCell";
			if(ShowLeftColumn == false)
			{
				tc.ColumnSpan = 2;
			}
			_main = CreatePanel(tc,"contentArea");

			// FOOTER
			tr = new TableRow();
			this.Rows.Add(tr);
			tr.CssClass = "footerRow";
			tc = new TableCell();
			tr.Cells.Add(tc);
			tc.CssClass = "footerCell";
			tc.ColumnSpan = 2;
			_footer = CreatePanel(tc, "footer");
		}
		/// <summary>
		/// Adds a new panel with the given CSS class as the last child of parent and returns it, so
		/// the order of calls sets the render order.
		/// </summary>
		protected static Panel CreatePanel(WebControl parent, string cssclass)
		{
			Panel p = new Panel();
			p.CssClass = cssclass;
			
			parent.Controls.Add(p);

			return p;
		}
	}

	public class BasePageFrame : System.Web.UI.WebControls.Panel, IBasePageFrame
	{
		private System.Web.UI.WebControls.Panel _outer;
		private System.Web.UI.WebControls.Panel _inner;
		private System.Web.UI.WebControls.Panel _banner;
		private System.Web.UI.WebControls.Panel _topnav;
		private System.Web.UI.WebControls.Panel _footer;

		public BasePageFrame() : base()
		{
			this.CssClass = "wrapper";
		}
		public System.Web.UI.WebControls.Panel Banner
		{
			get
			{
				EnsureChildControls();
				return _banner;
			}
		}
		public System.Web.UI.WebControls.Panel TopNavigation
		{
			get
			{
				EnsureChildControls();
				return _topnav;
			}
		}
		public System.Web.UI.WebControls.Panel Footer
		{
			get
			{
				EnsureChildControls();
				return _footer;
			}
		}

		public System.Web.UI.WebControls.Panel Content
		{
			get
			{
				EnsureChildControls();
				return _inner;
			}
		}

		/// <summary>
		/// The order of these calls is the render order: banner, topnav, the outer panel holding
		/// the content area, then footer.
		/// </summary>
		protected override void CreateChildControls()
		{
			_banner = CreatePanel(this, "banner");
			_topnav = CreatePanel(this, "topnav");
			_outer = CreatePanel(this, "outer");
			_inner = CreatePanel(_outer, "contentArea");
			_footer = CreatePanel(this, "footer");
		}
		protected static Panel CreatePanel(Panel parent, string cssclass)
		{
			Panel p = new Panel();
			p.CssClass = cssclass;
			
			parent.Controls.Add(p);

			return p;
		}
	}
}
