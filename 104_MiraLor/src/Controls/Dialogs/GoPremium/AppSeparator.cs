/*
 * A separator item that yields a plan separator, flagged as premium only for the premium plan.
 */
namespace MiraLor.Controls.Dialogs.GoPremium;

public class AppSeparator : AppItemBase
{
	public override PlanFeatureBase ToFreePlanFeature()
	{
		return new PlanSeparator(false);
	}

	public override PlanFeatureBase ToPremiumPlanFeature()
	{
		return new PlanSeparator(partOfPremium: true);
	}
}
