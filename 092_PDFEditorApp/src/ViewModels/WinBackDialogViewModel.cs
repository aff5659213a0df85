/*
 * Fills the win-back offer dialog from the promo state and the plan. The constructor stores its
 * inputs, runs Init to set texts, prices, button caption and image for the current WinbackState,
 * and builds ExtendLicenseCommand. When the dialog closes, SaveDialogSettings updates the display
 * counters kept by WinBackSettingsHelper. The per-day counter resets whenever the whole-day
 * distance to the win-back expiration changes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using PDFCommon.Settings;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.InApps;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Localization = OfficeSuite.Localization;
using WinbackState = MiraLor.Controls.Dialogs.WinBack.WinbackState;

namespace PDFEditorApp.ViewModels
{
    internal class WinBackDialogViewModel : DialogAware
    {
        private readonly IPromoAvailability promoAvailability;
        /// <summary>
        /// Supplies the trial period, discount and prices that Init shows.
        /// </summary>
        private readonly PdfExtraPlanInfo plan;

        private string subTitle;
        private string messageBody;
        private string discountedPrice;
        private string regularPrice;
        private string buttonText;
        private bool image1Visible;
        private ImageSource imageSource;

        public WinBackDialogViewModel(
            IPromoAvailability promoAvailability,
            ITrialAvailability trialAvailability,
            PdfExtraPlanInfo plan,
            PdfEditorDialogService dialogService)
        {
            this.promoAvailability = promoAvailability;
            this.plan = plan;

            // Init runs in the constructor, so all texts and the image are set as soon as the view
            // model exists.
            Init();

            ExtendLicenseCommand = new DelegateCommand(() =>
            {
                // The win-back dialog is closed with a null result before the plans dialog opens.
                // The source name passed along is "WinbackDialogFreeTrial" or
                // "WinbackDialogNoTrial", depending on trial availability.
                RaiseRequestClose(null);
                dialogService.ShowWpfMultiplePlansDialog("WinbackDialog" + (trialAvailability.IsTrialAvailable ? "FreeTrial" : "NoTrial"), new MiraLor.Utils.Analytics.GA4UserFlowData("winback dialog", MiraLor.Utils.Analytics.TriggeredBySource.WinbackDialog));
            });
        }

        public ICommand ExtendLicenseCommand { get; }
        public string SubTitle { get => subTitle; private set => SetProperty(ref subTitle, value); }
        public string MessageBody { get => messageBody; private set => SetProperty(ref messageBody, value); }
        public string DiscountedPrice { get => discountedPrice; private set => SetProperty(ref discountedPrice, value); }
        public string RegularPrice { get => regularPrice; private set => SetProperty(ref regularPrice, value); }
        public string ButtonText { get => buttonText; private set => SetProperty(ref buttonText, value); }
        public bool Image1Visible { get => image1Visible; private set => SetProperty(ref image1Visible, value); }
        public ImageSource ImageSource { get => imageSource; private set => SetProperty(ref imageSource, value); }

        public override void OnDialogClosed() => SaveDialogSettings();
        private void SaveDialogSettings()
        {
            // Whole days left until expiry, truncated toward zero: 3.7 days gives 3, and half a
            // day past expiry (-0.5) gives 0.
            var dayOffset = (int)(promoAvailability.WinBackExpirationDateTime - DateTime.UtcNow).TotalDays;
            var displaySettings = WinBackSettingsHelper.DialogSettings;

            // A new day offset starts a fresh per-day count, while DisplayCount is never reset
            // here. E.g. starting from zero, two showings at offset 3 and one at offset 2 leave
            // DisplayCountPerDay at 1 and DisplayCount at 3.
            if (displaySettings.DisplayDay != dayOffset)
            {
                displaySettings.DisplayDay = dayOffset;
                displaySettings.DisplayCountPerDay = 0;
            }

            displaySettings.DisplayCount++;
            displaySettings.DisplayCountPerDay++;

            // The modified settings are assigned back to WinBackSettingsHelper after both counters
            // change.
            WinBackSettingsHelper.DialogSettings = displaySettings;
        }
        private void Init()
        {
            // States other than the three handled here leave Title, texts, prices and button text
            // unchanged; only the image is still set.
            if (promoAvailability.WinbackState == WinbackState.pastFreeTrial)
            {
                Title = Localization.LocalizersRegistry.Localize("WinBackDialogTitle3");
                // In the trial state the subtitle carries the plan's trial period and both prices
                // are blanked.
                SubTitle = string.Format(Localization.LocalizersRegistry.Localize("WinBackDialogSubTitle2"), plan.TrialPeriod);
                MessageBody = Localization.LocalizersRegistry.Localize("WinBackDialogMessage3");

                RegularPrice = string.Empty;
                DiscountedPrice = string.Empty;
                ButtonText = Localization.LocalizersRegistry.Localize("TrialFallbackStartTrialButtonText");
            }
            else if (promoAvailability.WinbackState == WinbackState.pastPhase1)
            {
                Title = Localization.LocalizersRegistry.Localize("WinBackDialogTitle2");
                // pastPhase1 and phase1 share the subtitle format and prices, with the discount
                // formatted into the subtitle. They differ only in title, message and button
                // caption.
                SubTitle = string.Format(Localization.LocalizersRegistry.Localize("WinBackDialogSubTitle1"), plan.Price.Discount);
                MessageBody = Localization.LocalizersRegistry.Localize("WinBackDialogMessage2");

                RegularPrice = plan.Price.FullPrice;
                DiscountedPrice = plan.Price.FullPriceWithDiscount;
                ButtonText = Localization.LocalizersRegistry.Localize("SubscriptionExpiredDialogRenewButton");
            }
            else if (promoAvailability.WinbackState == WinbackState.phase1)
            {
                Title = Localization.LocalizersRegistry.Localize("WinBackDialogTitle1");
                SubTitle = string.Format(Localization.LocalizersRegistry.Localize("WinBackDialogSubTitle1"), plan.Price.Discount);
                MessageBody = Localization.LocalizersRegistry.Localize("WinBackDialogMessage1");

                RegularPrice = plan.Price.FullPrice;
                DiscountedPrice = plan.Price.FullPriceWithDiscount;
                ButtonText = Localization.LocalizersRegistry.Localize("ExtendLicenseBanderolButtonText");
            }

            // Only the extend state (phase1) uses WinBack.png. The trial (pastFreeTrial), renew
            // (pastPhase1) and every other state use WinBack2.png.
            ImageSource = promoAvailability.WinbackState == WinbackState.phase1
                ? DpiAwareImageTools.LoadImageWithExtension("WinBack.png")
                : DpiAwareImageTools.LoadImageWithExtension("WinBack2.png");
        }
    }
}
