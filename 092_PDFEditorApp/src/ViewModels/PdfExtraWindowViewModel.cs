/*
 * Main window view model of the app. On construction it fetches the web cart from IWebCartManager,
 * and it fetches the cart again whenever the manager raises CartChanged. It loads the left and
 * right pane collapsed states from SettingsHelper and writes them back only when they change. It
 * also creates PdfExtraDocumentViewModel for documents, runs the save-as flow through FileSaver,
 * and opens the subscription-expired dialog without awaiting it.
 */
namespace PDFEditorApp.ViewModels
{
    using System;

    using MiraLor;
    using MiraLor.ViewModels;

    using OfficeSuite.BrivoVia.FileTransfer;

    using PDFCommon;
    using PDFCommon.Utils;
    using PDFCommon.ViewModels;
    using PDFEditorApp.Dialogs;
    using PDFEditorApp.TagManager;
    using PDFEditorApp.Utils;

    using Prism.Commands;
    using DelegateCommand = Prism.Commands.DelegateCommand;

    using System.Windows.Input;

    using QuareFen.Framework;
    using QuareFen.Windows;
    using QuareFen.Core.Contracts.Interfaces;
    using CommonServiceLocator;
    using QuareFen;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
    using MiraLor.Cloud;
    using QuareFen.Diagnostics;
    using PDFEditorApp.Dialogs.Parameters;
    using OfficeSuite.Localization;
    using MiraLor.Utils;
    using System.Windows;
    using PDF.Controls;
    using MiraLor.DialogServices;
    using MiraLor.Controls.FileMenuWindow;
    using MiraLor.Dialogs;
    using System.Data.Common;
    using Unity.Injection;
    using MiraLor.Controls.FileMenuWindow.Open;
    using MiraLor.Controls.FileMenuWindow.Common;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
    using MiraLor.FileOpening;
    using PDF;
    using PDFCommon.Attachments;

    using MiraLor.TagManager.Providers.Translation;

    public class PdfExtraWindowViewModel : PdfWindowViewModel
    {
        private bool isOrganizePagesVisible;
        private WebCartViewModel webCart;
        /// <summary>
        /// Background value passed to every GetCart call, both at construction and on each cart
        /// change.
        /// </summary>
        private const string webCartBackground = "fafafa";
        private bool isRightPaneCollapsed;
        private bool isLeftPaneCollapsed;
        private readonly IWebCartManager cartManager;

        public PdfExtraWindowViewModel(
            IWindowViewModelParams windowViewModelParams,
            IWebCartManager cartManager,
            ITranslationConfigProvider translationConfigProvider,
            IHttpFileTransfer fileTransfer) :
            base(windowViewModelParams, translationConfigProvider)
        {
            this.cartManager = cartManager;
            // Fetched once here; later carts arrive through CartManager_CartChanged.
            WebCart = cartManager.GetCart(webCartBackground);
            cartManager.CartChanged += CartManager_CartChanged;
            // Pane states start from saved settings. The backing fields are set directly, so no
            // change notification is raised.
            isRightPaneCollapsed = SettingsHelper.IsRightPaneCollapsed;
            isLeftPaneCollapsed = SettingsHelper.IsLeftPaneCollapsed;
        }

        public WebCartViewModel WebCart
        {
            get => webCart;
            private set
            {
                SetProperty(ref webCart, value);
            }
        }

        public string GetFileOpenExtensions()
        {
            // Public access to the base class's FileOpenExtensions.
            return FileOpenExtensions();
        }

        /// <summary>
        /// Cancellation of the save flow is ignored here; errors are logged and shown to the user.
        /// </summary>
        public async void ShowSaveAs()
        {
            // FileSaver gets the main window and fileTransfer. Awaiting its save task is where
            // cancellation and errors arrive.
            FileSaver fileSaver = new FileSaver(PDFApplication.MainWindow, fileTransfer);

            try
            {
                await fileSaver.GetSaveTask();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                PDFApplication.HandleError(ex, true);
            }
        }

        protected override OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies dependencies)
        {
            return new PdfExtraDocumentViewModel(dependencies);
        }

        /// <summary>
        /// A new command is created on every get, and it has no CanExecute.
        /// </summary>
        public ICommand OpenLicenseExpiredCommand =>
            new DelegateCommand(() => OpenLicenseExpired());

        public bool IsOrganizePagesVisible
        {
            get => isOrganizePagesVisible;
            set => SetProperty(ref isOrganizePagesVisible, value);
        }

        public bool IsLeftPaneCollapsed
        {
            get => isLeftPaneCollapsed;
            set
            {
                if (SetProperty(ref isLeftPaneCollapsed, value))
                {
                    // Only a real change, as reported by SetProperty, is written to settings.
                    SettingsHelper.IsLeftPaneCollapsed = value;
                }
            }
        }

        public bool IsRightPaneCollapsed
        {
            get => isRightPaneCollapsed;
            set
            {
                if (SetProperty(ref isRightPaneCollapsed, value))
                {
                    // Same rule as the left pane: only a real change is written.
                    SettingsHelper.IsRightPaneCollapsed = value;
                }
            }
        }

        private void OpenLicenseExpired()
        {
            // The dialog task is handed to Forget with a logger and not awaited, so the command
            // returns at once.
            new PdfEditorDialogService().ShowWpfSubscriptionExpiredDialog().Forget(ServiceLocator.Current.GetInstance<ILogger>());
        }

        /// <summary>
        /// Resolved from the service locator on each get.
        /// </summary>
        public HelpCenterViewModel HelpCenterViewModel =>
            ServiceLocator.Current.GetInstance<HelpCenterViewModel>();

        private void CartManager_CartChanged(object sender, EventArgs args)
        {
            // Replaces the whole cart; the WebCart setter raises the change notification.
            WebCart = cartManager.GetCart(webCartBackground);
        }
    }
}
