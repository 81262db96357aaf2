/*
 * Supplies the default service configuration for a plan wizard page. When the wizard has a plan
 * ID, the bundle for this service is copied from the original plan; otherwise a new config
 * carrying this service's ID and a subclass-supplied pool name is created.
 */
namespace Minonex.CP.common.widgets.plans
{
	using System.Collections;

	using Minonex;
	using Minonex.WVH;
	using Minonex.WVH.Template;
	using Minonex.WVH.TaskData;
	using Minonex.Lib.Data;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.CP.Lib;
	using DataSource = Minonex.Lib.DataSource;

	public abstract class BaseTemplateServiceConfigPage : BaseServiceConfigPage
	{
		public BaseTemplateServiceConfigPage(string id, TreeNode t, Hashtable data) : base(id, t, data)
		{
		}

		public PlanWizard Wizard
		{
			get { return (PlanWizard) base.Wizard; }
		}

		public override void SetDefaultPageData(IDictionary data)
		{
			// A plan ID of -1 skips the original plan entirely, so OrginalPlanInfo is only read
			// for an existing plan.
			if (Wizard.PlanID != -1)
			{
				// get default from plan
				PlanDefInfo info = Wizard.OrginalPlanInfo;
				foreach(ComponentBundle cb in info.ServiceList)
				{
					if (cb.ServiceID.ID == ServiceID)
					{
						data["config"] = cb;
						break;	
					}					
				}
			}
			
			// This also catches an existing plan that has no bundle for this service, which then
			// falls back to the system-wide default.
			if (data["config"] == null)
			{
				// get default from system-wide default
				ServicePlanConfigInfo newinfo = new ServicePlanConfigInfo();
				newinfo.ServicePlanConfig.ServiceID = new ServiceKey(ServiceID);
				newinfo.ServicePlanConfig.DefaultPoolName = DefaultPoolName;
				data["config"] = newinfo;
			}
		}

		/// <summary>
		/// gets the default static ip pool name
		/// </summary>
		protected virtual string DefaultPoolName
		{
			get 
			{ 
				return null;
			}
		}
	}
}
