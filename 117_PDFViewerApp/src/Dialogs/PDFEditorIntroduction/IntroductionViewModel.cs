/*
 * Base view model for the dialog that introduces the PDF editor. It offers one action button that
 * either opens the editor or downloads it, and it reports the user's choices through abstract
 * tracking hooks that derived classes implement. It signals the view to close through the
 * PerformClose property.
 */
using System;
using System.Windows.Input;
using QuareFen.Logging;
using MiraLor.Controls.FileMenuWindow.Banners;
using MiraLor.IPM;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using OfficeSuite.TagManager.Monetization;
using PDFCommon;
using PDFViewerApp.Dialogs.IapDisabledDialog;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFViewerApp.Dialogs.PDFEditorIntroduction
{
    abstract class IntroductionViewModel : BindableBase
    {
        private bool performClose;
        private readonly PdfEditorManager editorManager;
        private readonly PdfExtraDownloader pdfExtraDownloader;
        protected readonly DateTime timeOfCreationUtc;

        protected readonly string clickedBy;
        protected readonly bool isLoggedIn;
        protected readonly bool isPremium;
        protected readonly IAnalytics analytics;

        /// <summary>
        /// Derived classes supply the analytics events, the close behaviour and the referrer passed
        /// to the download.
        /// </summary>
        internal abstract void TrackDialogDisplayed();
        internal abstract void TrackOpenClicked();
        internal abstract void TrackDownloadClicked();
        internal abstract void ExplicitClose();
        internal abstract string GetReferrer();
        
        internal IntroductionViewModel(
            PdfEditorManager editorManager,
            PdfExtraDownloader pdfExtraDownloader,
            bool isLoggedIn,
            bool isPremium,
            string clickedBy = "EditPdfButton")
        {
            // Kept for derived classes, for example to measure how long the dialog stayed open.
            timeOfCreationUtc = DateTime.UtcNow;

            this.editorManager = editorManager;
            this.pdfExtraDownloader = pdfExtraDownloader;
            this.clickedBy = clickedBy;

            this.isLoggedIn = isLoggedIn;
            this.isPremium = isPremium;

            this.analytics = new Analytics();

            // The installed state is read once here, so the label and the command always agree
            // even if the editor is installed later.
            CommandLabel = editorManager.IsInstalled
                ? LocalizersRegistry.Localize("OpenPdfExtra")
                : LocalizersRegistry.Localize("DownloadNow");

            Command = editorManager.IsInstalled
                ? new DelegateCommand(OpenCommand)
                : new DelegateCommand(DownloadCommand);

            ExplicitCloseCommand = new DelegateCommand(ExplicitClose);

            // This call runs the derived override before the derived constructor body, so that
            // override can rely only on the fields set above.
            TrackDialogDisplayed();
        }

        public string CommandLabel {get;}
        public ICommand Command { get; }
        public ICommand ExplicitCloseCommand { get; }
        public bool PerformClose 
        {
            get => performClose;
            // Prism's SetProperty raises change notification only when the value actually changes,
            // and nothing here sets the value back to false.
            private set => SetProperty(ref performClose, value);
        }

        private async void OpenCommand()
        {
            TrackOpenClicked();
            
            // The dialog is flagged to close before the editor opens, not after.
            PerformClose = true;

            await editorManager.Open();
        }
        
        private async void DownloadCommand()
        {
            string referrer = GetReferrer();
            
            TrackDownloadClicked();

            await pdfExtraDownloader.Download(clickedBy, referrer);

            // For downloads, the close is flagged only after the download task completes.
            PerformClose = true;
        }
    }
}
