/*
 * Unsigned promotions version number, with a Changed event raised when it updates.
 */
namespace MiraLor.TagManager.Providers.Promotions;

public interface IPromotionsVersionConfigProvider : IChangeable
{
    uint GetBrivoViaPromotionsVersion();
}
