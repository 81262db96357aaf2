/*
 * Lists the available skins on a user admin page, and each row offers links to apply the skin or
 * to preview it. RenderForm creates a SkinList, binds it to the page's SkinListData source, wraps
 * the list in a Panel and adds that Panel to the page HTML. SkinListData fetches the skin table
 * from the current provisioning engine whenever the list asks for data. Both row actions are links
 * to uaApplySkin.aspx that carry a per-row value and a settings constant.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.CP.useradmin.Skins
{
	/// <summary>
	/// Summary description for skinlist.aspx.
	/// </summary>
	public class UASkinList : Minonex.CP.useradmin.UserAdminPage
	{
		/// <summary>
		/// Created together with the page, and RenderForm binds this same instance to each new
		/// list.
		/// </summary>
		SkinListData m_skinlistdata = new SkinListData();
		private SkinList m_skinlist;
		private Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
		private System.Web.UI.WebControls.WebControl _totalContainer;
	
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		public override void RenderForm()
		{
			this.m_skinlist = new SkinList();		
			Minonex.Lib.UI.ToolbarLink toollink = new Minonex.Lib.UI.ToolbarLink();
			this.m_skinlist.DataSource = m_skinlistdata; 
			this.HelpId = "appliance_skins";
		
			this.m_skinlist.Command += new System.Web.UI.WebControls.CommandEventHandler(this.List_Action_Handler);
			System.Web.UI.WebControls.Panel container;
			container = new System.Web.UI.WebControls.Panel();
			_totalContainer = container;
			
			container.Controls.Add(this.m_skinlist);
			html.Add(_totalContainer);      
			SetHtml(html);
			}


	
		void List_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{		
		
		}

		#region classes
		internal class SkinList : Minonex.Lib.UI.Fliplist.Fliplist
		{
			protected override void OnInit(EventArgs e) 
			{
				base.OnInit(e);
				this.ID = "SkinList";
				this.Title = _("MSGID_12459150");
				
				Minonex.Lib.UI.Fliplist.ActionsColumn cmdcol = new Minonex.Lib.UI.Fliplist.ActionsColumn("ID");
				// The {0} placeholder takes a per-row value. The two links differ only in the
				// settings constant, SKIN_CONFIG_CURRENT here and SKIN_CONFIG_PREVIEW below.
				Minonex.Lib.UI.Fliplist.ActionLink applyLink = new Minonex.Lib.UI.Fliplist.ActionLink(Minonex.Lib.UI.Fliplist.ActionType.OPTIONAL, "uaApplySkin.aspx?ID={0}&settings=" + Minonex.WVH.Constants.SKIN_CONFIG_CURRENT);
				applyLink.Init("apply", _("MSGID_FDEE50D"));
				cmdcol.Actions += applyLink;

				// The variable is reused, because the first link is already held in
				// cmdcol.Actions.
				applyLink = new Minonex.Lib.UI.Fliplist.ActionLink(Minonex.Lib.UI.Fliplist.ActionType.OPTIONAL, "uaApplySkin.aspx?ID={0}&settings=" + Minonex.WVH.Constants.SKIN_CONFIG_PREVIEW);
				applyLink.Init("Preview", _("MSGID_2BE125B1"));
				cmdcol.Actions += applyLink;

				cmdcol.Command += new System.Web.UI.WebControls.CommandEventHandler(this.ParentCommandHandler);

				AddColumn(cmdcol);
				// The skin name is the only data column, and it sits after the actions column
				// because columns appear in the order they are added.
				AddColumn("SkinName", _("MSGID_22864050"), true, false, false);
			}
		}
		#endregion

		#region Skinlist
		internal class SkinListData : Minonex.Lib.DataSource
		{

			protected override System.Data.DataView GetData()
			{
				IProvEngineConn pconn = ConnectionManager.CurrentProvEngine();
				// The engine is called with a null argument, and the table's DefaultView is
				// returned as the list's view of every row it sent back.
				System.Data.DataTable skins_data = ((IProvEngine)pconn).GetSkinsListConfig(null);
				return skins_data.DefaultView;
			}
		}
	
		#endregion

	}
}
