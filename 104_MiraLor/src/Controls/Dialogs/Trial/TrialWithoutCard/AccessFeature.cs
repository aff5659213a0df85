/*
 * Plan cell holding one flag for whether the plan grants a feature.
 */
namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public class AccessFeature : PlanFeatureBase
    {
        public AccessFeature(bool hasAccess = false)
        {
            HasAccess = hasAccess;
        }

        public bool HasAccess { get; }
    }
}
