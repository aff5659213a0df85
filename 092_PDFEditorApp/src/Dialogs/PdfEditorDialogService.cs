/*
 * Opens the editor's dialogs. Most Show methods pair a WPF window with a view model and hand both,
 * with optional parameters and a close callback, to the inherited ShowDialog helper. The view
 * model is either resolved from the service locator or constructed fresh. Wizard-style dialogs
 * bypass that helper: they pass parameters to the view model through OnWizardOpened or
 * OnDialogOpened, set the window's DataContext and call the window's own modal ShowDialog. The
 * plan-related methods first load pricing asynchronously through GetMultiplePlansParams, and any
 * exception inside them shows a generic error window instead of the dialog. A static flag shared
 * by all instances drops repeated plans-dialog requests while pricing is still loading.
 */
namespace PDFEditorApp.Dialogs
{
    #region

    using CommonServiceLocator;
    using Microsoft.Web.WebView2.Core;
    using QuareFen.Framework.Wpf.DialogService;
    using OfficeSuite.Localization;
    using OfficeSuite.TagManager;
    using PDFCommon;
    using PDFCommon.DialogServices;
    using PDFEditorApp.Dialogs.ActivateWithKey;
    using PDFEditorApp.Dialogs.LogIn;
    using PDFEditorApp.Dialogs.MultiplePlans;
    using PDFEditorApp.Dialogs.MultiplePlans.UpgradePlan;
    using PDFEditorApp.Dialogs.Parameters;
    using PDFEditorApp.Dialogs.SubscriptionExpired;
    using PDFEditorApp.Dialogs.SuccessWithMandatoryLogIn;
    using PDFEditorApp.InApps;
    using PDFEditorApp.NewFile;
    using PDFEditorApp.NewFile.Dialogs;
    using PDFEditorApp.NewFile.ViewModels;
    using PDFEditorApp.OfficeExportOverrides;
    using PDFEditorApp.ViewModels;
    using PDFEditorApp.Views;
    using PDFEditorApp.Views.FileMenu.Home;
    using PDFEditorApp.WIAScanners;
    using PDFEditorApp.WIAScanners.Dialogs;
    using PDFEditorApp.WindowsStore.GoPremium;
    using PDFEditorApp.WindowsStore.SubscriptionExpired;
    using SysIO = System.IO;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using MiraLor.AutoUpdate.UI;
    using MiraLor.Controls.Dialogs;
    using MiraLor.Controls.Dialogs.MultiplePlans;
    using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
    using MiraLor.Dialogs.ViewModels;
    using MiraLor.DialogServices;
    using MiraLor.DialogServices.Parameters;
    using MiraLor.Utils;
    using MiraLor.Utils.Analytics;
    using MiraLor.WebServices;

    #endregion

    /// <summary>
    /// Extends PdfDialogService, overriding some of its Show methods, and also implements
    /// IDialogsService. The subscription-expired entry point of IDialogsService is implemented
    /// explicitly and forwards to the async method of the same name.
    /// </summary>
    public class PdfEditorDialogService : PdfDialogService, IDialogsService
    {
        /// <summary>
        /// Static, so it is shared by every instance of the service. It is true only while
        /// ShowWpfMultiplePlansDialog awaits pricing, and it makes a second request in that window
        /// return without opening anything.
        /// </summary>
        private static bool multiplePlansDialogLoading;

        /// <summary>
        /// The view model is resolved from the locator, and the dialog's result reaches
        /// closedCallback through the base ShowDialog.
        /// </summary>
        public override void ShowEulaDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            EulaDialog dialogWindow = new EulaDialog();
            var viewmodel = GetInstance<EulaDialogViewModel>();

            this.ShowDialog(
                dialogWindow: dialogWindow,
                viewModel: viewmodel,
                parameters: parameters,
                closedCallback: closedCallback);
        }

        /// <summary>
        /// The release notes reach the view model through its constructor, so no dialog parameters
        /// are passed.
        /// </summary>
        public override void ShowUpdateDialog(string releaseNotes, Action<IDialogResult> closedCallback)
        {
            var vm = new ReleaseNotesViewModel(releaseNotes);
            ReleaseNotesDialog dialog = new ReleaseNotesDialog();

            this.ShowDialog(
                dialogWindow: dialog,
                viewModel: vm,
                parameters: null,
                closedCallback: closedCallback);
        }

        /// <summary>
        /// Starts the plans wizard on the "Features" step. The returned task finishes once the
        /// modal window closes, or immediately if a pricing load is already running.
        /// </summary>
        public override Task ShowWpfMultiplePlansDialog(string clickedBy, GA4UserFlowData userFlowData)
        {
            return this.ShowWpfMultiplePlansDialog(clickedBy, userFlowData, "Features");
        }

