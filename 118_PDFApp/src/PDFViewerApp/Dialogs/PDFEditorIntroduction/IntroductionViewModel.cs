/*
 * Shared view model behind the editor introduction dialog. At construction it picks one button
 * label and one command, depending on whether the editor is installed. It then raises PerformClose
 * so the view can close itself. Subclasses supply only the referrer that is passed to the
 * downloader.
 */
using System;
using System.Windows.Input;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.Banners;
using OfficeSuite.Localization;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;

namespace PDFViewerApp.Dialogs.PDFEditorIntroduction
{
    internal abstract class IntroductionViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for PerformClose, raised through SetProperty so the bound view is
        /// notified.
        /// </summary>
        private bool performClose;
        private readonly PdfEditorManager editorManager;
        private readonly PdfExtraDownloader pdfExtraDownloader;
        protected readonly DateTime timeOfCreationUtc;
        protected readonly string clickedBy;
        protected readonly bool isLoggedIn;

        internal IntroductionViewModel(PdfEditorManager editorManager, PdfExtraDownloader pdfExtraDownloader, bool isLoggedIn, string clickedBy = "EditPdfButton")
        {
            this.timeOfCreationUtc = DateTime.UtcNow;
            this.editorManager = editorManager;
            this.pdfExtraDownloader = pdfExtraDownloader;
            this.clickedBy = clickedBy;
            this.isLoggedIn = isLoggedIn;

            // The label and command are decided once here, so installing the editor while the
            // dialog is open does not switch the button from download to open.
            CommandLabel = editorManager.IsInstalled ? LocalizersRegistry.Localize("OpenPdfExtra") : LocalizersRegistry.Localize("DownloadNow");
            Command = editorManager.IsInstalled ? new DelegateCommand(OpenCommand) : new DelegateCommand(DownloadCommand);
        }

        internal abstract string GetReferrer();

        public string CommandLabel { get; }
        public ICommand Command { get; }

        public bool PerformClose
        {
            get => performClose;
            private set => SetProperty(ref performClose, value);
        }

        /// <summary>
        /// Closes the dialog before launching, because the launch may save or close the viewer's
        /// document and main window; a caller-supplied operation takes precedence over the
        /// manager's own Open.
        /// </summary>
        private async void OpenCommand()
        {
            PerformClose = true;

            await (editorManager.OpenOperation ?? editorManager.Open)();
        }

        /// <summary>
        /// Closes only after the download call completes, unlike OpenCommand, which closes first.
        /// </summary>
        private async void DownloadCommand()
        {
            string referrer = this.GetReferrer();

            await pdfExtraDownloader.Download(clickedBy, referrer);

            PerformClose = true;
        }
    }
}
