/*
 * App item naming one highlighted module; both plan conversions return an access feature
 * constructed with false.
 */
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class HighlightedApp(Module appName) : AppItemBase
{
    public Module AppName { get; } = appName;

    public override PlanFeatureBase ToFreePlanFeature()
    {
        return new AccessFeature(false);
    }

    public override PlanFeatureBase ToPremiumPlanFeature()
    {
        return new AccessFeature(false);
    }
}
