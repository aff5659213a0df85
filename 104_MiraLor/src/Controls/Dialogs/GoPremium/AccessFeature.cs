/*
 * A plan feature that only records whether access is granted, defaulting to none.
 */
namespace MiraLor.Controls.Dialogs.GoPremium;

public class AccessFeature : PlanFeatureBase
{
	public bool HasAccess { get; }

	public AccessFeature(bool hasAccess = false)
	{
		HasAccess = hasAccess;
	}
}
