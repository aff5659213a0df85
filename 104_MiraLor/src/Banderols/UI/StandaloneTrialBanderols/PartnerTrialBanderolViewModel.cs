/*
 * Trial banderol for partner trials. On each refresh it reads the partner monetization
 * configuration, and the helper derives a severity and a discount percent from the days remaining.
 * Severity picks the title template: Normal shows days and discount, High uses a finer day-by-day
 * choice, and any other value shows days only. Severity is assigned before the title is built
 * because GetBanderolTitle switches on the property.
 */
using MiraLor.ApplicationLifetime;
using MiraLor.Banderols.Severity;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.Partners;
using MiraLor.TagManager.Providers.PartnerMonetization;
using QuareFen.Localization.Resources;
using OfficeSuite.TagManager.PartnerMonetization;

namespace MiraLor.Banderols.UI.StandaloneTrialBanderols;

class PartnerTrialBanderolViewModel : StandaloneTrialBanderolViewModelBase
{
    private BanderolSeverity severity;
    private readonly IPartnerMonetizationConfigProvider partnerMonetizationConfigProvider;
    /// <summary>
    /// The helper is created here rather than injected.
    /// </summary>
    private readonly PartnerRemainingDaysHelper remainingDaysHelper;

    public PartnerTrialBanderolViewModel(long expirationTime, 
        IMainWindowActivity mainWindowActivity, 
        IUpgrader upgrader,
        IPartnerMonetizationConfigProvider partnerMonetizationConfigProvider)
        : base(expirationTime, mainWindowActivity, upgrader)
    {
        this.partnerMonetizationConfigProvider = partnerMonetizationConfigProvider;
        this.remainingDaysHelper = new PartnerRemainingDaysHelper();
        // Called only after the provider and helper are assigned, because UpdateBanderolData uses
        // both and the base constructor does not refresh.
        RefreshBanderolData();
    }

    public BanderolSeverity Severity
    {
        get => severity;
        private set => SetProperty(ref severity, value);
    }

    protected override void UpdateBanderolData(double daysUntilExpiration)
    {
        PartnerMonetizationWithTrialConfiguration partnerMonetizationConfiguration = partnerMonetizationConfigProvider.GetPartnerMonetizationConfiguration();
        // Must come before GetBanderolTitle, which reads Severity to choose the template.
        Severity = remainingDaysHelper.GetSeverity(daysUntilExpiration, partnerMonetizationConfiguration);
        int discount = remainingDaysHelper.GetDiscount(daysUntilExpiration, partnerMonetizationConfiguration).DiscountPercent;

        BanderolTitle = GetBanderolTitle(daysUntilExpiration, discount);
    }

    private string GetBanderolTitle(double daysUntilExpiration, int discount)
    {
        int daysLeft = (int)daysUntilExpiration;
        string banderolTitle;

        switch (Severity)
        {
            case BanderolSeverity.Normal:
                banderolTitle = string.Format(SharedStrings.StandaloneTrialNormalSeverityBanderolMessage, daysLeft, discount);
                break;
            case BanderolSeverity.High:
                banderolTitle = GetHighSeverityTitle(daysUntilExpiration, discount);
                break;
            default:
                // Covers Low and any other enum value, and the discount is not shown.
                banderolTitle = string.Format(SharedStrings.StandaloneTrialLowSeverityBanderolMessage, daysLeft);
                break;
        }
        
        return banderolTitle;
    }

    private string GetHighSeverityTitle(double daysUntilExpiration, int discount)
    {
        string banderolTitle;
        int daysLeft = (int)daysUntilExpiration;

        // Examples: 3.4 days shows 3 days with the discount, 1.7 shows the one-day message, 0.3
        // truncates to 0 but is not exactly 0 so it shows expires today, and exactly 0 or -2.5
        // (truncated to -2) falls to expired.
        if (daysLeft > 1)
        {
            banderolTitle = string.Format(SharedStrings.StandaloneTrialHeighSeverityBanderolMessage, daysLeft, discount);
        }
        else if (daysLeft == 1)
        {
            banderolTitle = string.Format(SharedStrings.StandaloneTrial1DayLeftBanderolMessage, discount);
        }
        else if (daysLeft == 0 && daysUntilExpiration != 0)
        {
            banderolTitle = string.Format(SharedStrings.StandaloneTrialExpiresTodayBanderolMessage, discount);
        }
        else
        {
            banderolTitle = string.Format(SharedStrings.StandaloneTrialExpiredBanderolMessage);
        }
        return banderolTitle;
    }
}
