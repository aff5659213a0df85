/*
 * App item for a group of modules under one description key; in the comparison it maps to no
 * access on the free plan and to access on premium.
 */
using System.Collections.Generic;
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class GroupedApps(IEnumerable<Module> appIds, string descriptionKey) : AppItemBase
{
    public IEnumerable<Module> AppIds { get; } = appIds;

    public string DescriptionKey { get; } = descriptionKey;

    public override PlanFeatureBase ToFreePlanFeature()
    {
        return new AccessFeature(false);
    }

    public override PlanFeatureBase ToPremiumPlanFeature()
    {
        return new AccessFeature(true);
    }
}
