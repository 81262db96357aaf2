// Missing Minonex.CP forms of 002's about page (ispadmin/About.cs).
using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.ispadmin
{
	/// <summary>The product's version: that of cp.dll (the file 015 reads the product version from).</summary>
	public class AboutForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_ABOUT");
			Mode = FormTableMode.Overview;
			Rows.Add(new TextBoxRow("version", _("MSGID_VERSION")));
			base.OnInit(e);
		}

		public void LoadForm()
		{
			Hashtable t = new Hashtable();
			t["version"] = typeof(AboutForm).Assembly.GetName().Version.ToString();
			SetFormProperties(t);
		}
	}

	/// <summary>An installed service's name and version and those of its components; with no service, only its title.</summary>
	public class AboutServiceForm : FormTable
	{
		readonly ServiceInfo service;

		public AboutServiceForm(ServiceInfo service)
		{
			this.service = service;
			HasButtons = false;
		}

		protected override void OnInit(EventArgs e)
		{
			Mode = FormTableMode.Overview;
			if (service != null)
			{
				Title = service.Service.ServiceDisplayName ?? service.Service.ServiceName;
				Rows.Add(new TextBoxRow("version", service.Service.ServiceName));
				foreach (ServiceComponentData c in service.ServiceComponents)
					Rows.Add(new TextBoxRow("c" + c.ServiceComponentID.ID, c.ComponentName));
			}
			base.OnInit(e);
		}

		public void LoadForm()
		{
			if (service == null) return;
			Hashtable t = new Hashtable();
			t["version"] = service.Service.ServiceVersion;
			foreach (ServiceComponentData c in service.ServiceComponents)
				t["c" + c.ServiceComponentID.ID] = c.ComponentVersion;
			SetFormProperties(t);
		}
	}
}
