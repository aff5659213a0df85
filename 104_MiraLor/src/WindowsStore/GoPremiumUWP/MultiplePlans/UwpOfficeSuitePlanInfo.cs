/*
 * Holds the display data for one purchasable plan, built from the Store product and its feature
 * limits. The constructor stores the given values and derives SupportMultiPlatform, HasTrial and
 * PricePercentageDifference from them, so these stay consistent with the inputs.
 */
using MiraLor.Controls.Dialogs.MultiplePlans;

namespace MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;

public class UwpOfficeSuitePlanInfo
{
    public UwpOfficeSuitePlanInfo(OfficeSuitePricingPlan id, string inApp, string title, int numAccounts, int devicesPC,
        int devicesMobile, long storageInBytes, bool isHighlighted, string highlightText, bool isSelected,
        uint trialPeriod, string pricePerMonth, global::Windows.Services.Store.StorePrice price)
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

        // Multi-platform means at least one mobile device is allowed; a mobile limit of 0 gives
        // false.
        SupportMultiPlatform = DevicesMobile > 0;
        // A trial period of 0 means no trial; the view model passes 0 for every product that is
        // not a subscription.
        HasTrial = trialPeriod != 0;
        PricePercentageDifference = CalculatePercentageDifference();
    }
    
    public OfficeSuitePricingPlan Id { get; }
    
    public string InApp { get; }
    
    public string Title { get; }
    
    public int NumAccounts { get; }
    
    public int DevicesPC { get; }
    
    public int DevicesMobile { get; }
    
    public bool SupportMultiPlatform { get; }

    /// <summary>
    /// The only property that can be changed after construction.
    /// </summary>
    public long StorageInBytes { get; set; }

    public bool IsHighlighted { get; }
    
    public string HighlightText { get; }
    
    public bool IsSelected { get; }
    
    public uint TrialPeriod { get; }
    
    public string PricePerMonth { get; }
    
    public global::Windows.Services.Store.StorePrice Price { get; }
    
    public bool HasTrial { get; }

    public int PricePercentageDifference { get; }

    /// <summary>
    /// Gives the percentage discount of the current price relative to the base price, parsed from
    /// the Store's formatted strings in the product's currency.
    /// </summary>
    private int CalculatePercentageDifference()
    {
        var priceFormatter = new PriceFormater(Price.CurrencyCode);
        
        if (priceFormatter.TryParse(Price.FormattedPrice, out double price)
            && priceFormatter.TryParse(Price.FormattedBasePrice, out double basePrice))
        {
            // Example: a base price of 100 and a price of 75 give (100 - 75) / 100 * 100 = 25. The
            // int cast truncates, so 33.3 becomes 33.
            return (int)((basePrice - price) / basePrice * 100);
        }
        
        // If either formatted price fails to parse, the result is 0, which means no discount.
        return 0;
    }
}
