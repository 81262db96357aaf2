// Missing Minonex.CP list, data source and toolbar of 002's server-status page (servers/monitor).
using System;
using System.Data;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.servers
{
	public enum MonitorDataType
	{
		LAST_STATUS, ALL_LOGS
	}

	/// <summary>The server monitor's toolbar: the page itself, to refresh the figures.</summary>
	public class MonitorToolbar : IEToolbar
	{
		public MonitorToolbar(Position position) : base(position)
		{
			AddItem(_("MSGID_REFRESH"), "monitor.aspx", "refresh");
		}
	}

	/// <summary>Monitor logs: server, monitor, status (up when LogStatus is 0... see MonitorLogDataSource), and the time when DisplayTime is set.</summary>
	public class MonitorLogList : Fliplist
	{
		public bool DisplayTime = true;

		protected override void OnInit(EventArgs e)
		{
			ID = "monitorlogs";
			AddColumn("ServerName", _("MSGID_SERVER"));
			AddColumn("Name", _("MSGID_1035"));
			StatusColumn status = new StatusColumn("Status", _("MSGID_261"));
			status.StatusOnToolTip = _("MSGID_967");
			status.StatusOffToolTip = _("MSGID_1177");
			AddColumn(status);
			if (DisplayTime) AddColumn("LogTime", _("MSGID_TIME"));
			base.OnInit(e);
		}
	}

	/// <summary>
	/// The engine's monitor logs: the last of each server's monitors (GetCurrentServerStatus) or
	/// all (GetServerStatusLogs). A log's status is up when LogStatus is 1.
	/// </summary>
	public class MonitorLogDataSource : DBDataSource
	{
		private MonitorDataType _type;

		public MonitorLogDataSource(MonitorDataType type)
		{
			_type = type;
		}

		protected override DataView GetData(SearchObject search)
		{
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			MonitorLogDataList list = _type == MonitorDataType.LAST_STATUS ? conn.GetCurrentServerStatus(search) : conn.GetServerStatusLogs(search);
			DataTable table = new DataTable("monitorlogs");
			table.Columns.Add("ServerName", typeof(string));
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Status", typeof(bool));
			table.Columns.Add("LogTime", typeof(DateTime));
			foreach (MonitorLogData log in list.monitorlogs == null ? new MonitorLogData[0] : list.monitorlogs)
				table.Rows.Add(log.ServerName, _(log.Name), log.LogStatus == 1, log.LogTime);
			itemCount = list.totalCount;
			return table.DefaultView;
		}
	}
}
