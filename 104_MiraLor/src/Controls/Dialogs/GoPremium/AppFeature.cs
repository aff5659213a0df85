/*
 * An app feature identified by a description key; the free plan row copies its access flag, while
 * the premium row always grants access.
 */
namespace MiraLor.Controls.Dialogs.GoPremium;

public class AppFeature : AppItemBase
{
	public string DescriptionKey { get; }

	public bool HasAccess { get; }

	public AppFeature(string descriptionKey, bool hasAccess = false)
	{
		DescriptionKey = descriptionKey;
		HasAccess = hasAccess;
	}

	public override PlanFeatureBase ToFreePlanFeature()
	{
		return new AccessFeature(HasAccess);
	}

	public override PlanFeatureBase ToPremiumPlanFeature()
	{
		return new AccessFeature(hasAccess: true);
	}
}
