/*
 * Abstracts where the skip-premium-features-screen configuration comes from, behind one getter.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public interface ISkipPremiumFeaturesScreenConfigProvider
    {
        SkipPremiumFeaturesScreenConfiguration GetSkipPremiumFeaturesScreenConfig();
    }
}