        /// <summary>
        /// No pricing is loaded here, so the dialog is shown before the already-completed task is
        /// returned.
        /// </summary>
        public Task ShowUpgradePremiumToUltimateDialog(string clickedBy, GA4UserFlowData userFlowData)
        {
            this.ShowDialog(
                dialogWindow: new UpgradeToUltimateDialog(),
                viewModel: this.GetInstance<UpgradeToUltimateDialogViewModel>(),
                parameters: new UpgradeToUltimateDialogParameters(clickedBy, userFlowData));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes parameters that already hold loaded plans. OnWizardOpened runs before DataContext
        /// is assigned, so bindings first see a view model that has its parameters. The window's
        /// ShowDialog blocks until it closes.
        /// </summary>
        private void ShowWpfMultiplePlansDialog(PdfExtraMultiplePlansDialogParameters dialogParameters)
        {
            var viewModel = this.GetInstance<PdfExtraMultiplePlansDialogViewModel>();
            var wpfDialog = new PdfExtraMultiplePlansDialog();

            viewModel.OnWizardOpened(dialogParameters);
            wpfDialog.DataContext = viewModel;
            wpfDialog.ShowDialog();
        }

        public override void ShowActivateWithKeyDialog(IDialogParameters parameters)
        {
            var viewModel = this.GetInstance<ActivateWithKeyWizardViewModel>();
            // A direct cast, so parameters of any other IDialogParameters type throw
            // InvalidCastException here, before any window is created.
            ActivateKeyDialogParameters dialogParameters = (ActivateKeyDialogParameters)parameters;

            var wpfDialog = new PdfExtraActivateKeyDialog();
            wpfDialog.DataContext = viewModel;
            // Here the DataContext is set before OnDialogOpened, unlike the plans dialog. Bindings
            // may see the view model before it has its parameters.
            viewModel.OnDialogOpened(dialogParameters);
            wpfDialog.ShowDialog();
        }

        /// <summary>
        /// Shares the CreateFileFromImageProgressDialog window with the clipboard variant below.
        /// Only the freshly created view model differs.
        /// </summary>
        public void ShowCreateFileFromScannerProgressDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new CreateFileFromScannerProgressViewModel();
            var dialogWindow = new CreateFileFromImageProgressDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// The view model comes from the locator, while the window is new on every call.
        /// </summary>
        public void ShowCombineFilesDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = this.GetInstance<CombineFilesViewModel>();
            CombineFilesDialog dialogWindow = new CombineFilesDialog();

            this.ShowDialog(
                dialogWindow: dialogWindow,
                viewModel: viewModel,
                parameters: parameters,
                closedCallback);
        }

        /// <summary>
        /// Opens the same plans wizard as ShowWpfMultiplePlansDialog, starting on the "OneOffPlan"
        /// step. It is subject to the same loading guard.
        /// </summary>
        public Task ShowFallbackPlan(string clickedBy, GA4UserFlowData userFlowData)
        {
            return this.ShowWpfMultiplePlansDialog(clickedBy, userFlowData, "OneOffPlan");
        }

        /// <summary>
        /// Takes no parameters and no callback, so the caller learns nothing about how the dialog
        /// closed.
        /// </summary>
        public void ShowExportToImageDialog()
        {
            var viewModel = this.GetInstance<ExportToImageDialogViewModel>();
            ExportToImageDialog exportToImageDialog = new ExportToImageDialog();

            this.ShowDialog(
                dialogWindow: exportToImageDialog,
                viewModel: viewModel,
                parameters: null);
        }

        public void ShowCreateFileFromClipboardProgressDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new CreateFileFromClipboardProgressViewModel();
            var dialogWindow = new CreateFileFromImageProgressDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// Uses the same ScanningProgressDialog window as ShowCreateProgressDialog. Only the view
        /// model type differs.
        /// </summary>
        public void ShowImportProgressDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new ImportProgressViewModel();
            var dialogWindow = new ScanningProgressDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        public void ShowSuccessWithMandatoryLogInDialog(string label)
        {
            // The view model receives the IDialogsService registered with the locator rather than
            // this instance, plus the analytics service.
            var viewmodel = new SuccessWithMandatoryLogInViewModel(label, ServiceLocator.Current.GetInstance<IDialogsService>(), this.GetInstance<IGA4Analytics>());
            var dialog = new SuccessWithManadaoryLogInDialog();
            this.ShowDialog(dialog, viewmodel);
        }

