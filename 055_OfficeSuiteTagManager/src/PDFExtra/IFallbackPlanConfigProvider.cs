/*
 * Abstracts where the fallback plan configuration comes from, behind one getter.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public interface IFallbackPlanConfigProvider
    {
        FallbackPlanConfiguration GetFallbackPlanConfig();
    }
}
