/*
 * Comparison row for an app feature with a description key; its free-plan cell copies the row's
 * HasAccess.
 */
namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public class AppFeature : AppItemBase
    {
        public AppFeature(string descriptionKey, bool hasAccess = false)
        {
            DescriptionKey = descriptionKey;
            HasAccess = hasAccess;
        }

        public string DescriptionKey { get; }
        public bool HasAccess { get; }

        public override PlanFeatureBase ToFreePlanFeature()
        {
            return new AccessFeature(HasAccess);
        }

        /// <summary>
        /// The premium cell always grants access, whatever the row's own HasAccess value.
        /// </summary>
        public override PlanFeatureBase ToPremiumPlanFeature()
        {
            return new AccessFeature(true);
        }
    }
}
