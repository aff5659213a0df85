/*
 * Supplies the delay-premium-screen configuration to callers without fixing where it comes from.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public interface IDelayPremiumScreenConfigProvider
    {
        DelayPremiumScreenConfiguration GetDelayPremiumScreenConfig();
    }
}
