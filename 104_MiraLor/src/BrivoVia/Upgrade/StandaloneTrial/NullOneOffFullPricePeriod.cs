/*
 * Reports that no in-app item is ever in a full-price period.
 */
namespace MiraLor.BrivoVia.Upgrade.StandaloneTrial;

public class NullOneOffFullPricePeriod : IOneOffFullPricePeriod
{
    public bool IsNowFor(string inApp) => false;
}
