/*
 * Holds one plan as shown in the plans list: the Store in-app id, the backend pricing details and
 * the Store price. All values are set at construction, and only StorageInBytes has a public
 * setter. Three values are derived: multi-platform support, whether there is a trial, and the
 * percentage discount of the current price from the base price.
 */
using MiraLor.Controls.Dialogs.MultiplePlans;
using Windows.Services.Store;

namespace MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;

public class MicrosoftStoreOfficeSuitePlanInfo
{
    public MicrosoftStoreOfficeSuitePlanInfo(OfficeSuitePricingPlan id, string inApp, string title, int numAccounts,
        int devicesPC, int devicesMobile, long storageInBytes, bool isHighlighted, string highlightText, 
        bool isSelected, uint trialPeriod, string pricePerMonth, StorePrice price)
    {
        Id = id;
        InApp = inApp;
        Title = title;
        NumAccounts = numAccounts;
        DevicesPC = devicesPC;
        DevicesMobile = devicesMobile;
        StorageInBytes = storageInBytes;
        IsHighlighted = isHighlighted;
        HighlightText = highlightText;
        IsSelected = isSelected;
        TrialPeriod = trialPeriod;
        PricePerMonth = pricePerMonth;
        Price = price;

        // A plan supports multiple platforms when it allows at least one mobile device.
        SupportMultiPlatform = DevicesMobile > 0;
        HasTrial = trialPeriod != 0;

        // Must run after Price is assigned, because the calculation reads it.
        PricePercentageDifference = CalculatePercentageDifference();
    }

    public OfficeSuitePricingPlan Id { get; }
    public string InApp { get; }
    public string Title { get; }
    public int NumAccounts { get; }
    public int DevicesPC { get; }
    public int DevicesMobile { get; }
    public bool SupportMultiPlatform { get; }
    public long StorageInBytes { get; set; }
    public bool IsHighlighted { get; }
    public string HighlightText { get; }
    public bool IsSelected { get; }
    public uint TrialPeriod { get; }
    public string PricePerMonth { get; }
    public StorePrice Price { get; }
    public bool HasTrial { get; }
    public int PricePercentageDifference { get; }

    private int CalculatePercentageDifference()
    {
        
        PriceFormater priceFormater = new PriceFormater(Price.CurrencyCode);
        // Both the current and the base price strings must parse; if either does not, the
        // difference is 0.
        if(priceFormater.TryParse(Price.FormattedPrice, out double actualPrice) && priceFormater.TryParse(Price.FormattedBasePrice, out double basePrice))
        {
            // The result is truncated toward zero: a base price of 10.00 and a current price of
            // 7.99 give (2.01 / 10) * 100 = 20.1, so 20.
            return (int)((basePrice - actualPrice) / basePrice * 100);
        }
        else
        {
            return 0;
        }
    }
}
