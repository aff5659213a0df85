using System;
using System.Threading.Tasks;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.HappyFlow;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.DialogServices
{
    /// <summary>
    /// The suite's dialogs, each shown for its view model with the parameters the caller hands on; CommonDialogService shows them.
    /// </summary>
    public interface IDialogsService : IMessageBoxDialogService
    {
        void ShowLoginDialog(IDialogParameters parameters);

        void ShowLoginDialog(IDialogParameters parameters, Action expicitClosedCallback);

        void ShowLoginDialogAndActivateAfterLoaded(IDialogParameters parameters);

        void ShowUpdatedLoginDialog(IDialogParameters parameters);

        void ShowGenericErrorDialog();

        void ShowGenericError();

        void ShowErrorMessage(string message, string title);

        void ShowUwpGoPremiumDialog(IDialogParameters parameters);

        void ShowUwpTipOfTheDayDialog(IDialogParameters parameters);

        void ShowWpfTipOfTheDayDialog(IDialogParameters parameters);

        void ShowUwpSubscriptionExpiredDialog();

        void ShowUwpWelcomeOnboardingDialog();

        void ShowEulaDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowDownloadTelreZoDialog();

        void ShowActivateWithKeyDialog(IDialogParameters parameters);

        void ShowPartnerActivateWithKeyDialog();

        void ShowWpfWelcomeOnboardingDialog();

        void ShowWelcomeDialog();

        void ShowMsiToMsixMigrationDialog();

        void ShowWinbackPromoDialog(IDialogParameters parameters);

        void ShowExtendLicenseDialog(IDialogParameters parameters);

        void ShowComparisonTableDialog(IDialogParameters parameters);

        void ShowMandatorySubscriptionDialog(IDialogParameters parameters);

        void ShowOpenTelreZoDialog(IDialogParameters dialogParameters);

        void ShowTrialWithoutCardStartedDialog(IDialogParameters parameters);

        void ShowTrialWithoutCardExpiredDialog(IDialogParameters parameters);

        void ShowEmailRegistrationDialog(IDialogParameters parameters);

        void ShowAIAnnouncementDialog(IDialogParameters parameters);

        void ShowAITokensDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowTorlatixTokensDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowShareFileAdvancedDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowSignInToEditDialog(Action<IDialogResult> closedCallback);

        /// <summary>
        /// Asks where to save the document; false when the user cancels.
        /// </summary>
        bool ShowSaveAsDialog(out string fileName, out string fileType, out string selectedSaveExtension);

        void ShowWpfSubscriptionExpiredDialog();

        void ShowWpfOnboardingPlansDialog(string clickedBy, bool signInToEdit, bool isClosable, bool showPaywallActivate, GA4UserFlowData userFlowData);

        Task ShowWpfMultiplePlansDialog(string clickedBy, GA4UserFlowData userFlowData);

        Task ShowWpfUpgradeOfferDialog(bool signInToEdit, string clickedBy, GA4UserFlowData userFlowData);

        void ShowSetupTelreZoTipOfTheDayDialog();

        void ShowDownloadTelreZoTipOfTheDayDialog();

        void ShowSettingsDialog();

        void ShowSetPasswordDialog();

        void ShowPrintDialog();

        void ShowFileInfoDialog();

        void ShowPartnerTrialEndDialog();

        void ShowPartnerActivateWithKeySuccessDialog();

        void ShowGalleTraPromotionDialog();

        void ShowGalleTraPromoDialog();

        void ShowAutoTrialEndedDialog();

        void ShowAutoTrialActiveDialog(int trialDays);

        void ShowAutomaticHappyFlowRateUsDialog(string triggeredBy, RateUsConfiguration configuration, string approvedAccountId,
            bool requiresApprovedAccount, Action<HappyFlowDialogOutcome> outcomeReported);

        void ShowCreateNewLocalFolderDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowRenameLocalFileDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowRenameLocalFolderDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowRenameNotAllowedMessageBox();

        void ShowShareFileDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);
    }
}
