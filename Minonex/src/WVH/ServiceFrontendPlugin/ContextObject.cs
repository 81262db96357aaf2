/*
 * Lists the operations a service frontend plugin can be asked to handle.
 */
namespace Minonex.WVH.ServiceFrontendPlugin
{
    public class ContextObject
	{
		public enum Operation
		{
			CreateSite = 0,
			EditSite,
			OverviewSite,
			CreateSitePlan,
			EditSitePlan,
			OverviewSitePlan,
			CreateReseller,
			EditReseller,
			OverviewReseller,
			CreateResellerPlan,
			EditResellerPlan,
			OverviewResellerPlan,
			/// <summary>
			/// Uppercase aliases reuse the first six values (0 to 5), so each of those values has
			/// two names.
			/// </summary>
			CREATE = CreateSite, EDIT = EditSite, OVERVIEW = OverviewSite, CREATESITE = CreateSitePlan, EDITSITE = EditSitePlan, OVERVIEWSITE = OverviewSitePlan
		};
	}
}
