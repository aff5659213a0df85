/*
 * Row item for one application module together with its description key. In the plan columns, it
 * becomes an AccessFeature built with false for the free plan and with true for the premium plan.
 */
namespace MiraLor.Controls.Dialogs.GoPremium
{
    public class SingleApp : AppItemBase
    {
        public SingleApp(OfficeSuite.Localization.Module applicationId, string descriptionKey)
        {
            ApplicationId = applicationId;
            DescriptionKey = descriptionKey;
        }

        public OfficeSuite.Localization.Module ApplicationId { get; }

        public string DescriptionKey { get; }

        /// <summary>
        /// Each call returns a new object, so the free and premium columns never share an item.
        /// </summary>
        public override PlanFeatureBase ToFreePlanFeature()
        {
            return new AccessFeature(false);
        }

        public override PlanFeatureBase ToPremiumPlanFeature()
        {
            return new AccessFeature(true);
        }
    }
}
