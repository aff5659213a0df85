/*
 * First step of the Store tip-of-the-day wizard, which shows a tip with a premium offer and runs
 * the upgrade. On creation it builds the trial message and logs that the hint was shown. The
 * upgrade command is disabled while busy; it logs the click with the time since creation, then
 * either moves to the multiple-plans step or buys the single in-app product through the upgrader.
 * A successful purchase is logged and leads to the trial-started or purchase-succeeded step, and
 * any other status finishes the wizard.
 */
namespace MiraLor.WindowsStore.TipsOfTheDay;

using System;
using System.Windows.Input;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using Prism.Commands;
using Windows.Services.Store;

public class MicrosoftStoreTipOfTheDayViewModel : WizardStepViewModel
{
    private readonly IGA4Analytics ga4Analytics;
    private readonly bool hasMultiplePlans;
    private readonly UwpUpgrader microsoftStoreUpgrader;
    private readonly string inApp;
    private readonly IBrivoViaService brivoViaService;
    /// <summary>
    /// Set once at construction, so the click event reports how long the tip was on screen before
    /// the upgrade was pressed.
    /// </summary>
    private DateTime timeOfCreationUtc;
    private GA4UserFlowData userFlowData;

    public MicrosoftStoreTipOfTheDayViewModel(
        IStepTransition stepTransition,
        string defaultNavigateBackStep,
        TipOfTheDayViewModel tipOfTheDay,
        bool isTrialAvailable,
        UwpUpgrader microsoftStoreUpgrader,
        string inApp,
        StoreDurationUnit durationUnit,
        uint trialPeriod,
        IBrivoViaService brivoViaService,
        IGA4Analytics ga4Analytics,
        bool hasMultiplePlans)
        : base(stepTransition, defaultNavigateBackStep)
    {
        this.brivoViaService = brivoViaService;
        this.ga4Analytics = ga4Analytics;
        this.hasMultiplePlans = hasMultiplePlans;
        this.IsTrialAvailable = isTrialAvailable;
        this.timeOfCreationUtc = DateTime.UtcNow;
        this.microsoftStoreUpgrader = microsoftStoreUpgrader;
        this.inApp = inApp;
        this.TipOfTheDay = tipOfTheDay;
        // The trial length is converted to days for the message: two weeks give 14 and one month
        // gives 30. Any other unit throws from the constructor, so the step cannot be created.
        this.TrialMessage = string.Format(SharedStrings.TryOneMonthFreeTrial, this.GetTrialPeriodInDays(durationUnit, (int)trialPeriod));

        // ObservesProperty re-queries CanExecute whenever IsBusy changes, which disables the
        // button while an upgrade runs.
        this.UpgradeCommand = new DelegateCommand(this.Upgrade, () => !this.IsBusy)
            .ObservesProperty(() => this.IsBusy);

        this.userFlowData = new GA4UserFlowData(this.TipOfTheDay.Id, TriggeredBySource.Wizard);

        ga4Analytics.TrackPremiumHintShown(this.userFlowData, this.IsTrialAvailable);
    }

    public TipOfTheDayViewModel TipOfTheDay { get; }

    public ICommand UpgradeCommand { get; }

    public bool IsTrialAvailable { get; }

    public string TrialMessage { get; }

    public override string Id => nameof(TipOfTheDay);

    private async void Upgrade()
    {
        this.IsBusy = true;
        this.ga4Analytics.TrackPremiumHintClicked(this.userFlowData, this.IsTrialAvailable, this.timeOfCreationUtc.SinceUtcNow());

        // With a tip id of "Fonts" this gives "Tip of the Day.Fonts", which is handed on as the
        // next step id to both the multiple-plans step and the upgrader.
        var continueWizardNextStepId = $"Tip of the Day.{this.TipOfTheDay.Id}";

        if (this.hasMultiplePlans)
        {
            var nextStepQueryArgs = new UserFlowArguments(this.userFlowData, continueWizardNextStepId);
            this.stepTransition.GoToState("MultiplePlans", nextStepQueryArgs);
        }
        else
        {
            var upgradeResult = await this.microsoftStoreUpgrader.Upgrade(
                this.inApp,
                continueWizardNextStepId);
            // Any status other than Succeeded, such as a cancelled purchase, closes the wizard
            // with no further step.
            if (upgradeResult.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
            {
                // Uses the same mapping and payload fields as the TrackPurchaseSuccess extension,
                // passed positionally.
                string offerType = this.IsTrialAvailable ? "regular" : "upgrade";
                string offerTypeDetails = new GA4OfferTypeEvaluator().Evaluate(this.IsTrialAvailable);

                OfficeSuite.BrivoVia.Data.SavePayment.PaymentPayload paymentPayload = upgradeResult.PaymentData.Payment.Payload;

                this.ga4Analytics.TrackPurchaseSuccess(
                    offerType,
                    string.Empty,
                    paymentPayload.PurchaseProduct,
                    this.inApp,
                    paymentPayload.BillingPeriod,
                    paymentPayload.TrialPeriod,
                    this.userFlowData,
                    offerTypeDetails,
                    upgradeResult.StoreProduct.IsSubscription(),
                    upgradeResult.StoreProduct.IsTrial());

                if (this.IsTrialAvailable)
                {
                    var trialStartedArguments = new TrialStartedArguments(
                        upgradeResult.StoreProduct.GetTrialPeriodUnit(),
                        upgradeResult.StoreProduct.GetTrialPeriod());
                    // The trial step shows the trial unit and period taken from the purchased
                    // product.
                    this.stepTransition.GoToState("TrialStarted", trialStartedArguments);
                }
                else
                {
                    User user = this.brivoViaService.User;
                    // A user who is not signed in gets an empty alias in the purchase-succeeded
                    // arguments.
                    var alias = user.IsLogged ? user.CurrentAlias : string.Empty;

                    var associationResultArguments =
                        new AssociationResultArguments(upgradeResult.PaymentData.SavePaymentResult, alias);
                    this.stepTransition.GoToState("UwpPurchaseSucceeded", associationResultArguments);
                }
            }
            else
            {
                this.stepTransition.Finish();
            }
        }

        // Reached after either branch; in the multiple-plans branch this is right after the state
        // change, because no purchase is awaited there.
        this.IsBusy = false;
    }

    /// <summary>
    /// Counts a week as 7 days and a month as 30 days, and rejects every other unit.
    /// </summary>
    private int GetTrialPeriodInDays(StoreDurationUnit durationUnit, int trialPeriod)
    {
        switch (durationUnit)
        {
            case StoreDurationUnit.Week:
                return trialPeriod * 7;

            case StoreDurationUnit.Month:
                return trialPeriod * 30;
            default:
                throw new ArgumentException("Invalid duration unit");
        }
    }
}
