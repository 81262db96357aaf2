// Missing wizards of 002's pages: SvcWizard (sites/AddServicePage) and ResellerTemplateWizard
// (reseller_plans/edit_reseller_template), on Minonex.Lib.UI.Wizard.
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.CP
{
	/// <summary>
	/// Adds services to a site: step 1 picks among the services the site's reseller sells that
	/// the site lacks, step 2 the components of each (all offered checked). SiteInfo is the site
	/// with the chosen services only, in the default pool, as AsyncSiteAddServices takes them.
	/// </summary>
	public class SvcWizard : Minonex.Lib.UI.Wizard.Wizard
	{
		/// <summary>
		/// Organisation unit key of the site; the Site property fetches the site from the engine on
		/// each access, and nothing is cached between calls.
		/// </summary>
		private int _orgID;
		private CheckBoxList _services;
		/// <summary>
		/// Holds one { ResellerServiceInfo, CheckBoxList } pair for each chosen service, built when
		/// step 2 is created; SiteInfo reads the ticks from these pairs, so it yields services only
		/// after step 2 has been created in the same request.
		/// </summary>
		private ArrayList _componentLists = new ArrayList();

		public SvcWizard(int orgID)
		{
			_orgID = orgID;
		}

		private SiteInfo Site
		{
			get { return ConnectionManager.CurrentProvEngine().GetSiteInfo(new OUKey(_orgID)); }
		}

		/// <summary>The reseller's services the site has not got.</summary>
		private ResellerServiceInfo[] Offered()
		{
			SiteInfo site = Site;
			ArrayList offered = new ArrayList();
			// Services are matched by ServiceName alone, so a site service with the same name
			// counts as already had, whatever its version. Example: the reseller sells mail and
			// web and the site has web, so the result is mail only.
			foreach (ResellerServiceInfo rs in ConnectionManager.CurrentProvEngine().GetResellerInfo(site.Site.ParentOUID).Services)
			{
				bool has = false;
				foreach (VirtualServiceInfo vs in site.Services)
					if (vs.VirtualService.ServiceName == rs.Service.ServiceName) has = true;
				if (!has) offered.Add(rs);
			}
			return (ResellerServiceInfo[])offered.ToArray(typeof(ResellerServiceInfo));
		}

		/// <summary>
		/// Service names ticked in step 1 are kept in view state, so step 2 still knows them on a
		/// later post-back; the list is empty until step 1 is saved. The getter's new empty list is
		/// not stored, so changes count only when they are assigned through the setter.
		/// </summary>
		private ArrayList Chosen
		{
			get { return ViewState["chosen"] == null ? new ArrayList() : (ArrayList)ViewState["chosen"]; }
			set { ViewState["chosen"] = value; }
		}

		protected override int StepCount
		{
			get { return 2; }
		}

		protected override void CreateStep(int step, Control container)
		{
			// Both steps call Offered, so the offered list is worked out again on every request
			// rather than carried between post-backs.
			ResellerServiceInfo[] offered = Offered();
			if (step == 0)
			{
				string[] texts = new string[offered.Length], values = new string[offered.Length];
				bool[] check = new bool[offered.Length];
				for (int i = 0; i < offered.Length; i++)
				{
					texts[i] = _(offered[i].Service.ServiceDisplayName) + " " + offered[i].Service.ServiceVersion;
					values[i] = offered[i].Service.ServiceName;
					// Services chosen earlier are ticked again, so going back to step 1 keeps the
					// earlier choice.
					check[i] = Chosen.Contains(values[i]);
				}
				container.Controls.Add(new LiteralControl("<div>" + _("MSGID_23") + "</div>"));
				_services = CheckBoxes(container, "services", texts, values, check);
				return;
			}
			// The list is cleared first, so rebuilding step 2 within one request does not leave
			// pairs whose controls are no longer on the page.
			_componentLists.Clear();
			foreach (ResellerServiceInfo rs in offered)
			{
				// A chosen service that is no longer offered, for instance because the site has
				// since got it, gets no box list and so is left out of SiteInfo.
				if (!Chosen.Contains(rs.Service.ServiceName)) continue;
				ResellerServiceComponentData[] comps = rs.ServiceComponents;
				string[] texts = new string[comps.Length], values = new string[comps.Length];
				bool[] check = new bool[comps.Length];
				for (int i = 0; i < comps.Length; i++)
				{
					texts[i] = _(comps[i].DisplayName);
					values[i] = comps[i].Name;
					check[i] = true;
				}
				container.Controls.Add(new LiteralControl("<div>" + _(rs.Service.ServiceDisplayName) + "</div>"));
				// The control ID carries the service name, which keeps each service's list
				// distinct, e.g. "comps_mail".
				_componentLists.Add(new object[] { rs, CheckBoxes(container, "comps_" + rs.Service.ServiceName, texts, values, check) });
			}
		}

		protected override void SaveStep(int step)
		{
			// Only step 1 stores anything; step 2's ticks stay in the box lists and are read only
			// when SiteInfo is asked for.
			if (step != 0) return;
			ArrayList chosen = new ArrayList();
			bool[] on = Checked(_services);
			for (int i = 0; i < on.Length; i++)
				if (on[i]) chosen.Add(_services.Items[i].Value);
			Chosen = chosen;
		}

		public SiteInfo SiteInfo
		{
			get
			{
				SiteInfo site = Site;
				ArrayList services = new ArrayList();
				foreach (object[] pair in _componentLists)
				{
					ResellerServiceInfo rs = (ResellerServiceInfo)pair[0];
					bool[] on = Checked((CheckBoxList)pair[1]);
					ArrayList comps = new ArrayList();
					// Tick i maps to rs.ServiceComponents[i] because CreateStep built the boxes in
					// that same order.
					for (int i = 0; i < on.Length; i++)
					{
						if (!on[i]) continue;
						VirtualServiceComponentData c = new VirtualServiceComponentData();
						c.ServiceComponentID = new ServiceComponentKey(rs.ServiceComponents[i].Name, rs.ServiceComponents[i].Version, rs.Service.ServiceName, rs.Service.ServiceVersion);
						c.Status = true;
						c.config = new EDictionary();
						comps.Add(c);
					}
					VirtualServiceData vs = new VirtualServiceData();
					vs.ServiceID = new ServiceKey(rs.Service.ServiceName, rs.Service.ServiceVersion);
					vs.PoolID = WWPGlobals.DefaultPoolID;
					vs.Status = true;
					vs.config = new EDictionary();
					services.Add(new VirtualServiceInfo(vs, (VirtualServiceComponentData[])comps.ToArray(typeof(VirtualServiceComponentData))));
				}
				// The site's own services are replaced by the chosen ones alone, each enabled, in
				// the default pool and with empty configuration.
				site.Services = (VirtualServiceInfo[])services.ToArray(typeof(VirtualServiceInfo));
				return site;
			}
		}
	}
}