        public void ShowCreateProgressDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new CreateProgressViewModel();
            var dialogWindow = new ScanningProgressDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        public void ShowSelectScannerDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            // The scanner view model is resolved from the locator, while the position and
            // finish-scanning dialogs below construct theirs directly.
            var viewModel = this.GetInstance<SelectScannerViewModel>();
            var dialogWindow = new SelectScannerDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        public void ShowSelectPositionDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new SelectPositionViewModel();
            var dialogWindow = new SelectPositionDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        public void ShowSelectBlankPageSizeDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = this.GetInstance<SelectPageSizeViewModel>();
            var dialogWindow = new SelectPageSizeDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        public void ShowFinishScanningDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new FinishScanningViewModel();
            var dialogWindow = new FinishScanningDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// The parameters go to OnWizardOpened unchanged, before DataContext is set, following the
        /// same wizard order as the plans dialog.
        /// </summary>
        public override void ShowUwpGoPremiumDialog(IDialogParameters parameters)
        {
            var viewModel = this.GetInstance<UwpPdfExtraGoPremiumDialogViewModel>();
            var wpfDialog = new PdfExtraGoPremiumUWPDialog();

            viewModel.OnWizardOpened(parameters);
            wpfDialog.DataContext = viewModel;
            wpfDialog.ShowDialog();
        }

        /// <summary>
        /// Both this method and ShowSelectFilesDialog use the OpenDialog window. The view model
        /// decides which behaviour the window shows.
        /// </summary>
        public void ShowOpenDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new OpenDialogViewModel();
            var dialogWindow = new OpenDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        public void ShowSelectFilesDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new SelectFilesDialogViewModel();
            var dialogWindow = new OpenDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        public void ShowDocumentExportedDialog(IDialogParameters parameters)
        {
            var viewModel = this.GetInstance<DocumentExportedDialogViewModel>();
            DocumentExportedDialog documentExportedDialog = new DocumentExportedDialog();

            this.ShowDialog(
                dialogWindow: documentExportedDialog,
                viewModel: viewModel,
                parameters: parameters);
        }

        /// <summary>
        /// Reuses the DocumentExportedDialog window, bound to the split-specific view model.
        /// </summary>
        public void ShowDocumentSplittedDialog(IDialogParameters parameters)
        {
            var viewModel = this.GetInstance<DocumentSplittedDialogViewModel>();
            DocumentExportedDialog dialogWindow = new DocumentExportedDialog();

            this.ShowDialog(
                dialogWindow: dialogWindow,
                viewModel: viewModel,
                parameters: parameters);
        }

