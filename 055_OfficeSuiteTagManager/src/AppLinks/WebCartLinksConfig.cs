/*
 * Web cart links that carry a cart version, which defaults to 3.6; the default instances use the
 * v3 template as CartUrl and the plain template for plan upgrades.
 */
namespace OfficeSuite.TagManager.AppLinks;

public class WebCartLinksConfig : CartLinksConfigBase
{
    private const string NewWebCartUrl = "https://checkout.quarefen.com/{0}/v3";
    private const string OldWebCartUrl = "https://checkout.quarefen.com/{0}";
    private const string DefaultCartVersion = "3.6";

    private static (string LanguageCode, WebCartLinksConfig Config) defaultConfigPair;

    public WebCartLinksConfig(string cartUrl, string cartUrlForPlanUpgrade,
                              string languageCode, string cartVersion = DefaultCartVersion) :
        base(cartUrl, cartUrlForPlanUpgrade, languageCode)
    {
        CartVersion = cartVersion;
    }

    public static WebCartLinksConfig GetDefault(string languageCode)
    {
        // Only default-version configs are cached, one for the last full language code seen; a
        // different code replaces the cached instance.
        if (defaultConfigPair.Config == null || defaultConfigPair.LanguageCode != languageCode)
        {
            defaultConfigPair = (languageCode,
                new WebCartLinksConfig(NewWebCartUrl, OldWebCartUrl, languageCode, DefaultCartVersion));
        }

        return defaultConfigPair.Config;
    }

    public static WebCartLinksConfig GetDefault(string languageCode, string cartVersion)
    {
        // Builds a new instance on every call and leaves the cache untouched, even when
        // cartVersion equals the default.
        return new WebCartLinksConfig(NewWebCartUrl, OldWebCartUrl, languageCode, cartVersion);
    }

    public string CartVersion { get; }
}