namespace Minonex.CP.UI
{
	/// <summary>
	/// Edits a reseller plan: step 1 its name, description and whether it is offered, step 2 the
	/// services it gives (the ISP's services; one newly chosen comes with all its components).
	/// PlanInfo is the plan as edited, for SetResellerTemplateInfo.
	/// </summary>
	public class ResellerTemplateWizard : Minonex.Lib.UI.Wizard.Wizard
	{
		private int _planID;
		private FormTable _details;
		private CheckBoxList _services;

		public ResellerTemplateWizard(int planID)
		{
			_planID = planID;
		}

		/// <summary>The plan being edited, kept between the steps.</summary>
		public PlanDefInfo PlanInfo
		{
			get
			{
				// The plan is read from the engine once, on first use, and then lives serialized
				// in view state. Each get returns a newly deserialized object, so edits count only
				// once they are written back through the setter.
				if (ViewState["plan"] == null)
					ViewState["plan"] = MinonexFormatter.Serialize(ConnectionManager.CurrentProvEngine().GetResellerTemplateInfo(new PlanDefKey(_planID)));
				return (PlanDefInfo)MinonexFormatter.Deserialize((string)ViewState["plan"]);
			}
			set { ViewState["plan"] = MinonexFormatter.Serialize(value); }
		}

