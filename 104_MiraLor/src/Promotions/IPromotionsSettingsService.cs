/*
 * Reads and updates the last known BrivoVia promotions version as an unsigned number.
 */
namespace MiraLor.Promotions
{
    public interface IPromotionsSettingsService
    {
        uint LastKnownBrivoViaPromotionsVersion { get; }

        void SetLastKnownBrivoViaPromotionsVersion(uint version);
    }
}
