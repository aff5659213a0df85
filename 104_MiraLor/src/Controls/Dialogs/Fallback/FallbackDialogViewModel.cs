/*
 * View model for a dialog that offers a fallback subscription plan and can send the user to a cart
 * upgrade. The host opens it with fallback dialog parameters, and OnDialogOpened copies the plan,
 * currency, discount code and flow data into fields. It then builds the payment-date, cancellation
 * and user-count texts and records a shown event. The upgrade command later reads those same
 * fields, so it relies on OnDialogOpened having run with matching parameters first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Telemetry;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.Fallback;

public class FallbackDialogViewModel : DialogAware
{
    private const string ScreenName = "Fallback";
    private readonly CartUpgrade cartUpgrade;
    private readonly IGA4Analytics ga4Analytics;
    private string fallbackInApp;
    private bool performClose;
    private string abTestGroup;
    private GA4UserFlowData userFlowData;
    /// <summary>
    /// Set at construction; the upgrade click reports the time elapsed since then with its tracking
    /// event.
    /// </summary>
    private DateTime timeOfCreationUtc;
    private string discountCode;

    public FallbackDialogViewModel(
        CartUpgrade cartUpgrade,
        IGA4Analytics ga4Analytics,
        IABTestGroup configProvider)
    {
        this.cartUpgrade = cartUpgrade;
        this.ga4Analytics = ga4Analytics;

        timeOfCreationUtc = DateTime.UtcNow;
        abTestGroup = configProvider.ABTestGroup;

        UpgradeCommand = new DelegateCommand(Upgrade);
    }

    public string NextPaymentDate { get; private set; }

    public string NumberOfUsersMessage { get; private set; }

    public string CancelSubsciptionMessage { get; private set; }

    public int ReminderDay { get; private set; }

    public WebServices.Plan FallbackPlan { get; private set; }

    public ICommand UpgradeCommand { get; private set; }

    public bool HasTrial { get; private set; }

    public bool PerformClose
    {
        get => performClose;
        set => SetProperty(ref performClose, value);
    }

    private WebServices.Currency currency;

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // Any other parameter type leaves every field and display property unset, and no shown
        // event is tracked.
        if (parameters is FallbackDialogParameters p)
        {
            fallbackInApp = p.FallbackInApp;
            userFlowData = p.UserFlowData;
            discountCode = p.DiscountCode;
            FallbackPlan = p.FallbackPlan;
            currency = p.Currency;

            // Any non-zero trial period, counted in days as the AddDays call below uses it,
            // selects the trial texts.
            HasTrial = FallbackPlan.TrialPeriod != 0;

            // Dates use the culture named by the app's language code; if that name is not a valid
            // culture, the exception is reported and the current culture is kept.
            var cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                cultureInfo = new System.Globalization.CultureInfo(FourLetterLanguageProvider.Instance.Code);
            }
            catch (Exception e)
            {
                MsTelemetry.SendException(e);
            }

            if (HasTrial)
            {
                // E.g. a 14-day trial puts the cancel date 14 days from now, reuses it as the next
                // payment date and sets ReminderDay to 11; a trial of 3 days or fewer gives zero
                // or a negative day.
                var cancelSubscriptionDate =
                    DateTime.Now.AddDays(FallbackPlan.TrialPeriod)
                        .ToString("dd MMMM yyyy", cultureInfo);

                CancelSubsciptionMessage = string.Format(
                    LocalizersRegistry.Localize("TrialFallbackCancelSubscription"),
                    cancelSubscriptionDate);

                NextPaymentDate = cancelSubscriptionDate;
                ReminderDay = FallbackPlan.TrialPeriod - 3;
            }
            else
            {
                // Without a trial the next payment is one month from now, formatted with an
                // abbreviated month name, unlike the full month name in the trial date.
                NextPaymentDate = DateTime.Now.AddMonths(1)
                    .ToString("dd MMM yyyy", cultureInfo);
                CancelSubsciptionMessage = LocalizersRegistry.Localize("MonthlyFallbackCancelSubscription");
            }

            // Exactly one account uses the singular label; any other count, zero included, is
            // inserted into the plural format.
            if (FallbackPlan.AdditionalInfo.NumberOfAccounts == 1)
            {
                NumberOfUsersMessage = LocalizersRegistry.Localize("OneUserLabel");
            }
            else
            {
                NumberOfUsersMessage =
                    string.Format(LocalizersRegistry.Localize("ManyUsersLabel"),
                        FallbackPlan.AdditionalInfo.NumberOfAccounts);
            }
            
            ga4Analytics.TrackPremiumShownStep2(userFlowData, ScreenName, HasTrial);
        }
    }
   

    private async void Upgrade()
    {
        // The click is tracked and PerformClose raised before the cart call, so both happen even
        // when the upgrade fails.
        ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, HasTrial, timeOfCreationUtc.SinceUtcNow());
        PerformClose = true;

        try
        {
            // Built from the plan and currency captured when the dialog opened, together with the
            // A/B group, discount code and in-app value stored then.
            var cartRedirectParams = new CartRedirectParams(FallbackPlan.AdditionalInfo.PurchaseProduct,
                FallbackPlan.BillingPeriod, FallbackPlan.TrialPeriod, currency.Code, FallbackPlan.Price.Sell,
                FallbackPlan.AdditionalInfo.StorageInBytes, FallbackPlan.AdditionalInfo.DevicesMobile > 0);

            var cartParams = new CartParams(abTestGroup, discountCode, HasTrial, fallbackInApp,
                "fb", cartRedirectParams, false, true);

            // Because this method is async void and nothing awaits it, any failure from building
            // the parameters or from the upgrade ends in the catch below.
            await cartUpgrade.Upgrade(cartParams, userFlowData, null, WindowStartupLocation.CenterOwner);
        }
        catch
        {
            // ignore
        }
    }
}
