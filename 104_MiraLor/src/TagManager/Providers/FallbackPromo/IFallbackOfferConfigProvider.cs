/*
 * Fallback offer configuration source; its inherited Changed event lets callers refresh the offer.
 */
using OfficeSuite.TagManager.FallbackPromo;

namespace MiraLor.TagManager.Providers.FallbackPromo;

public interface IFallbackOfferConfigProvider : IChangeable
{
    FallbackOfferConfiguration GetFallbackOfferConfiguration();
}