		protected override int StepCount
		{
			get { return 2; }
		}

		protected override void CreateStep(int step, Control container)
		{
			PlanDefInfo plan = PlanInfo;
			if (step == 0)
			{
				_details = new FormTable();
				_details.ID = "details";
				_details.HasButtons = false;
				_details.Rows.Add(new TextBoxRow("name", _("MSGID_1035"), FormTableFlags.Required));
				_details.Rows.Add(new TextBoxRow("description", _("MSGID_535")));
				_details.Rows.Add(new CheckBoxRow("enabled", _("MSGID_992")));
				Hashtable t = new Hashtable();
				t["name"] = plan.Plan.Name;
				t["description"] = plan.Plan.Description;
				// These fields are filled from the plan held in view state, so going back to step
				// 1 shows the values saved earlier rather than the engine's.
				t["enabled"] = plan.Plan.Enabled;
				_details.SetFormProperties(t);
				container.Controls.Add(_details);
				return;
			}
			ServiceInfo[] all = ConnectionManager.CurrentProvEngine().GetServiceInfoList();
			string[] texts = new string[all.Length], values = new string[all.Length];
			bool[] check = new bool[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				texts[i] = _(all[i].Service.ServiceDisplayName) + " " + all[i].Service.ServiceVersion;
				values[i] = all[i].Service.ServiceID.ID.ToString();
				// A service is ticked when the plan already has a config with the same
				// ServiceName.
				foreach (ServicePlanConfigInfo c in plan.ServicePlanConfigs)
					if (c.ServicePlanConfig.Name == all[i].Service.ServiceName) check[i] = true;
			}
			_services = CheckBoxes(container, "services", texts, values, check);
		}

		protected override void SaveStep(int step)
		{
			PlanDefInfo plan = PlanInfo;
			if (step == 0)
			{
				// Because the throw comes before PlanInfo is written, the stored plan stays as it
				// was.
				if (!_details.Validate()) throw new InvalidRangeException("MSGID_FIELD_REQUIRED");
				IDictionary d = _details.GetFormProperties();
				plan.Plan.Name = (string)d["name"];
				plan.Plan.Description = (string)d["description"];
				plan.Plan.Enabled = (bool)d["enabled"];
			}
			else
			{
				ServiceInfo[] all = ConnectionManager.CurrentProvEngine().GetServiceInfoList();
				bool[] on = Checked(_services);
				ArrayList configs = new ArrayList();
				// Box i is taken to stand for all[i] of a fresh GetServiceInfoList call; the loop
				// stops at the shorter of the two lists.
				for (int i = 0; i < all.Length && i < on.Length; i++)
				{
					if (!on[i]) continue;
					// An existing config for the same service name is kept with its settings. Only
					// a newly ticked service gets a new config, with all its components and empty
					// configuration. Unticked services drop out, because configs is built from
					// ticked ones alone.
					ServicePlanConfigInfo kept = null;
					foreach (ServicePlanConfigInfo c in plan.ServicePlanConfigs)
						if (c.ServicePlanConfig.Name == all[i].Service.ServiceName) kept = c;
					if (kept == null)
					{
						kept = new ServicePlanConfigInfo();
						kept.ServicePlanConfig.ServiceID = all[i].Service.ServiceID;
						kept.ServicePlanConfig.config = new EDictionary();
						ArrayList comps = new ArrayList();
						foreach (ServiceComponentData sc in all[i].ServiceComponents)
						{
							ServiceComponentPlanConfigData pc = new ServiceComponentPlanConfigData();
							pc.ServiceComponentID = sc.ServiceComponentID;
							pc.config = new EDictionary();
							comps.Add(pc);
						}
						kept.ServiceComponentPlanConfigs = (ServiceComponentPlanConfigData[])comps.ToArray(typeof(ServiceComponentPlanConfigData));
					}
					configs.Add(kept);
				}
				plan.ServicePlanConfigs = (ServicePlanConfigInfo[])configs.ToArray(typeof(ServicePlanConfigInfo));
			}
			// The edited copy is written back here; without this the step's changes would be lost
			// at the next get.
			PlanInfo = plan;
		}
	}
}
