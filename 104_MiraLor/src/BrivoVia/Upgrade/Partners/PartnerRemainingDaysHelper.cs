/*
 * Maps the days left in a trial to a banner severity and a discount tier, using two thresholds
 * from the partner configuration. Both methods test the high threshold before the normal one. With
 * high = 3 and normal = 7, 2 days gives High, 5 gives Normal and 10 gives Low.
 */
namespace MiraLor.BrivoVia.Upgrade.Partners;

using Banderols.Severity;
using OfficeSuite.TagManager.PartnerMonetization;

internal class PartnerRemainingDaysHelper
{
    public BanderolSeverity GetSeverity(double daysUntilExpiration, PartnerMonetizationWithTrialConfiguration config)
    {
        if (daysUntilExpiration <= config.TrialRemainingDaysHighSeverityThreshold)
        {
            return BanderolSeverity.High;
        }
        
        if (daysUntilExpiration <= config.TrialRemainingDaysNormalSeverityThreshold)
        {
            return BanderolSeverity.Normal;
        }
        
        return BanderolSeverity.Low;
    }

    public RemainingDaysDiscountInfo GetDiscount(double daysUntilExpiration, PartnerMonetizationWithTrialConfiguration config)
    {
        // A trial at zero or fewer days gets no discount even though it is below the high
        // threshold, while GetSeverity still reports High for it.
        if (daysUntilExpiration <= 0)
        {
            return new RemainingDaysDiscountInfo(0, string.Empty);
        }

        if (daysUntilExpiration <= config.TrialRemainingDaysHighSeverityThreshold)
        {
            return new RemainingDaysDiscountInfo(config.HighDiscountPercent, config.HighDiscountCode);
        }
        
        if (daysUntilExpiration <= config.TrialRemainingDaysNormalSeverityThreshold)
        {
            return new RemainingDaysDiscountInfo(config.NormalDiscountPercent, config.NormalDiscountCode);
        }
        
        return new RemainingDaysDiscountInfo(0, string.Empty);
    }
}

public class RemainingDaysDiscountInfo
{
    public RemainingDaysDiscountInfo(int discountPercent, string discountCode)
    {
        DiscountPercent = discountPercent;
        
        // The code is kept only with a positive percent and a non-blank code; otherwise the code
        // is empty, though DiscountPercent still holds the value passed in.
        if (discountPercent > 0 && !string.IsNullOrWhiteSpace(discountCode))
        {
            HasDiscount = true;
            DiscountCode = discountCode;
        }
        else
        {
            HasDiscount = false;
            DiscountCode = string.Empty;
        }
    }

    public int DiscountPercent { get; }
    
    public string DiscountCode { get; }
    
    public bool HasDiscount { get; }
}
