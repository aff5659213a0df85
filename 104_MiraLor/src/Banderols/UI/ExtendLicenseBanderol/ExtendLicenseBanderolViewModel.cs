/*
 * Shows a banner offering to extend a license, and keeps its severity and title in step with the
 * days left before expiry. The constructor builds the analytics flow data, derives severity and
 * title from the given day count, reports the hint as shown, and subscribes to main window
 * activation. Each activation recomputes the days left from the stored expiration time and
 * refreshes the banner only when the count changed. OnClosed removes that subscription. Upgrade
 * records the click together with the time elapsed since creation, then asks the upgrader to
 * extend.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.WinBack;
using System;
using System.Windows;

namespace MiraLor.Banderols.UI.ExtendLicenseBanderol;

public class ExtendLicenseBanderolViewModel : WinbackBanderolViewModelBase
{
    private readonly IUpgrader upgrader;
    private readonly bool isTrialAvailable;
    private readonly SeverityIdentifier severityIdentifier;
    private readonly IDateTimeProvider dateTimeProvider;

    /// <summary>
    /// Raw expiration value, handed to DateTimeCalculator on every activation.
    /// </summary>
    private long expirationTime;
    /// <summary>
    /// Day count behind the current title and severity; activation compares against it to skip
    /// needless refreshes.
    /// </summary>
    private int daysLeft;
    private DateTime timeOfCreationUtc;
    private GA4UserFlowData userFlowData;

    public ExtendLicenseBanderolViewModel(IUpgrader upgrader, int daysLeft, IGA4Analytics ga4Analytics, long expirationTime, bool isTrialAvailable, IDateTimeProvider dateTimeProvider) : base(ga4Analytics)
    {
        this.expirationTime = expirationTime;
        this.isTrialAvailable = isTrialAvailable;
        this.upgrader = upgrader;
        severityIdentifier = new SeverityIdentifier();
        this.dateTimeProvider = dateTimeProvider;
        // Start point for the elapsed time reported when the button is clicked.
        timeOfCreationUtc = DateTime.UtcNow;

        userFlowData = new GA4UserFlowData("winback banderol", TriggeredBySource.Direct_Entry);

        InitBanderolData(daysLeft);
        ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);

        UpgradeMessage = QuareFen.Localization.Resources.SharedStrings.ExtendLicenseBanderolButtonText;
        // Subscribes to the application's main window; OnClosed must detach it, or the window
        // keeps this view model reachable and recalculating.
        Application.Current.MainWindow.Activated += MainWindow_Activated;
    }

    public override void OnClosed()
    {
        Application.Current.MainWindow.Activated -= MainWindow_Activated;
    }

    protected override void Upgrade()
    {
        IsBusy = true;
        ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());
        upgrader.Extend("winback banderol", userFlowData);
        IsBusy = false;
    }

    string GetBanderolTitle(int daysUntilExpiration)
    {
        // Depends on Severity having been set first, which InitBanderolData does just before
        // calling this.
        if (Severity == WinBackSeverity.High)
        {
            return QuareFen.Localization.Resources.SharedStrings.ExtendLicenseBanderolMessage;
        }
        else
        {
            return string.Format(QuareFen.Localization.Resources.SharedStrings.WinBackBanderolLowSeverityDescription, daysUntilExpiration);
        }
    }

    private void MainWindow_Activated(object sender, EventArgs e)
    {
        // The cast truncates toward zero, so 2.9 days until expiry counts as 2.
        var actualDaysLeft = (int)new DateTimeCalculator(dateTimeProvider).TotalDaysUntil(expirationTime);
        if (daysLeft != actualDaysLeft)
        {
            InitBanderolData(actualDaysLeft);
        }
    }

    private void InitBanderolData(int daysLeft)
    {
        this.daysLeft = daysLeft;
        // Severity is set before the title because GetBanderolTitle picks its text from Severity.
        Severity = severityIdentifier.Identify(daysLeft);
        BanderolTitle = GetBanderolTitle(daysLeft);
    }
}
