/*
 * Base for list items that each yield a free-plan and a premium-plan feature.
 */
namespace MiraLor.Controls.Dialogs.GoPremium;

public abstract class AppItemBase
{
	public abstract PlanFeatureBase ToFreePlanFeature();

	public abstract PlanFeatureBase ToPremiumPlanFeature();
}