        /// <summary>
        /// A new ToolsDialogViewModel is created on each call, so no state carries over between
        /// openings.
        /// </summary>
        public void ShowToolsDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = new ToolsDialogViewModel();
            var dialogWindow = new ToolsDialog();
            this.ShowDialog(dialogWindow, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// The wizard is opened with null parameters, so the view model has to cope without any.
        /// </summary>
        public override void ShowUwpSubscriptionExpiredDialog()
        {
            var viewModel = this.GetInstance<UwpPdfExtraSubscriptionExpiredWizardViewModel>();
            var wpfDialog = new UwpPdfExtraSubscriptionExpiredDialog();

            viewModel.OnDialogOpened(null);
            wpfDialog.DataContext = viewModel;
            wpfDialog.ShowDialog();
        }

        /// <summary>
        /// The common post-load director's expired-subscription step (IDialogsService) opens the
        /// editor's wizard below.
        /// </summary>
        void IDialogsService.ShowWpfSubscriptionExpiredDialog() => ShowWpfSubscriptionExpiredDialog().Forget(GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>());

        /// <summary>
        /// Loads plans with fixed analytics values and the "Features" first step. It does not check
        /// or set the loading flag, so it can run alongside a plans-dialog load. The task finishes
        /// after the modal window closes.
        /// </summary>
        public async Task ShowWpfSubscriptionExpiredDialog()
        {
            try
            {
                PdfExtraMultiplePlansDialogParameters dialogParameters = await this.GetMultiplePlansParams("GoPremiumExpired", new GA4UserFlowData("Comparison table", TriggeredBySource.MenuButton), "Features");
                var viewModel = this.GetInstance<PdfExtraWpfSubscriptionExpiredDialogViewModel>();
                var wpfDialog = new PDFExtraSubscriptionExpiredDialog();

                viewModel.OnWizardOpened(dialogParameters);
                wpfDialog.DataContext = viewModel;
                wpfDialog.ShowDialog();
            }
            catch
            {
                this.ShowErrorDialog();
            }
        }

        /// <summary>
        /// Offers a single plan, the in-app id stored under the "yearly" key, rather than the full
        /// comparison. Any failure in the lookups, the pricing call or the window ends in the
        /// generic error dialog.
        /// </summary>
        public async Task ShowWinBackDialog()
        {
            try
            {
                IWpfPdfExtraMultiInAppsProvider multiInappsProvider = GetInstance<IWpfPdfExtraMultiInAppsProvider>();
                var singleInapp = multiInappsProvider.GetInApps()["yearly"];

                // Requests pricing for just that one id, with the provider's discount code.
                PlansInfo plansInfo = await GetInstance<IPricingInfoService>().GetPlansInfo(new List<string> { singleInapp }, multiInappsProvider.GetDiscountCode());

                var singlePlanApiInfo = plansInfo.Plans[singleInapp];
                // Pairs the API plan entry with the response's currency to form the plan shown in
                // the dialog.
                var singlePlanInfo = new PdfExtraPlanInfo(singlePlanApiInfo, plansInfo.Currency);
                // This service is passed in, so the win-back view model can open further dialogs
                // itself.
                var winBackDialogViewModel = new WinBackDialogViewModel(GetInstance<IPromoAvailability>(), GetInstance<ITrialAvailability>(), singlePlanInfo, this);
                var winBackDialog = new WinBackDialog();

                ShowDialog(winBackDialog, winBackDialogViewModel);
            }
            catch
            {
                this.ShowErrorDialog();
            }
        }

        /// <summary>
        /// The locator supplies the view model, and the typed parameters travel through the base
        /// ShowDialog without any callback.
        /// </summary>
        public void ShowLongTermFreeUserPromoDialog(LongTermFreeUserPromoDialogParameters parameters)
        {
            this.ShowDialog(
                dialogWindow: new LongTermFreeUserPromoDialog(),
                viewModel: this.GetInstance<LongTermFreeUserPromoDialogViewModel>(),
                parameters: parameters);
        }

        public void ShowRateUsDialog(RateUsParameters parameters)
        {
            this.ShowDialog(
                dialogWindow: new RateUsDialog(),
                viewModel: this.GetInstance<RateUsDialogViewModel>(),
                parameters: parameters);
        }

        /// <summary>
        /// The parameter type is qualified with the Parameters namespace segment to select that
        /// namespace's DefaultAppDialogParameters.
        /// </summary>
        public void ShowDefaultAppDialog(Parameters.DefaultAppDialogParameters parameters)
        {
            this.ShowDialog(
                dialogWindow: new DefaultAppDialog(),
                viewModel: this.GetInstance<DefaultAppDialogViewModel>(),
                parameters: parameters);
        }

        public void ShowSetPageSizeDialog(SetPageSizeDialogParameters parameters)
        {
            this.ShowDialog(
                dialogWindow: new SetPageSizeDialog(),
                viewModel: this.GetInstance<SetPageSizeDialogViewModel>(),
                parameters: parameters);
        }

        public void ShowCropDialog(CropDialogParameters parameters)
        {
            this.ShowDialog(
                dialogWindow: new CropDialog(),
                viewModel: this.GetInstance<CropDialogViewModel>(),
                parameters: parameters);
        }

        public override void ShowWelcomeDialog()
        {
            this.ShowDialog(
                dialogWindow: new WelcomeDialog(),
                viewModel: this.GetInstance<WelcomeDialogViewModel>(),
                parameters: null);
        }

        /// <summary>
        /// Resolves the view model through ServiceLocator directly, which is the same lookup
        /// GetInstance performs. No parameters are passed, only the callback.
        /// </summary>
        public void ShowConvertFromTxtSettingsDialog(Action<IDialogResult> closedCallback)
        {
            var viewModel = ServiceLocator.Current.GetInstance<ConvertFromTxtSettingsViewModel>();
            ConvertFromTxtSettingsDialog dialogWindow = new ConvertFromTxtSettingsDialog();
            this.ShowDialog(dialogWindow, viewModel, null, closedCallback);
        }

        /// <summary>
        /// Parameters are handed to OnDialogOpened before the window gets its DataContext.
        /// </summary>
        public override void ShowUpdatedLoginDialog(IDialogParameters parameters)
        {
            var viewModel = this.GetInstance<PdfExtraLogInDialogViewModel>();
            var wpfDialog = new PdfExtraLogInDialog();

            viewModel.OnDialogOpened(parameters);
            wpfDialog.DataContext = viewModel;
            wpfDialog.ShowDialog();
        }

        public void ShowConvertFromTxtDialog(ConvertFromTxtDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = this.GetInstance<ConvertFromTxtDialogViewModel>();
            // The uppercase extension fills the localized title format. For example, "report.txt"
            // gives ".txt", then "txt" after trimming, then "TXT". A path without an extension
            // yields an empty string.
            var fileType = SysIO.Path.GetExtension(parameters.SourceFilePath).TrimStart('.').ToUpper();
            var dialog = new WorkingDialog
            {
                Title = string.Format(LocalizersRegistry.Localize("ConvertPdfDialogTitle"), fileType)
            };
            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// Wraps the caller's triggeredBy value into fresh SplitDocumentDialogParameters.
        /// </summary>
        public void ShowSplitDocumentDialog(string triggeredBy)
        {
            this.ShowDialog(
                dialogWindow: new SplitDocumentDialog(),
                viewModel: this.GetInstance<SplitDocumentDialogViewModel>(),
                parameters: new SplitDocumentDialogParameters(triggeredBy));
        }

        /// <summary>
        /// Shows an indeterminate progress window, so the view model reports no percentage.
        /// </summary>
        public void ShowSplitDocumentProgressDialog(IDialogParameters parameters)
        {
            this.ShowDialog(
                dialogWindow: new IndeterminateProgressDialog(),
                viewModel: this.GetInstance<SplitDocumentProgressViewModel>(),
                parameters: parameters);
        }

        /// <summary>
        /// Reads the in-app id map and discount code from the provider. It fetches pricing for
        /// every id in the map and converts the response with that same map, then packs the plans,
        /// trial availability and caller values into the wizard parameters. Exceptions propagate to
        /// the callers, which catch them.
        /// </summary>
        private async Task<PdfExtraMultiplePlansDialogParameters> GetMultiplePlansParams(string clickedBy, GA4UserFlowData userFlowData, string firstStep)
        {
            IWpfPdfExtraMultiInAppsProvider multiInappsProvider = this.GetInstance<IWpfPdfExtraMultiInAppsProvider>();
            var inapps = multiInappsProvider.GetInApps();
            string discountCode = multiInappsProvider.GetDiscountCode();
            PlansInfo plansInfo = await this.GetInstance<IPricingInfoService>().GetPlansInfo(inapps.Values, discountCode);
            return new PdfExtraMultiplePlansDialogParameters(plansInfo.ToPdfExtraMultiplePlans(inapps), inapps, this.GetInstance<ITrialAvailability>(), clickedBy, userFlowData, firstStep, discountCode);
        }

        /// <summary>
        /// Loads the plans through GetMultiplePlansParams and shows the multiple plans dialog; ignored while a load is already in progress.
        /// </summary>
        private async Task ShowWpfMultiplePlansDialog(string clickedBy, GA4UserFlowData userFlowData, string firstStep)
        {
            // A request that arrives during a load is silently dropped, and its returned task
            // completes at once.
            if (multiplePlansDialogLoading)
            {
                return;
            }

            try
            {
                // Set before the await, so a re-entrant call made while pricing loads sees it.
                multiplePlansDialogLoading = true;
                var dialogParameters = await this.GetMultiplePlansParams(clickedBy, userFlowData, firstStep);
                // Cleared before the modal opens, so the flag covers only the pricing load and not
                // the time the dialog is on screen.
                multiplePlansDialogLoading = false;
                this.ShowWpfMultiplePlansDialog(dialogParameters);
            }
            catch
            {
                // Reached when either the load or the dialog throws. The finally block below then
                // resets the flag on that path.
                this.ShowErrorDialog();
            }
            finally
            {
                multiplePlansDialogLoading = false;
            }
        }

        public void ShowEditLinkDialog(EditLinkDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = this.GetInstance<EditLinkDialogViewModel>();
            EditLinkDialog dialog = new EditLinkDialog();
            // DataContext is set here, and the same view model is also given to the base
            // ShowDialog.
            dialog.DataContext = viewModel;
            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public void ShowSelectFormFieldsDialog(SelectFormFieldsDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = ServiceLocator.Current.GetInstance<SelectFormFieldsViewModel>();
            SelectFormFieldsDialog dialog = new SelectFormFieldsDialog();
            this.ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        /// <summary>
        /// A bare modal window with no view model or parameters. It blocks until the user closes
        /// it.
        /// </summary>
        private void ShowErrorDialog()
        {
            var dialogWindow = new GenericErrorDialog();
            dialogWindow.ShowDialog();
        }

        /// <summary>
        /// Resolves from the global CommonServiceLocator. Whether callers get a new or a shared
        /// instance depends on how each type is registered.
        /// </summary>
        private T GetInstance<T>()
        {
            return ServiceLocator.Current.GetInstance<T>();
        }
    }
}
