/*
 * Carries the identifier of a premium feature as a settable string.
 */
namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public class LockedPremiumFeature
    {
        public string FeatureId
        {
            get; set;
        }
    }
}
