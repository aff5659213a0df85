using OfficeSuite.TagManager.AppLinks;

namespace MiraLor.TagManager.Providers.AppLinks;

/// <summary>
/// UseWebCart decides which of the two cart configs applies.
/// </summary>
public interface ICartLinksConfigProvider
{
    bool UseWebCart { get; }

    InAppCartLinksConfig GetInAppCartLinksConfig();
    WebCartLinksConfig GetWebCartLinksConfig();

    /// <summary>
    /// The cart that sells consumable packs (AI tokens, conversion credits).
    /// </summary>
    CartLinksConfig GetConsumableCartLinksConfig();
}
