/*
 * In-app cart links: the default instance uses the v3 in-app template as CartUrl, the older in-app
 * template for plan upgrades, and a fixed redirect path.
 */
namespace OfficeSuite.TagManager.AppLinks;

public class InAppCartLinksConfig : CartLinksConfigBase
{
    private const string NewInAppCartUrl = "https://checkout.quarefen.com/{0}/v3/in-app";
    private const string OldInAppCartUrl = "https://checkout.quarefen.com/{0}/in-app";
    private const string InAppCartRedirect = "/in-app-complete";

    private static (string LanguageCode, InAppCartLinksConfig Config) defaultConfigPair;

    public InAppCartLinksConfig(string cartUrl, string cartUrlForPlanUpgrade, string cartRedirect, string languageCode) :
        base(cartUrl, cartUrlForPlanUpgrade, languageCode)
    {
        CartRedirect = cartRedirect;
    }

    public static InAppCartLinksConfig GetDefault(string languageCode)
    {
        // One instance is cached, keyed by the full code, so "en-US" followed by "en-GB" rebuilds
        // it although both give "en"; repeating "en-US" returns the cached object.
        if (defaultConfigPair.Config == null || defaultConfigPair.LanguageCode != languageCode)
        {
            defaultConfigPair = (languageCode,
                new InAppCartLinksConfig(NewInAppCartUrl, OldInAppCartUrl, InAppCartRedirect, languageCode));
        }

        return defaultConfigPair.Config;
    }

    public string CartRedirect { get; }
}
