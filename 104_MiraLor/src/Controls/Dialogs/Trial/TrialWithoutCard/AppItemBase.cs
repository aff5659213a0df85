/*
 * Base for comparison rows, each of which produces a free-plan cell and a premium-plan cell.
 */
namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public abstract class AppItemBase
    {
        public abstract PlanFeatureBase ToFreePlanFeature();
        public abstract PlanFeatureBase ToPremiumPlanFeature();
    }
}
