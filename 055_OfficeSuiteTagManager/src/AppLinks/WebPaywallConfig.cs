/*
 * Paywall settings: a use flag and a URL; the shared Default keeps the web paywall off but still
 * carries the built-in pricing URL.
 */
namespace OfficeSuite.TagManager.AppLinks;

public class WebPaywallConfig
{
    private const string DefaultPaywallUrl = "https://quarefen.com/drarator/lp/pricing-web";

    public WebPaywallConfig(bool useWebPaywall, string paywallUrl)
    {
        UseWebPaywall = useWebPaywall;
        PaywallUrl = paywallUrl;
    }

    public bool UseWebPaywall { get; }

    public string PaywallUrl { get; }

    public static WebPaywallConfig Default { get; } = new(false, DefaultPaywallUrl);
}
