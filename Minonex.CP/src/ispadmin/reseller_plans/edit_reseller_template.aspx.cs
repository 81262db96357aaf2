/*
 * Lets a plan administrator change a reseller plan through a ResellerTemplateWizard for PlanID. On
 * submit, the wizard's plan info is saved with SetResellerTemplateInfo, and both cancel and
 * completion lead back to list.aspx.
 */
using System;
using System.Web.UI;
using Minonex.Lib.UI;

using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP.UI;

namespace Minonex.CP.ispadmin.reseller_plans
{
	/// <summary>
	/// Summary description for edit_reseller_template.
	/// </summary>
	[Minonex.CP.Lib.SecRoleAccess(Minonex.WVH.SecondaryLoginRole.PlanAdmin)]
        public class edit_reseller_template : ResellerTemplatePage
	{
		private ResellerTemplateWizard _wizard;
		protected override void RenderCanvas()
		{
			Html h = new Html();
			HelpId = "changing_a_reseller_plan";
			_wizard = new ResellerTemplateWizard(PlanID);
			_wizard.Submit += new EventHandler(WizardSubmit);
			_wizard.CancelUrl = "list.aspx";
			_wizard.DoneUrl = "list.aspx";
			h += _wizard;
			SetHtml(h);
		}

		private void WizardSubmit(object sender, EventArgs e)
		{
			try
			{
                                ((IProvEngine)ProvEngine).SetResellerTemplateInfo(_wizard.PlanInfo as ResellerPlanInfo);
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_1051"), ex);
				// The failure is shown, then rethrown unchanged.
				throw;
			}
		}
	}
}
