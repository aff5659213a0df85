/*
 * Separator row whose free and premium cells are PlanSeparator instances built with false and true
 * respectively; IsNested stays on the row and is not passed to either cell.
 */
namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public class AppSeparator : AppItemBase
    {
        public AppSeparator(bool isNested = false)
        {
            IsNested = isNested;
        }

        public bool IsNested { get; }

        public override PlanFeatureBase ToFreePlanFeature()
        {
            return new PlanSeparator(false);
        }

        public override PlanFeatureBase ToPremiumPlanFeature()
        {
            return new PlanSeparator(true);
        }
    }
}
