/*
 * Supplies AdsConfig and also meets the IChangeable contract.
 */
namespace MiraLor.TagManager.Providers
{
    public interface IAdsConfigProvider: IChangeable
    {
        AdsConfig GetAdsConfig();
    }
}
