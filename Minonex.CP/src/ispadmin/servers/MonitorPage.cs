/*
 * Abstract base for server monitoring pages. RenderForm places a left-positioned MonitorToolbar as
 * the dive-in toolbar, lets the subclass fill the page through RenderCanvas, and then sets that
 * Html as the page content.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP;


namespace Minonex.CP.ispadmin.servers
{
	/// <summary>
	/// Summary description for MonitorPage.
	/// </summary>
	public abstract class MonitorPage : ISPAdminPage
	{
		protected MonitorToolbar toolbar;

		protected abstract void RenderCanvas(ref Html html);
		
		public override void RenderForm()
		{
			Html html = new Html();
			
			toolbar = new MonitorToolbar (IEToolbar.Position.Left);
			base.SetDiveInToolbar (toolbar);
			
			RenderCanvas (ref html);

			this.SetHtml( html );
		}
	}
}
