/*
 * Backs the file menu's Info page, which is offered only when the main window is an MSWindow that
 * reports document info as accessible. Each activation disposes the previous InfoViewModel, builds
 * a fresh one bound to the current document, connects its close request to the file menu and loads
 * it. Deactivation disconnects and disposes that view model and clears the property. Subclasses
 * can change how the view model is built and how the shared drive details load by overriding the
 * two virtual methods.
 */
using System;
using System.Threading.Tasks;
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.DialogServices;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Services;
using MiraLor.Utils.Analytics;
using Prism.Events;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class InfoFileMenuItem:FileMenuItem
    {
        #region Fields

        protected readonly IEventAggregator messenger;
        protected readonly FileLocationFactory fileLocationFactory;
        protected readonly IFileMenu fileMenu;
        protected readonly IBrivoViaService brivoVia;
        protected readonly IRecoveryFilesManager recoveryFilesManager;
        protected readonly ProfileImages profileImages;
        protected readonly IApplicationModeViewModel applicationMode;
        protected readonly IDialogsService dialogsService;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;
        /// <summary>
        /// Exists only while the page is active; it is rebuilt on every activation and set back to
        /// null on deactivation.
        /// </summary>
        private InfoViewModel infoViewModel;

        #endregion

        #region Const

        private const string InfoTitleResourceKey = "miStartFileMenuInfo";
        private const string InfoAutomationId = "InfoItem";

        #endregion

        #region Constructors

        public InfoFileMenuItem(IFileMenu fileMenu, IBrivoViaService brivoVia, IRecoveryFilesManager recoveryFilesManager,
            IOfficeSuiteUrlBuilder urlBuilder, IEventAggregator messenger, ProfileImages profileImages,
            IApplicationModeViewModel applicationMode, INavigationAnalyticsTracker navigationAnalyticsTracker, IDialogsService dialogsService)
            : base("Info", InfoAutomationId, InfoTitleResourceKey)
        {
            this.fileMenu = fileMenu;
            this.brivoVia = brivoVia;
            this.recoveryFilesManager = recoveryFilesManager;
            this.messenger = messenger;
            this.profileImages = profileImages;
            this.applicationMode = applicationMode;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;
            this.dialogsService = dialogsService;

            // Built once and passed to every InfoViewModel this item creates.
            fileLocationFactory = new FileLocationFactory(new BrivoViaUserDataLoader(brivoVia), urlBuilder, this.brivoVia);
        }
        #endregion

        public InfoViewModel InfoViewModel
        {
            get => infoViewModel;
            private set => SetProperty(ref infoViewModel, value);
        }

        public override bool IsAllowed
        {
            get
            {
                // A null main window, or any window that is not an MSWindow, makes the page
                // unavailable.
                if (EldaNix.Current.MainWindow is MSWindow msWindow)
                    return msWindow.IsDocumentInfoAccessible;

                return false;
            }
        }

        protected override void OnActivate()
        {
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Info", "Info");
            // Started without awaiting, so activation returns at once; exceptions from the load
            // are not observed here.
            _ = LoadInfo();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Info", "Info");

            // The handler is removed before Dispose so the discarded view model no longer reaches
            // fileMenu.Close. The property is then cleared so the next activation starts from
            // nothing.
            if (InfoViewModel != null)
            {
                InfoViewModel.RequestCloseFileMenu -= InfoViewModel_RequestCloseFileMenu;
                InfoViewModel.Dispose();
                InfoViewModel = null;
            }
        }

        /// <summary>
        /// Helper for subclasses: it closes the menu only when the operation reports success and
        /// leaves it open on failure.
        /// </summary>
        protected void CloseFileMenuOnSuccess(bool operationSucceeded)
        {
            if (operationSucceeded)
            {
                fileMenu.Close();
            }
        }
        

        #region Virtual Methods
        /// <summary>
        /// dialogsService must also implement IShowFileVersionsDialog, otherwise the cast throws
        /// InvalidCastException. A document factory is passed instead of a document so the view
        /// model can read the current document when it needs it.
        /// </summary>
        protected virtual InfoViewModel CreateInfoViewModel(Func<OfficeDocumentViewModel> documentVmFactory)
        {
            InfoViewModel viewModel = new InfoViewModel(messenger, fileLocationFactory, brivoVia,
                recoveryFilesManager, profileImages, applicationMode, (IShowFileVersionsDialog)dialogsService, documentVmFactory, true);

            return viewModel;
        }

        /// <summary>
        /// Loads the drive details of the document (its owner and versions) as the page is shown;
        /// a program's page may load them in its own way.
        /// </summary>
        protected virtual Task LoadSharedInfo(OfficeDocumentViewModel documentVm)
        {
            // Relies on InfoViewModel already being set; LoadInfo assigns it before passing this
            // method to Load.
            return InfoViewModel.LoadDriveFileInfo(documentVm);
        }
        #endregion
        
        #region Private 

        private async Task LoadInfo()
        {
            // Dispose existing view model if any
            if (InfoViewModel != null)
            {
                InfoViewModel.RequestCloseFileMenu -= InfoViewModel_RequestCloseFileMenu;
                InfoViewModel.Dispose();
            }

            // Create new view model with current document VM
            InfoViewModel = CreateInfoViewModel(() => EldaNix.CurrentMSApp.WindowViewModel.Document);
            InfoViewModel.RequestCloseFileMenu += InfoViewModel_RequestCloseFileMenu;

            // LoadSharedInfo is passed as a method group, so Load calls a subclass override when
            // there is one.
            await InfoViewModel.Load(LoadSharedInfo);
        }
        /// <summary>
        /// Lets the Info view model close the whole file menu, for example after an action it
        /// completes.
        /// </summary>
        private void InfoViewModel_RequestCloseFileMenu(object sender, EventArgs e)
        {
            fileMenu.Close();
        }

        #endregion
        
    }
}
