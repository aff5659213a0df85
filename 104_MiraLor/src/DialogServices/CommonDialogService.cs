/*
 * Opens the application's dialogs, message boxes, wizards and progress windows for many service
 * interfaces at once. Most methods create a view, resolve its view model from the global service
 * locator through GetInstance, and pass both to the protected ShowDialog helper, which makes the
 * currently active window the parent before delegating to the base class. Wizard views go through
 * ShowWizard, which opens the view model with the parameters and then shows the window itself.
 * Message boxes go through GaldeTix, owned by the active window when one exists. The
 * exported-document flow shares one lazily built ExportedFileActions object, whose construction
 * wires a callback back into the promotion dialog.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Modules;
using QuareFen.Windows.Registries;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.Windows;
using MiraLor.AutoUpdate.UI;
using MiraLor.Banderols.UI.ExtendLicenseBanderol;
using MiraLor.Banderols.UI.InstallTelreZoBanderol;
using MiraLor.Cloud;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.AIAnnouncement;
using MiraLor.Controls.Dialogs.AIAssistant;
using MiraLor.Controls.Dialogs.Consumables;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.SwitchAccount;
using MiraLor.Controls.Dialogs.MandatorySubscription;
using MiraLor.Controls.Dialogs.GalleTraPromo;
using MiraLor.Controls.Dialogs.GalleTraPromotion;
using MiraLor.Controls.Dialogs.MsiToMsixMigration;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.OneOffUpsell;
using MiraLor.Controls.Dialogs.PartnerActivateWithKeyDialog;
using MiraLor.Controls.Dialogs.PartnerMonetization;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.PlatformWarning;
using MiraLor.Controls.Dialogs.RateUs;
using MiraLor.Controls.Dialogs.SavedWithWatermark;
using MiraLor.Controls.Dialogs.SetPassword;
using MiraLor.Controls.Dialogs.SubscriptionExpired;
using MiraLor.Controls.Dialogs.SubscriptionExpired.Expired;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.TorlatixConsumables;
using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.UserResearch;
using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.Controls.Dialogs.Views;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.Common.Views;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Controls.FileMenuWindow.SaveAs.Views;
using MiraLor.Dialogs.ViewModels;
using MiraLor.Dialogs.ViewModels.ConvertPdf;
using MiraLor.Dialogs.ViewModels.Views;
using MiraLor.Dialogs.Views;
using MiraLor.Exceptions;
using MiraLor.FileDialogs;
using MiraLor.HappyFlow;
using MiraLor.Installations;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.FilesConversion;
using MiraLor.ViewModels;
using MiraLor.Views;
using MiraLor.WebServices;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.SignInToEdit;
using MiraLor.WindowsStore.TipsOfTheDay;
using MiraLor.WindowsStore.WelcomeOnboarding;
using OfficeSuite.TagManager.RateUs;

using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using System.Windows.Threading;

using CommonServiceLocator;
using QuareFen;

namespace MiraLor.DialogServices
{
    /// <summary>
    /// Besides showing dialogs, a few members do other work: ShowDefaultAppDialog changes file
    /// associations, and CreateFileOpenProgress returns a progress object and token. The virtual
    /// members and the protected constructor let a derived service replace single dialogs or
    /// provide its own export actions.
    /// </summary>
    public class CommonDialogService : DialogServiceBase, IDialogsService, IMessageBoxDialogService, IGenericErrorService, ILibrariesUsedDialogService, IUpdateDialogService,
        IEulaDialogService, IWhatIsNewDialogService, IDriveTipOfTheDayDialogService, IMultiplePlansDialogService, IDocumentDialogService,
        IActivateKeyDialogService, IPaymentDialogService, ILoginDialogService, ILoginAgainDialogService, IKeyRequiredRetailDialogService,
        IShowFileVersionsDialog, IShowFileInfoDialog, IShowSettingsDialog, IShowPrintDialog, IRecordFeedbackWindowService
    {
        /// <summary>
        /// Null until ExportedActions is first read, unless the protected constructor has already
        /// supplied it; after that the same instance serves every export dialog shown by this
        /// service.
        /// </summary>
        private ExportedFileActions exportedFileActions;

        /// <summary>
        /// Leaves exportedFileActions null, so ExportedActions builds the default set on first use.
        /// </summary>
        public CommonDialogService()
        {
        }

        protected CommonDialogService(ExportedFileActions exportedFileActions)
        {
            // A null argument is rejected here, so a derived service that passes its own actions
            // never falls back to the lazily built default.
            this.exportedFileActions = exportedFileActions ?? throw new ArgumentNullException(nameof(exportedFileActions));
        }

        /// <summary>
        /// Passed into ExportedFileActions when the default set is built. Because that happens on
        /// first use rather than at construction, the value an override returns is read at that
        /// moment and then kept for the life of the service.
        /// </summary>
        protected virtual Action OfficeInstallPromotion => null;

        /// <summary>
        /// The ??= assignment builds the default actions once and stores them in the field. The
        /// last argument lets the actions show the promotion dialog in its download mode; that
        /// overload returns true only when that dialog closes with a true result.
        /// </summary>
        private ExportedFileActions ExportedActions => this.exportedFileActions ??= new ExportedFileActions(
                    new ProcessStarter(),
                    new InstallationChecker(new QuarefenRegistries()),
                    InstanceRunner.Runner.OpenLocalFileAsync,
                    OfficeInstallPromotion,
                    ()=> ShowGalleTraPromotionDialog(true));

        /// <summary>
        /// Owner is the active window, falling back to the main window. The method blocks until the
        /// modal dialog closes and then reports whichever action the user chose there.
        /// </summary>
        public virtual ExportedFileAction ShowExportedFileDialog(string fileName, bool canOpen, bool hasLocalFile, string message = null)
        {
            Window activeWindow = GetActiveWindow() ?? GetMainWindow();
            var dialog = new DocumentExportedDialog(fileName, canOpen, hasLocalFile, message) { Owner = activeWindow };
            dialog.ShowDialog();
            return dialog.SelectedAction;
        }

        /// <summary>
        /// module defaults to Modules.PdfExtra when the caller omits it.
        /// </summary>
        public async Task ShowDocumentExportedDialogAsync(string filePath, Modules? module = Modules.PdfExtra, bool savedInCloud = false)
        {
            // Declared outside the try so the catch can tell where a failure happened: still null
            // means the dialog itself failed, otherwise it holds the action that was running.
            ExportedFileAction? action = null;
            try
            {
                ExportedFileActions actions = this.ExportedActions;

                // A document saved in the cloud gets both flags false: it cannot be opened from
                // here and has no local file. For a local save, canOpen depends on what
                // ExportedFileActions allows for the module.
                action = ShowExportedFileDialog(
                    Path.GetFileName(filePath),
                    actions.CanOpen(module) && !savedInCloud,
                    !savedInCloud);

                // Close means the user just dismissed the dialog, so nothing is executed and
                // nothing is reported.
                if (action == ExportedFileAction.Close)
                {
                    return;
                }

                // ShowExportedFileDialog returns a non-nullable value, so Value always succeeds
                // here. Exceptions thrown while awaiting ExecuteAsync land in the same catch as
                // dialog failures.
                await actions.ExecuteAsync(action.Value, filePath, module);
            }
            catch (Exception ex)
            {
                // Failures are reported instead of rethrown, so callers awaiting this task never
                // see them.
                this.ReportExportedFileFailure(action, ex);
            }
        }

        protected virtual void ReportExportedFileFailure(ExportedFileAction? action, Exception exception)
        {
            const string tag = "ShowDocumentExportedDialogAsync";
            // When action is null, the message names "ShowDialog" as the failed step; otherwise it
            // names the action, for example 'Failed to complete export success action 'Close'.'
            // would read with that action's name.
            Log.WriteError(tag, $"Failed to complete export success action '{action?.ToString() ?? "ShowDialog"}'.", exception);
            // After logging, the user sees the standard error message box, owned by the active
            // window when there is one.
            this.ShowGenericError();
        }

        public void ShowFileVersionsDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            var dialog = new FileVersionsWindow();

            // Every dialog in this class gets its view model from the service locator; whether
            // that is a new object each time depends on how the type is registered.
            var viewModel = GetInstance<FileRevisionsViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public Window ShowRecordFeedbackWindow(RecordFeedbackViewModel viewModel, IDialogParameters parameters)
        {
            // Prefers the active window so the feedback window opens over whatever the user is
            // looking at.
            var mainWindow = GetActiveWindow() ?? GetMainWindow();

            // With no active and no main window there is nothing to anchor to, so no window is
            // created and callers must handle the null return.
            if (mainWindow == null)
            {
                return null;
            }

            var window = new RecordFeedbackWindow(viewModel, mainWindow);

            // Uses ShowWindow with an explicit owner rather than the ShowDialog helper, and the
            // window is returned so the caller keeps a handle on it; the empty callback ignores
            // the result.
            ShowWindow(window, viewModel, parameters, dialogResult =>
            {
            }, mainWindow);

            return window;
        }

        public void ShowSendProgress(OperationViewModel operation)
        {
            // Same owner rule as the export dialog: active window first, main window otherwise.
            var activeWindow = GetActiveWindow() ?? GetMainWindow();
            var dialog = new ProgressDialog(operation) { Owner = activeWindow };

            // Blocks until the progress dialog closes.
            dialog.ShowDialog();
        }

        public void ShowCreateNewLocalFolderDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            // The same NewFolderDialog view serves local and cloud folder creation; only the view
            // model type differs.
            var dialogView = new NewFolderDialog();
            var viewModel = GetInstance<NewLocalFolderViewModel>();

            this.ShowDialog(dialogView, viewModel, parameters, closedCallback);
        }

        public GaldeTixResult ShowMessageBox(string message, string title, GaldeTixImage icon, string defaultButton, string? cancelButton = null, string? middleButton = null)
        {
            // An active window becomes the owner so the box stays on top of it; without one the
            // ownerless overload is used.
            var activeWindow = GetActiveWindow();
            // The returned result tells which of the up to three named buttons was pressed;
            // cancelButton and middleButton are optional.
            return activeWindow != null
                ? GaldeTix.Show(activeWindow, message, title, icon, defaultButton, cancelButton, middleButton)
                : GaldeTix.Show(message, title, icon, defaultButton, cancelButton, middleButton);
        }

        public GaldeTixResult ShowMessageBox(string message, string title, GaldeTixButton button, GaldeTixImage icon)
        {
            // Same owner choice as the overload above, but with a predefined button set instead of
            // named buttons.
            var activeWindow = GetActiveWindow();
            return activeWindow != null
                ? GaldeTix.Show(activeWindow, message, title, button, icon)
                : GaldeTix.Show(message, title, button, icon);
        }

        /// <summary>
        /// Always owned by EldaNix.Current.MainWindow, never by the active window, and the caller
        /// does not receive the result.
        /// </summary>
        public void ShowErrorMessage(string message, string title) =>
            GaldeTix.Show(EldaNix.Current.MainWindow, message, title, GaldeTixButton.OK, GaldeTixImage.Hand);

        public void ShowRenameLocalFileDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            // Rename dialogs reuse one file view and one folder view; the view model decides
            // whether the target is local or in the cloud.
            var dialogView = new RenameFileDialog();
            var viewModel = GetInstance<RenameLocalFileViewModel>();

            this.ShowDialog(dialogView, viewModel, parameters, closedCallback);
        }

        public void ShowRenameLocalFolderDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            var dialogView = new RenameFolderDialog();
            var viewModel = GetInstance<RenameLocalFolderViewModel>();

            this.ShowDialog(dialogView, viewModel, parameters, closedCallback);
        }

        public void ShowNewCloudFolderDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            var dialogView = new NewFolderDialog();
            var viewModel = GetInstance<NewCloudFolderViewModel>();

            this.ShowDialog(dialogView, viewModel, parameters, closedCallback);
        }

        public void ShowRenameCloudFolderDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            // Cloud folders get the folder rename view with the cloud directory view model,
            // mirroring the local case above.
            var dialogView = new RenameFolderDialog();
            var viewModel = GetInstance<RenameCloudDirectoryViewModel>();

            this.ShowDialog(dialogView, viewModel, parameters, closedCallback);
        }

        public void ShowRenameCloudFileDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            var dialogView = new RenameFileDialog();
            var viewModel = GetInstance<RenameCloudFileViewModel>();

            this.ShowDialog(dialogView, viewModel, parameters, closedCallback);
        }

        public void ShowSignInToEditDialog(Action<IDialogResult>? closedCallback)
        {
            // Takes no parameters, so the view model is opened with null.
            var dialog = new SignInToEditDialog();
            var viewModel = GetInstance<SignInToEditDialogViewModel>();

            this.ShowDialog(dialog, viewModel, null, closedCallback);
        }

        public void ShowContinueEditingDialog(Action<IDialogResult>? closedCallback)
        {
            var dialog = new ContinueEditingDialog();
            var viewModel = GetInstance<ContinueEditingDialogViewModel>();

            this.ShowDialog(dialog, viewModel, null, closedCallback);
        }

        public void ShowShareFileDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            var dialog = new ShareFileDialog();
            var viewModel = GetInstance<ShareFileViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public void ShowShareFileAdvancedDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            var dialog = new ShareFileAdvancedDialog();
            var viewModel = GetInstance<ShareFileAdvancedViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// The suite's welcome is its onboarding; an edition with a welcome dialog of its own overrides this.
        /// </summary>
        public virtual void ShowWelcomeDialog() => ShowWpfWelcomeOnboardingDialog();

        public void ShowWpfWelcomeOnboardingDialog()
        {
            // The WPF and Microsoft Store onboarding share this view; they differ only in the view
            // model.
            var dialog = new WelcomeOnboardingDialog();
            var viewModel = GetInstance<WpfWelcomeOnboardingViewModel>();

            // The empty callback means nothing is done with the outcome of the onboarding dialog.
            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowUwpWelcomeOnboardingDialog()
        {
            var dialog = new WelcomeOnboardingDialog();
            // Same view as the WPF onboarding, bound to the Microsoft Store view model instead.
            var viewModel = GetInstance<MicrosoftStoreWelcomeOnboardingViewModel>();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        /// <summary>
        /// Virtual, so a derived service can show a different license dialog; the caller's callback
        /// receives the result.
        /// </summary>
        public virtual void ShowEulaDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback)
        {
            var dialog = new EulaDialog();
            var viewModel = GetInstance<EulaDialogViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// No owner window and no result are given back, unlike the other ShowMessageBox overloads.
        /// </summary>
        public void ShowMessageBox(string message, string title) => GaldeTix.Show(message, title);

        public void ShowRenameNotAllowedMessageBox()
        {
            // Both texts come from the shared localized resources, so the box follows the UI
            // language.
            string message = SharedStrings.ActionIsNotAllowedBecauseFileIsOpened;
            string caption = SharedStrings.RenameDialogTitle;
            GaldeTix.Show(message, caption, GaldeTixButton.OK, GaldeTixImage.Asterisk);
        }

        public void ShowLibrariesUsed(string html)
        {
            // The HTML is set before the modal dialog opens so it is shown as soon as the window
            // appears; no owner is set.
            var _librariesWindow = new LibrariesUsedDialog();
            _librariesWindow.SetHtml(html);
            _librariesWindow.ShowDialog();
        }

        public virtual void ShowUpdateDialog(string releaseNotes, Action<IDialogResult>? closedCallback)
        {
            // Built directly from the release notes rather than taken from the service locator,
            // because the notes are constructor data.
            var viewModel = new ReleaseNotesViewModel(releaseNotes);

            var view = new ReleaseNotesDialog();

            this.ShowDialog(view, viewModel, null, closedCallback);
        }

        public void ShowWhatIsNew(string url)
        {
            const string tag = nameof(ShowWhatIsNew);
            // The URL is written to the release log before the window loads it.
            Log.WriteRelease(tag, $"Open url = {url}");
            var window = new WhatIsNewWindow();
            window.SetUrl(url);
            window.ShowDialog();
        }

        public void ShowSetupTelreZoTipOfTheDayDialog()
        {
            // A registered ITelreZoSetupTipOffer takes over completely: the first one found makes
            // its offer and no dialog is shown.
            var offer = ServiceLocator.Current.GetAllInstances<ITelreZoSetupTipOffer>().FirstOrDefault();

            if (offer != null)
            {
                offer.Offer();
                return;
            }

            // Reached only when no offer is registered.
            var dialog = new SetupTelreZoTipOfTheDayDialog();
            var viewModel = GetInstance<SetupTelreZoTipOfTheDayViewModel>();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowDownloadTelreZoTipOfTheDayDialog()
        {
            var dialog = new DownloadTelreZoTipOfTheDayDialog();
            var viewModel = GetInstance<DownloadTelreZoTipOfTheDayViewModel>();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowExtendLicenseDialog(IDialogParameters parameters)
        {
            // The caller's parameters go to the view model and the result is discarded.
            var viewModel = GetInstance<ExtendLicenseDialogViewModel>();
            var dialog = new ExtendLicenseDialog();

            this.ShowDialog(dialog, viewModel, parameters, result =>
            {
            });
        }

        public void ShowOpenTelreZoDialog(IDialogParameters dialogParameters)
        {
            var dialogView = new OpenTelreZoDialog();
            var viewModel = GetInstance<OpenTelreZoViewModel>();

            this.ShowDialog(dialogView, viewModel, dialogParameters, dialogResult =>
            {
            });
        }

        public void ShowGenericError()
        {
            // Reuses the owner-aware message box overload with the shared generic error text and
            // an error icon.
            this.ShowMessageBox(SharedStrings.OSM_GenericErrorMessage, SharedStrings.ErrorTitle, GaldeTixButton.OK, GaldeTixImage.Hand);
        }

        public void ShowNoConnectionError()
        {
            // Same layout as the generic error, with the no-connection text.
            this.ShowMessageBox(SharedStrings.NoConnectionError, SharedStrings.ErrorTitle, GaldeTixButton.OK, GaldeTixImage.Hand);
        }

        public void ShowGenericErrorDialog()
        {
            // A dedicated window rather than a message box, shown modally without view model or
            // owner.
            new GenericErrorDialog().ShowDialog();
        }

        public void ShowDownloadTelreZoDialog()
        {
            var dialogView = new DownloadTelreZoWindow();
            var viewModel = GetInstance<DownloadTelreZoViewModel>();
            this.ShowDialog(dialogView, viewModel, null, result =>
            {
            });
        }

        public void ShowDownloadBrivoViaFileDialog(IDialogParameters parameters, Action<IDialogResult>? result)
        {
            // Reuses the generic ProgressWindow view with the download view model; the caller's
            // callback gets the result.
            var viewModel = GetInstance<DownloadMscFileViewModel>();
            var dialog = new ProgressWindow();
            this.ShowDialog(dialog, viewModel, parameters, result);
        }

        public virtual Task ShowPlansDialog(string clickedBy, GA4UserFlowData userFlowData)
        {
            // Marks the analytics flow data before showing anything, so the hint type is recorded
            // even if the dialog fails to open.
            userFlowData.TryAddHintType("Multiple plans");

            try
            {
                // Showing happens synchronously; the returned task is already complete when this
                // method returns.
                this.ShowMultiplePlansDialog(clickedBy, userFlowData);
            }
            catch (Exception ex)
            {
                // Errors are logged under this method's name and then replaced by the generic
                // error dialog, so callers never see an exception from here.
                Log.WriteError(nameof(ShowPlansDialog), "Failed to show multiple plans dialog.", ex);
                ShowGenericErrorDialog();
            }

            return Task.CompletedTask;
        }

        public void ShowComparisonTableDialog(IDialogParameters parameters)
        {
            var viewModel = GetInstance<ComparisonTableDialogViewModel>();
            var dialog = new ComparisonTableDialog();
            this.ShowDialog(dialog, viewModel, parameters, result =>
            {
            });
        }

        /// <summary>
        /// Flags passed: no sign-in to edit, no onboarding, closable, no paywall activation.
        /// </summary>
        private void ShowMultiplePlansDialog(string clickedBy, GA4UserFlowData userFlowData)
            => this.ShowMultiplePlansCore(clickedBy, false, false, true, false, userFlowData);

        public void ShowWpfOnboardingPlansDialog(string clickedBy, bool signInToEdit, bool isClosable, bool showPaywallActivate, GA4UserFlowData userFlowData)
        {
            // Same hint type as the regular plans dialog, so both entry points share one analytics
            // label.
            userFlowData.TryAddHintType("Multiple plans");
            try
            {
                // The onboarding flag is fixed to true; the other three flags come from the
                // caller.
                this.ShowMultiplePlansCore(clickedBy, signInToEdit, true, isClosable, showPaywallActivate, userFlowData);
            }
            catch
            {
                // Unlike ShowPlansDialog, the failure is not logged before the generic error
                // dialog is shown.
                ShowGenericErrorDialog();
            }
        }

        /// <summary>
        /// Every plans entry point ends here, so the discount code is looked up fresh each time the
        /// dialog opens.
        /// </summary>
        private void ShowMultiplePlansCore(string clickedBy, bool signInToEdit, bool showOnboarding, bool isClosable, bool showPaywallActivate, GA4UserFlowData userFlowData)
        {
            string discountCode = GetInstance<IDiscountCodeProvider>().GetDiscountCode();
            // The boolean arguments go to the parameters in a different order than this method
            // takes them: signInToEdit, then flow data and discount code, then showOnboarding,
            // isClosable and showPaywallActivate.
            var parameters = new OfficeSuiteMultiplePlansDialogParameters(clickedBy, signInToEdit, userFlowData, discountCode, showOnboarding, isClosable, showPaywallActivate);
            var viewModel = GetInstance<MultiplePlansDialogViewModel>();
            var dialog = new MultiplePlansDialog();
            this.ShowDialog(dialog, viewModel, parameters, result =>
            {
            });
        }

        public virtual void ShowActivateWithKeyDialog(IDialogParameters parameters)
        {
            var viewModel = GetInstance<ActivateWithKeyWizardViewModel>();

            // parameters must be null or an ActivateKeyDialogParameters; any other type throws
            // InvalidCastException at this cast before any window is created.
            ActivateKeyDialogParameters keyParameters = (ActivateKeyDialogParameters)parameters;

            WizardDialogBase dialog = new ActivateWithKeyDialog();

            // The wizard gets the original parameters object, not the cast copy.
            this.ShowWizard(dialog, viewModel, parameters);
        }

        public bool? ShowSaveDialog(string title)
        {
            // A plain save dialog with the caller's title and no owner.
            var dialog = new SaveDialog
            {
                Title = title,
            };

            // Returns the nullable result of the modal dialog: true, false, or null depending on
            // how it closed.
            return dialog.ShowDialog();
        }

        public virtual void ShowUwpGoPremiumDialog(IDialogParameters parameters)
        {
            // Store wizards bypass the ShowDialog helper and use ShowWizard, so no parent window
            // is set here.
            var viewModel = GetInstance<MicrosoftStoreGoPremiumWizardViewModel>();

            WizardDialogBase dialog = new GoPremiumUWPDialog();

            this.ShowWizard(dialog, viewModel, parameters);
        }

        public virtual void ShowUwpSubscriptionExpiredDialog()
        {
            var viewModel = GetInstance<MicrosoftStoreSubscriptionExpiredWizardViewModel>();
            WizardDialogBase dialog = new MicrosoftStoreSubscriptionExpiredDialog();

            // Opened with null parameters, since the expired-subscription wizard takes none.
            this.ShowWizard(dialog, viewModel, null);
        }

        public virtual void ShowUwpTipOfTheDayDialog(IDialogParameters parameters)
        {
            var viewModel = GetInstance<MicrosoftStoreTipOfTheDayWizardViewModel>();
            var dialog = new MicrosoftStoreTipOfTheDayDialog();

            this.ShowWizard(dialog, viewModel, parameters);
        }

        public void ShowWpfTipOfTheDayDialog(IDialogParameters parameters)
        {
            // The WPF tip of the day always uses TipOfTheDayDialog, whereas ShowTipOfTheDayDialog
            // lets a subclass pick the view.
            var viewModel = GetInstance<TipOfTheDayDialogViewModel>();
            var dialog = new TipOfTheDayDialog();

            this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }

        public void ShowSwitchAccountDialog(IDialogParameters parameters)
        {
            var viewModel = GetInstance<SwitchAccountViewModel>();
            var dialog = new SwitchAccountDialog();

            this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }

        public async Task ShowWpfPersonalPromoDialog(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData)
        {
            // All four services are resolved before any await, so the view model inputs come from
            // the same locator state.
            IPersonalPromoConfigProvider personalPromoConfigProvider = GetInstance<IPersonalPromoConfigProvider>();
            IFeaturedInApp featuredInAppProvider = GetInstance<IFeaturedInApp>();
            IPricingInfoService offerService = GetInstance<IPricingInfoService>();
            ITrialAvailability trialAvailability = GetInstance<ITrialAvailability>();

            // The personal promo's discount code is used both to price the plans and in the dialog
            // parameters.
            string discountCode = personalPromoConfigProvider.GetPersonalPromoConfig().DiscountCode;
            string featuredId = featuredInAppProvider.GetFeaturedInApp();

            // Asks pricing for just the featured product with the discount applied; the first plan
            // in the result is treated as that product's plan.
            PlansInfo plansInfo = await offerService.GetPlansInfo(new List<string> { featuredId }, discountCode);
            Plan? planInfo = plansInfo?.Plans.Values.FirstOrDefault();
            // With no featured product nothing is shown and the method returns quietly.
            if (featuredId is not null)
            {
                // A plan counts as discounted whenever its price carries a discount type, whatever
                // that type is.
                bool hasDiscount = planInfo.Price.DiscountType is not null;
                // Trial eligibility is checked for the featured product id, not for the returned
                // plan.
                bool canStartTrial = trialAvailability.CanStartTrial(featuredId);
                var officeSuitePlanInfo = new OfficeSuitePlanInfo(planInfo, featuredId, canStartTrial, hasDiscount, plansInfo?.Currency, true);

                var viewModel = GetInstance<OfficeSuitePersonalPromoViewModel>();
                var dialog = new OfficeSuitePersonalPromoDialog();
                var parameters = new PersonalPromoDialogParameters(officeSuitePlanInfo, isAutoPrompted, clickedBy, userFlowData, discountCode);

                this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
                {
                });
            }
        }

        public void ShowLoginDialog(IDialogParameters parameters)
        {
            // CreateLoginDialog has already opened the view model, so the window is ready to show.
            var dialog = this.CreateLoginDialog(parameters);

            dialog.ShowDialog();
        }

        public void ShowRateUsDialog(string triggeredBy)
        {
            var viewModel = GetInstance<RateUsDialogViewModel>();
            var view = new RateUsDialog();
            // The rate-us dialog gets the trigger name and the current four-letter language code
            // from the localization provider.
            var parameters = new RateUsDialogParameters(triggeredBy, OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code);
            this.ShowDialog(view, viewModel, parameters, dialogResult =>
            {
            });
        }

        public void ShowUserResearchDialog()
        {
            var viewModel = GetInstance<UserResearchDialogViewModel>();
            UserResearchDialog view = new ();

            // Opened with ShowWindow and the main window as owner, not through the ShowDialog
            // helper, and its outcome is ignored.
            this.ShowWindow(view, viewModel, null, dialogResult => { }, GetMainWindow());
        }

        public void ShowAutomaticHappyFlowRateUsDialog(
            string triggeredBy,
            RateUsConfiguration configuration,
            string approvedAccountId,
            bool requiresApprovedAccount,
            Action<HappyFlowDialogOutcome> outcomeReported)
        {
            var viewModel = GetInstance<HappyFlowRateUsDialogViewModel>();
            var view = new HappyFlowRateUsDialog();
            // The outcome callback travels inside the parameters; the closed callback below is
            // empty, so outcomes reach the caller only through outcomeReported.
            var parameters = new HappyFlowRateUsDialogParameters(
                triggeredBy,
                OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code,
                configuration,
                approvedAccountId,
                requiresApprovedAccount,
                outcomeReported);

            this.ShowDialog(view, viewModel, parameters, dialogResult =>
            {
            });
        }

        public void ShowLoginDialog(IDialogParameters parameters, Action expicitClosedCallback)
        {
            var window = this.CreateLoginDialog(parameters);

            // Declared as null first so the handlers can be referenced from inside a lambda; the
            // close-clicked handler only forwards to the caller's callback when one was passed.
            EventHandler closedClickedHandler = null;
            closedClickedHandler = (sender, e) =>
            {
                expicitClosedCallback?.Invoke();
            };

            EventHandler closedHandler = null;
            // When the window closes, both handlers unsubscribe themselves, so the window holds no
            // references to these closures afterward.
            closedHandler = (sender, e) =>
            {
                window.Closed -= closedHandler;
                window.CloseClicked -= closedClickedHandler;
            };

            // Subscribed before ShowDialog, because that call blocks until the window closes and
            // any later subscription would miss every event.
            window.Closed += closedHandler;
            window.CloseClicked += closedClickedHandler;

            // The callback fires only on an explicit close click; closing the window another way
            // does not invoke it.
            window.ShowDialog();
        }

        public void ShowLoginDialogAndActivateAfterLoaded(IDialogParameters parameters)
        {
            var window = this.CreateLoginDialog(parameters);

            // Declared as null first so the handler can remove itself.
            RoutedEventHandler loadedHandler = null;
            loadedHandler = (s, e) =>
            {
                // The handler removes itself first, so Activate runs only once, on the first
                // Loaded event, even if the window loads again.
                window.Loaded -= loadedHandler;
                window.Activate();
            };

            window.Loaded += loadedHandler;
            // The handler is attached before the blocking ShowDialog so it is in place when the
            // window first loads.
            window.ShowDialog();
        }

        public void ShowSaveAsDialog(SaveAsDialogParameters parameters = null, Action<IDialogResult>? closedCallback = null)
        {
            // Both arguments default to null, so a caller can open Save As with no parameters and
            // no callback.
            var viewModel = GetInstance<SaveAsDialogViewModel>();
            var dialog = new SaveAsDialog();
            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public void ShowSaveToTelreZoDialog(IDialogParameters parameters = null, Action<IDialogResult>? closedCallback = null)
        {
            var viewModel = GetInstance<SaveToTelreZoDialogViewModel>();
            var dialog = new SaveToTelreZoDialog();
            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public void ShowQuickSaveDialog(IDialogParameters parameters, Action<IDialogResult>? result)
        {
            var viewModel = GetInstance<QuickSaveViewModel>();
            var dialog = new QuickSaveDialog();
            this.ShowDialog(dialog, viewModel, parameters, result);
        }

        public void ShowSavedWithWatermarkDialog()
        {
            var dialog = new SavedWithWatermarkDialog();
            var viewModel = GetInstance<SavedWithWatermarkDialogViewModel>();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowOneOffAddOnDialog(string clickedBy, GA4UserFlowData userFlowData)
        {
            var dialog = new OneOffAddOnDialog();
            var viewModel = GetInstance<OneOffAddOnDialogViewModel>();

            // The trigger name and flow data are wrapped in dialog-specific parameters instead of
            // being passed in as IDialogParameters.
            this.ShowDialog(dialog, viewModel, new OneOffAddOnDialogParameters(clickedBy, userFlowData), dialogResult =>
            {
            });
        }

        public void ShowOneOffLifetimeDialog(string clickedBy, GA4UserFlowData userFlowData)
        {
            var dialog = new OneOffLifetimeDialog();
            var viewModel = GetInstance<OneOffLifetimeDialogViewModel>();

            this.ShowDialog(dialog, viewModel, new OneOffLifetimeDialogParameters(clickedBy, userFlowData), dialogResult =>
            {
            });
        }

        public void ShowAutoTrialActiveDialog(int trialDays)
        {
            var dialog = new AutoTrialActiveDialog();
            var viewModel = GetInstance<AutoTrialActiveDialogViewModel>();

            // The trial length reaches the view model through the parameters; the result is
            // discarded.
            this.ShowDialog(dialog, viewModel, new AutoTrialActiveDialogParameters(trialDays), dialogResult =>
            {
            });
        }

        public void ShowAutoTrialEndedDialog()
        {
            var dialog = new AutoTrialEndedDialog();
            var viewModel = GetInstance<AutoTrialEndedDialogViewModel>();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowPlatformWarningDialog()
        {
            var viewModel = GetInstance<PlatformWarningViewModel>();
            var dialog = new PlatformWarningDialog();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public bool AskUserToSaveACopy(string message)
        {
            // Only the SaveACopy button counts as consent; Cancel and any other way of closing
            // return false.
            if (this.ShowMessageBox(message, EldaNix.ApplicationName, GaldeTixButton.SaveACopyCancel, GaldeTixImage.Hand) == GaldeTixResult.SaveACopy)
            {
                return true;
            }

            return false;
        }

        public ConvertOptionsResult ShowSelectConvertOptionsDialog(SelectConvertOptionsDialogParameters parameters)
        {
            // Stays null unless the callback sets it. The value returned is whatever the callback
            // has stored by the time ShowDialog returns, and it is also null if the result is not
            // a ConvertOptionsResult.
            ConvertOptionsResult result = null;
            var view = new SelectConvertOptionsDialog();
            var viewModel = ServiceLocator.Current.GetInstance<SelectConvertOptionsDialogViewModel>();
            this.ShowDialog(view, viewModel, parameters, dialogResult =>
            {
                // The as cast yields null for any other result type instead of throwing.
                result = dialogResult as ConvertOptionsResult;
            });

            return result;
        }

        public void ShowTagManagerConfig()
        {
            var view = new TestTagManagerConfigDialog();
            // Resolves straight from ServiceLocator, which does the same as the GetInstance
            // helper.
            var viewModel = ServiceLocator.Current.GetInstance<OfficeSuiteTagManagerConfigViewModel>();
            this.ShowDialog(view, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowSetPasswordDialog()
        {
            var viewModel = GetInstance<SetPasswordViewModel>();
            var dialog = new SetPasswordDialog();
            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowWpfSubscriptionExpiredDialog()
        {
            WpfSubscriptionExpiredViewModel viewModel = GetInstance<WpfSubscriptionExpiredViewModel>();
            WpfSubscriptionExpiredDialog dialog = new();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowWinbackPromoDialog(IDialogParameters parameters)
        {
            var viewModel = GetInstance<WinbackPromoDialogViewModel>();
            var dialog = new WinbackPromoDialog();

            this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }


        /// <summary>
        /// The public entry always uses the non-download mode, which shows through the helper and
        /// has no result.
        /// </summary>
        public void ShowGalleTraPromotionDialog() => ShowGalleTraPromotionDialog(false);

        /// <summary>
        /// Two modes: download true shows the dialog directly and reports its result, false uses
        /// the usual helper and always returns false.
        /// </summary>
        private bool ShowGalleTraPromotionDialog(bool download)
        {
            var viewModel = GetInstance<GalleTraPromotionDialogViewModel>();
            var dialog = new GalleTraPromotionDialog(download);
            if (download)
            {
                // In download mode the view model is bound directly and no OnDialogOpened call is
                // made from here, unlike in ShowWizard and CreateLoginDialog.
                dialog.DataContext = viewModel;
                dialog.Owner = GetActiveWindow() ?? GetMainWindow();
                // A result of false or null, for example when the window is closed without a
                // choice, both come out as false.
                return dialog.ShowDialog() == true;
            }

            ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });

            return false;
        }

        public void ShowGalleTraPromoDialog()
        {
            // The promo dialog is bound to a view model named for loyalty, while the promotion
            // dialog above uses its own view model.
            var viewModel = GetInstance<LoyaltyPromoDialogViewModel>();
            var dialog = new GalleTraPromoDialog();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public (IOpenFileProgress Progress, CancellationToken CancellationToken) CreateFileOpenProgress()
        {
            // In an embedded tab launch the host reports progress, so no window is created and the
            // operation cannot be canceled from here.
            if (EmbeddedTabContent.IsEmbeddedTabLaunch)
            {
                return (new HostReportedOpenFileProgress(Application.Current.Dispatcher), CancellationToken.None);
            }
            else
            {
                var progressWindow = new ProgressWindow();
                var viewModel = new OpenFileProgressViewModel();
                // BeginInvoke queues the window instead of showing it now, so this method returns
                // the progress object and token to the caller before the window appears.
                Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                {
                    this.ShowDialog(progressWindow, viewModel, null, null);
                });

                // The view model serves as both the progress sink and the source of the
                // cancellation token, so canceling in the window reaches the open operation.
                return (viewModel, viewModel.CancellationToken);
            }
        }

        /// <summary>
        /// The caller's text and title in the standard error box; the pressed-button result is
        /// passed back.
        /// </summary>
        public GaldeTixResult ShowGenericError(string message, string title)
            => this.ShowMessageBox(message, title, GaldeTixButton.OK, GaldeTixImage.Hand);

        public void ShowMsiToMsixMigrationDialog()
        {
            // Opened with null parameters through ShowWizard, so no parent window is assigned.
            var viewModel = GetInstance<MsiToMsixMigrationWizardViewModel>();
            var dialog = new MsiToMsixMigrationWizardDialog();

            this.ShowWizard(dialog, viewModel, null);
        }

        public void ShowMandatorySubscriptionDialog(IDialogParameters parameters)
        {
            var viewModel = GetInstance<MandatorySubscriptionWizardViewModel>();
			var dialog = new MandatorySubscriptionDialog();

			this.ShowWizard(dialog, viewModel, parameters);
		}

		public void ShowPaymentDialog(IDialogParameters parameters, Action<IDialogResult>? closeCallback = null, WindowStartupLocation windowStartupLocation = WindowStartupLocation.CenterOwner)
        {
            // The startup position is set before showing; the default CenterOwner centers the
            // dialog on its parent.
            var dialog = new PaymentDialog()
            {
                WindowStartupLocation = windowStartupLocation,
            };

            var viewModel = GetInstance<StripePaymentDialogViewModel>();

            // Goes through the helper, so the parent is the active window and the caller's
            // callback receives the payment result.
            ShowDialog(dialog, viewModel, parameters, closeCallback);
        }

        public virtual Task ShowFallbackPaymentDialog(GA4UserFlowData userFlowData)
        {
            // Shows nothing and completes at once; only a derived service can give it behaviour.
            return Task.CompletedTask;
        }

        public virtual void ShowDefaultAppDialog(IDialogParameters parameters)
        {
            // Shows no dialog at all: it changes the default app directly, and parameters of any
            // other type are ignored.
            if (parameters is DefaultAppDialogParameters defaultAppParameters)
            {
                // An empty or null extension means the whole app becomes the default by name;
                // otherwise only that extension is associated.
                if (string.IsNullOrEmpty(defaultAppParameters.DefaultExtension))
                {
                    new DefaultAppService().SetDefaultApp(defaultAppParameters.AppName);
                }
                else
                {
                    new DefaultAppExtensionAssociationService().SetDefaultApp(defaultAppParameters.DefaultExtension);
                }
            }
        }

        public void ShowPartnerTrialEndDialog()
        {
            var viewModel = GetInstance<PartnerTrialEndDialogViewModel>();
            var dialog = new PartnerTrialEndDialog();

            ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        public void ShowTipOfTheDayDialog(IDialogParameters parameters)
        {
            var viewModel = GetInstance<TipOfTheDayDialogViewModel>();
            // The view comes from the virtual factory while the view model stays fixed, so a
            // subclass can swap only the view.
            var dialog = this.GetTipOfTheDayDialog();

            ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }

        public async Task<string> ShowConvertToOfficeDocument(FileConverterViewModel converter, FileConvertParameters parameters)
        {
            var exportDialog = new WorkingDialog();
            // Both formats are upper-case extensions, for example PDF and DOCX, which fill the
            // title placeholders.
            string sourceFileFormat = FileHelper.GetUpperCaseFileExtension(parameters.SourceFilePath);
            string destinationFileFormat = FileHelper.GetUpperCaseFileExtension(parameters.DestinationFilePath);
            exportDialog.Title = string.Format(SharedStrings.ConvertDialogTitle, sourceFileFormat, destinationFileFormat);

            // The conversion starts before the working dialog is shown, so it is already running
            // when the window opens.
            var convertTask = converter.Convert();
            // The continuation is scheduled on the current synchronization context, so Close runs
            // on the UI thread that owns the dialog once conversion ends, whether it succeeded or
            // failed.
            convertTask.ContinueWith(task =>
            {
                exportDialog.Close();
            }, TaskScheduler.FromCurrentSynchronizationContext());

            // The converter view model is bound to the working dialog, with no parameters and no
            // callback.
            this.ShowDialog(exportDialog, converter, null, null);

            // Awaiting the task rethrows any exception from the conversion to the caller.
            string resultPath = await convertTask;
            // An empty or null result path counts as failure; the message names the source
            // extension, for example ".xps conversion failed".
            if (string.IsNullOrEmpty(resultPath))
            {
                throw new DocumentConversionException($"{Path.GetExtension(parameters.SourceFilePath)} conversion failed");
            }

            // On success the caller gets the requested destination path from the parameters;
            // resultPath only serves as the success check.
            return parameters.DestinationFilePath;
        }

        public (bool IsAccepted, bool Except) ShowConvertAndOpenConfirmation(string sourceFileFormat)
        {
            // A modal warning box with OK and Cancel and a "don't ask again" checkbox, its text
            // filled with the source format.
            var dialog = new CheckBoxMessageBoxDialog2Window
            {
                Title = SharedStrings.ConvertAndOpenFile,
                Text = string.Format(SharedStrings.ConvertFileOnOpenConfirmationMessage, sourceFileFormat),
                CheckBoxText = SharedStrings.DontAskAgain,
                MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage.Warning,
                MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OKCancel,
            };

            dialog.ShowDialog();
            // The result is read after the modal dialog closes and must be a
            // CheckboxMessageBoxDialogResult for the cast to succeed.
            var dialogResult = (CheckboxMessageBoxDialogResult)dialog.GetResult();

            // The checkbox state is returned even when the user cancels, so callers can remember
            // the choice either way.
            return (dialogResult.MessageBoxResult == QuareFen.Wpf.Dialogs.MessageBoxResult.OK, dialogResult.CheckboxChecked);
        }

        public void ShowPartnerActivateWithKeyDialog()
        {
            var dialog = new PartnerActivateWithKeyDialog();
            var viewModel = GetInstance<PartnerActivateWithKeyDialogViewModel>();

            // A null callback is passed, so the result is not handed to anyone.
            ShowDialog(dialog, viewModel, null, null);
        }

        public void ShowPartnerActivateWithKeySuccessDialog()
        {
            var dialog = new PartnerActivationSuccessDialog();
            var viewModel = GetInstance<PartnerActivationSuccessDialogViewModel>();

            ShowDialog(dialog, viewModel, null, null);
        }

        public void ShowLogInAgainDialog()
        {
            var viewModel = GetInstance<LogInAgainViewModel>();
            var dialog = new LogInAgainDialog();

            this.ShowDialog(dialog, viewModel, null, dialogResult =>
            {
            });
        }

        protected virtual IDialogWindow GetTipOfTheDayDialog()
        {
            // The default tip-of-the-day view; overriding this swaps only the view in
            // ShowTipOfTheDayDialog.
            return new TipOfTheDayDialog();
        }

        protected void ShowDialog(IDialogWindow window, IDialogAware viewModel, IDialogParameters? parameters, Action<IDialogResult>? closedCallback)
        {
            // May be null when no window is active; it is passed on unchanged as the parent.
            var parentWindow = this.GetActiveWindow();

            base.ShowDialog(window, viewModel, parameters, closedCallback, parentWindow);
        }

        protected void ShowWizard(WizardDialogBase window, IDialogAware viewModel, IDialogParameters parameters)
        {
            // The view model is opened before it becomes the DataContext, so the wizard's bindings
            // see the parameters already applied.
            viewModel.OnDialogOpened(parameters);
            window.DataContext = viewModel;
            // Blocks until the wizard closes, which is why callers such as ShowAITokensDialog can
            // run code after this returns.
            window.ShowDialog();
        }

        /// <summary>
        /// The one place this class resolves from the global service locator; derived services use
        /// it too.
        /// </summary>
        protected T GetInstance<T>() => ServiceLocator.Current.GetInstance<T>();

        private LoginDialog CreateLoginDialog(IDialogParameters parameters)
        {
            var viewModel = this.GetInstance<LoginDialogViewModel>();

            var window = new LoginDialog();

            // As in ShowWizard, the view model is opened before binding, and the window is
            // returned without being shown so callers can attach handlers first.
            viewModel.OnDialogOpened(parameters);

            window.DataContext = viewModel;

            return window;
        }

        public bool ShowSaveAsDialog(out string fileName, out string fileType, out string selectedSaveExtension)
        {
            // The file selector is created with a null argument, and its answer is passed straight
            // back.
            SaveAsFileSelector saveAsFileSelector = new SaveAsFileSelector(null);

            // True only when the selector produced a file name; the out values are whatever the
            // selector assigned.
            if (saveAsFileSelector.TryGetFileName(
                out fileName,
                out fileType,
                out selectedSaveExtension))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Virtual, so a derived service can replace it; here it falls back to the plain login
        /// dialog.
        /// </summary>
        public virtual void ShowUpdatedLoginDialog(IDialogParameters parameters) => this.ShowLoginDialog(parameters);

        /// <summary>
        /// By default the WPF entry shares ShowPlansDialog, including its logging and error
        /// handling.
        /// </summary>
        public virtual Task ShowWpfMultiplePlansDialog(string clickedBy, GA4UserFlowData userFlowData) => this.ShowPlansDialog(clickedBy, userFlowData);

        /// <summary>
        /// The plans dialog, signed in to edit when asked, always closable, no paywall activation.
        /// </summary>
        public virtual Task ShowWpfUpgradeOfferDialog(bool signInToEdit, string clickedBy, GA4UserFlowData userFlowData)
        {
            // Has no try block, so unlike ShowPlansDialog any exception reaches the caller.
            userFlowData.TryAddHintType("Multiple plans");
            // Flags passed: signInToEdit as given, no onboarding, closable, no paywall activation.
            this.ShowMultiplePlansCore(clickedBy, signInToEdit, false, true, false, userFlowData);
            return Task.CompletedTask;
        }

        public void ShowAIAnnouncementDialog(IDialogParameters parameters)
        {
            var dialog = new AIAnnouncementDialog();
            // The caller's parameters go to the view model and the result is ignored.
            var viewModel = GetInstance<AIAnnouncementDialogViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }

        /// <summary>
        /// The wizard gives no result: the callback gets null once it has closed.
        /// </summary>
        public void ShowAITokensDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = GetInstance<AITokensDialogViewModel>();

            this.ShowWizard(new AITokensDialog(), viewModel, parameters);
            // Runs only after the modal wizard has returned, because ShowWizard blocks until it
            // closes.
            closedCallback?.Invoke(null);
        }

        /// <summary>
        /// The wizard gives no result: the callback gets null once it has closed.
        /// </summary>
        public void ShowTorlatixTokensDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            // The Torlatix wizard is bound to the consumables wizard view model.
            var viewModel = GetInstance<ConsumablesDialogWizardViewModel>();

            this.ShowWizard(new TorlatixConsumablesDialog(), viewModel, parameters);
            closedCallback?.Invoke(null);
        }

        public void ShowTrialWithoutCardStartedDialog(IDialogParameters parameters)
        {
            var dialog = new TrialWithNoCardStartedDialog();
            var viewModel = GetInstance<TrialWithoutCardStartedViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }

        public void ShowTrialWithoutCardExpiredDialog(IDialogParameters parameters)
        {
            var dialog = new TrialWithNoCardExpiredDialog();
            // The expired view is bound to the reminder view model and given the caller's
            // parameters.
            var viewModel = GetInstance<TrialWithoutCardReminderViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }

        public void ShowEmailRegistrationDialog(IDialogParameters parameters)
        {
            var dialog = new EmailRegistrationDialog();
            // The result is ignored; anything the registration produces must be handled in the
            // view model.
            var viewModel = GetInstance<EmailRegistrationViewModel>();

            this.ShowDialog(dialog, viewModel, parameters, dialogResult =>
            {
            });
        }

        /// <summary>
        /// Does nothing in this class; a derived service has to override it to show file info.
        /// </summary>
        public virtual void ShowFileInfoDialog()
        {
        }

        /// <summary>
        /// Does nothing in this class; a derived service has to override it to show settings.
        /// </summary>
        public virtual void ShowSettingsDialog()
        {
        }

        /// <summary>Shows the main window's file menu on its print page.</summary>
        public virtual void ShowPrintDialog()
        {
            (GetMainWindow() as MSWindow)?.ShowFileMenu(true, MiraLor.Controls.FileMenuWindow.FileMenuItemId.Print);
        }
    }
}
