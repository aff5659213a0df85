/*
 * Trial banderol whose only data is a title chosen from the days remaining. The title is computed
 * at construction and again on every refresh from the base class.
 */
using MiraLor.ApplicationLifetime;
using MiraLor.BrivoVia.Upgrade;
using QuareFen.Localization.Resources;

namespace MiraLor.Banderols.UI.StandaloneTrialBanderols;

class AutoTrialBanderolViewModel : StandaloneTrialBanderolViewModelBase
{
    public AutoTrialBanderolViewModel(long expirationTime,
        IMainWindowActivity mainWindowActivity,
        IUpgrader upgrader)
        : base(expirationTime, mainWindowActivity, upgrader)
    {
        RefreshBanderolData();
    }

    protected override void UpdateBanderolData(double daysUntilExpiration)
    {
        BanderolTitle = GetBanderolTitle(daysUntilExpiration);
    }

    private static string GetBanderolTitle(double daysUntilExpiration)
    {
        string banderolTitle;
        // The value is truncated: 2.5 days gives 2 and the count message, 1.9 gives 1 and the
        // one-day message, while 0 or any negative value gives the expired message.
        int daysLeft = (int)daysUntilExpiration;

        if (daysLeft > 1)
        {
            banderolTitle = string.Format(SharedStrings.AutoTrialBanderolMessage, daysLeft);
        }
        else if (daysUntilExpiration > 0)
        {
            banderolTitle = SharedStrings.AutoTrial1DayLeftBanderolMessage;
        }
        else
        {
            banderolTitle = SharedStrings.StandaloneTrialExpiredBanderolMessage;
        }

        return banderolTitle;
    }
}
