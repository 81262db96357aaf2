// Missing Minonex.CP base pages and lists of 002's usage, capacity and IP pages.
using System;
using System.Data;
using System.Web.UI.WebControls;
using Minonex.CP.ispadmin;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.usage
{
	/// <summary>A usage report page: RenderCanvas adds its content to the page's Html.</summary>
	public abstract class UsagePage : ISPAdminPage
	{
		protected abstract void RenderCanvas(ref Html html);

		public override void RenderForm()
		{
			Html html = new Html();
			RenderCanvas(ref html);
			SetHtml(html);
		}
	}
}

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>The sites (GetSiteDataList): display name, name, role id and the services each has.</summary>
	public class SitesListData : DBDataSource
	{
		protected override DataView GetData(SearchObject search)
		{
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			SiteDataList list = conn.GetSiteDataList(search);
			DataTable table = new DataTable("sites");
			table.Columns.Add("displayname", typeof(string));
			table.Columns.Add("name", typeof(string));
			table.Columns.Add("roleid", typeof(int));
			table.Columns.Add("services", typeof(object));
			foreach (SiteData site in list.sites == null ? new SiteData[0] : list.sites)
			{
				MinonexIconsList icons = new MinonexIconsList();
				foreach (VirtualServiceInfo vs in conn.GetSiteInfo(site.OUID).Services)
					icons += new MinonexIcon(Globals.ImagePath + "/blank.gif", _(vs.VirtualService.ServiceName));
				table.Rows.Add(site.DisplayName, site.Name, site.RoleID, icons);
			}
			itemCount = list.totalCount;
			return table.DefaultView;
		}
	}
}

namespace Minonex.CP.ispadmin.rm.capacity
{
	/// <summary>A page about one capacity: the query's CapacityID, else the login data's "CapacityID".</summary>
	public abstract class CapacityPage : ISPAdminPage
	{
		protected override void OnInit(EventArgs e)
		{
			if (Request.QueryString["CapacityID"] != null)
				Globals.LoginLevelData["CapacityID"] = int.Parse(Request.QueryString["CapacityID"]);
			base.OnInit(e);
		}

		protected int CapacityID
		{
			get { return Convert.ToInt32(Globals.LoginLevelData["CapacityID"]); }
		}

		public abstract void RenderCanvas(ref Html html);

		public override void RenderForm()
		{
			Html html = new Html();
			try
			{
				RenderCanvas(ref html);
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
			}
			SetHtml(html);
		}
	}

	/// <summary>The allocations of a capacity: who holds it, from which pool, its quotas; an overview action on each.</summary>
	public class CapacityAllocationFliplist : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			ID = "allocations";
			Title = _("MSGID_CAPACITY_ALLOCATIONS");
			AddColumn("role", _("MSGID_779"));
			AddColumn("pool", _("MSGID_POOL"));
			AddColumn("quotas", _("MSGID_QUOTA"));
			ActionsColumn actions = new ActionsColumn("id", _("MSGID_892"));
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Overview);
			actions.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actions);
			base.OnInit(e);
		}
	}

	/// <summary>The engine's allocations of one capacity (GetCapacityAllocations).</summary>
	public class CapacityAllocationDataSource : DBDataSource
	{
		private long _capacityID;

		public CapacityAllocationDataSource(long capacityID)
		{
			_capacityID = capacityID;
		}

		protected override DataView GetData(SearchObject search)
		{
			CapacityData capacity = new CapacityData();
			capacity.id = _capacityID;
			CapacityDataList list = ConnectionManager.CurrentProvEngine().GetCapacityAllocations(capacity);
			DataTable table = new DataTable("allocations");
			table.Columns.Add("id", typeof(long));
			table.Columns.Add("role", typeof(string));
			table.Columns.Add("pool", typeof(string));
			table.Columns.Add("quotas", typeof(string));
			foreach (CapacityData c in list.items == null ? new CapacityData[0] : list.items)
			{
				System.Text.StringBuilder quotas = new System.Text.StringBuilder();
				foreach (QuotaData q in c.quotas == null ? new QuotaData[0] : c.quotas)
					quotas.Append((quotas.Length > 0 ? ", " : "") + _(q.quotaTypeData != null && q.quotaTypeData.name != null ? q.quotaTypeData.name : q.quotaTypeId) + " " + (q.isFinite ? q.limit.ToString() : _("MSGID_UNLIMITED")));
				table.Rows.Add(c.id, c.roleData == null ? "" : c.roleData.name, c.pool == null ? "" : c.pool.name, quotas.ToString());
			}
			itemCount = list.totalCount;
			return table.DefaultView;
		}
	}
}

namespace Minonex.CP.ispadmin.ip_manager
{
	/// <summary>
	/// A page about one IP scope: the query's scopeid, else the login data's "scopeid";
	/// RenderCanvas draws it, InitializePageData fills it on the first request.
	/// </summary>
	public abstract class ScopeBasePage : ISPAdminPage
	{
		protected int scopeid;
		private ScopeInfo _scopeInfo;

		protected override void OnInit(EventArgs e)
		{
			if (Request.QueryString["scopeid"] != null)
				Globals.LoginLevelData["scopeid"] = int.Parse(Request.QueryString["scopeid"]);
			scopeid = (int)Globals.LoginLevelData["scopeid"];
			Load += new EventHandler(ScopePage_Load);
			base.OnInit(e);
		}

		private void ScopePage_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				EnsureChildControls();
				if (_scopeInfo != null) InitializePageData();
			}
		}

		protected ScopeInfo ScopeInfo
		{
			get
			{
				if (_scopeInfo == null) _scopeInfo = ProvEngine.GetScopeInfoArray(new ScopeKey(scopeid))[0];
				return _scopeInfo;
			}
		}

		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch (Exception ex)
			{
				_scopeInfo = null;
				SetErrorMessage(ex);
				SetHtml(new Html());
			}
		}

		protected abstract void RenderCanvas();

		protected virtual void InitializePageData()
		{
		}
	}

	/// <summary>IP numbers between the control panel's order (first byte lowest) and the database's (network order).</summary>
	public class IPConvert
	{
		public static long RealToDBOrder(long ip)
		{
			return ((ip >> 24) & 255) | (((ip >> 16) & 255) << 8) | (((ip >> 8) & 255) << 16) | ((ip & 255) << 24);
		}
	}
}
