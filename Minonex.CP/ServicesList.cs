// Missing Minonex.CP list of 002's services page (ServiceListForm).
using System;
using System.Data;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.services
{
	/// <summary>
	/// The installed services: status, name, version; actions overview and edit, and, when
	/// commands are allowed, suspend or resume by the service's status.
	/// </summary>
	public class ServicesList : Fliplist
	{
		private bool _allowCommands;

		public ServicesList(bool allowCommands)
		{
			_allowCommands = allowCommands;
		}

		protected override void OnInit(EventArgs e)
		{
			ID = "services";
			Title = _("MSGID_39");
			ShowAlwaysAllItems = true;
			StatusColumn status = new StatusColumn("status", _("MSGID_261"));
			status.StatusOnToolTip = _("MSGID_967");
			status.StatusOffToolTip = _("MSGID_1177");
			AddColumn(status);
			AddColumn("name", _("MSGID_1108"));
			AddColumn("version", _("MSGID_537"));
			ActionsColumn actions = new ActionsColumn("id", _("MSGID_892"));
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Overview);
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Edit);
			if (_allowCommands)
				actions.Actions += new Minonex.Lib.UI.Fliplist.Action(null, "status", ActionType.BooleanStatus, _("MSGID_552"), _("MSGID_EE6B"));
			actions.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actions);
			base.OnInit(e);
		}
	}

	/// <summary>The engine's services (GetServiceInfoList), a page at a time.</summary>
	public class ServiceListData : DataSource
	{
		private ServiceInfo[] _services;

		private ServiceInfo[] Services
		{
			get
			{
				if (_services == null)
				{
					// In the order of their IDs: a post back finds each row (and its buttons) where the page showed it.
					_services = ConnectionManager.CurrentProvEngine().GetServiceInfoList();
					Array.Sort(_services, delegate(ServiceInfo a, ServiceInfo b) { return a.Service.ServiceID.ID.CompareTo(b.Service.ServiceID.ID); });
				}
				return _services;
			}
		}

		public override int ItemCount
		{
			get { return Services.Length; }
		}

		public override DataView GetPage(int page)
		{
			_services = null;
			DataTable table = new DataTable("services");
			table.Columns.Add("id", typeof(int));
			table.Columns.Add("name", typeof(string));
			table.Columns.Add("version", typeof(string));
			table.Columns.Add("status", typeof(bool));
			for (int i = Math.Max(0, page * m_PageSize); i < Services.Length && i < (page + 1) * m_PageSize; i++)
			{
				ServiceData s = Services[i].Service;
				table.Rows.Add(s.ServiceID.ID, _(s.ServiceDisplayName), s.ServiceVersion, s.ServiceStatus);
			}
			return table.DefaultView;
		}
	}
}
