/*
 * Base view model for the file browser screens. It holds the services that derived view models
 * share and exposes the browser commands. It implements only two of those commands itself: opening
 * the cloud drive in a web browser and opening the local sync folder. The other commands are left
 * for subclasses to assign. Both built-in commands catch their own failures and report them
 * through the dialog service. Server errors get a localized message, an unreachable server gets a
 * no-connection message, and anything else gets a generic error.
 */
#nullable enable
using MiraLor.Cloud;
using MiraLor.DialogServices;
using QuareFen.Localization.Resources;
using MiraLor.OfficeSuiteUrl;
using Prism.Commands;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Input;
using MiraLor.BrivoVia;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public abstract class BrowserViewModelBase : CancelAndRestartOperationViewModel
    {
        /// <summary>
        /// Protected so derived view models can build links and show dialogs with the same
        /// instances.
        /// </summary>
        protected readonly IOfficeSuiteUrlBuilder urlBuilder;
        protected readonly IDialogsService dialogService;

        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly ITelreZoLocations telreZoLocations;
        private readonly IBrivoViaService brivoViaService;

        /// <summary>
        /// Backing field for SharingFileUnderway; derived classes change it only through the
        /// property, so bindings are notified.
        /// </summary>
        private bool sharingFileUnderway;

        public BrowserViewModelBase(IOfficeSuiteUrlBuilder urlBuilder, IDialogsService dialogService, ITelreZoIntegration telreZoIntegration, ITelreZoLocations telreZoLocations, IBrivoViaService brivoViaService)
        {
            this.urlBuilder = urlBuilder;
            this.dialogService = dialogService;
            this.telreZoIntegration = telreZoIntegration;
            this.telreZoLocations = telreZoLocations;
            this.brivoViaService = brivoViaService;

            // Only these two commands are created here; the commands with protected setters stay
            // unassigned until a derived constructor sets them.
            OpenInFileExplorerCommand = new DelegateCommand(OpenInFileExplorer);
            OpenInBrowserCommand = new DelegateCommand(OpenInBrowser);
        }

        /// <summary>
        /// Derived view models assign these, since their behaviour depends on the concrete browser.
        /// </summary>
        public ICommand SelectFileInfoCommand { get; protected set; }
        public ICommand SelectFileInfoViaKeyboardCommand { get; protected set; }
        public ICommand SortByNameCommand { get; protected set; }
        public ICommand SortByDateCommand { get; protected set; }

        public ICommand NavigateCommand { get; protected set; }
        public ICommand NewFolderCommand { get; protected set; }
        public ICommand DeleteFileOrFolderCommand { get; protected set; }
        public ICommand RenameFileOrFolderCommand { get; protected set; }
        public ICommand OpenInBrowserCommand { get; }
        public ICommand LoadFileInfosCommand { get; protected set; }
        public ICommand OpenInFileExplorerCommand { get; }
        public ICommand ShareFileCommand { get; protected set; }

        public bool SharingFileUnderway
        {
            get => sharingFileUnderway;
            // BindableBase.SetProperty raises PropertyChanged only when the value actually
            // changes.
            protected set => SetProperty(ref sharingFileUnderway, value);
        }

        protected void ShowErrorMessage(string message)
        {
            dialogService.ShowMessageBox(message, SharedStrings.ErrorTitle, GaldeTixButton.OK, GaldeTixImage.Hand);
        }

        /// <summary>
        /// The extension of the trimmed name is compared exactly with fileExtension, which must
        /// include the dot. For example, ("report", ".docx") gives "report.docx", and
        /// ("report.docx", ".docx") is returned unchanged.
        /// </summary>
        protected string GetFileNameWithExtension(string fileName, string fileExtension)
        {
            if (Path.GetExtension(fileName.Trim()) != fileExtension)
            {
                return fileName += fileExtension;
            }

            return fileName;
        }

        /// <summary>
        /// Declared async void because a DelegateCommand cannot await it, so every exception is
        /// caught here instead of escaping to the caller.
        /// </summary>
        private async void OpenInBrowser()
        {
            try
            {
                var code = await brivoViaService.GetExchangeCodeForWeb(CancellationToken.None);
                var account = brivoViaService.User.Account;
                var userData = new UserData(code, account);
                // The exchange code and account are combined into UserData, and the URL builder
                // turns them into a drive link, with an empty string as its first argument.
                var url = urlBuilder.BuildBrowserDriveUrl(string.Empty, userData);

                // UseShellExecute must be true for a URL to be opened by the system's default
                // handler rather than treated as an executable path.
                Process.Start(new ProcessStartInfo {FileName = url, UseShellExecute = true});
            }
            catch (ServerCodeErrorException ex)
            {
                string message = ex.GetLocalizedErrorMessage();
                ShowErrorMessage(message);
            }
            catch (ServerUnavailableException)
            {
                ShowErrorMessage(SharedStrings.NoConnectionError);
            }
            catch (Exception)
            {
                dialogService.ShowGenericError();
            }
        }

        /// <summary>
        /// Opens the synced folder only when three checks pass: the sync location is known, it
        /// belongs to the signed-in account, and it exists on disk. Otherwise it starts the sync
        /// client.
        /// </summary>
        private async void OpenInFileExplorer()
        {
            var telreZoInfo = telreZoLocations.GetTelreZoDirectory();

            try
            {
                var processStarter = new ProcessStarter();

                // The && order matters: the null check runs before telreZoInfo is dereferenced.
                // The ! asserts that a user is signed in.
                if (telreZoInfo is not null && brivoViaService.User!.IsSame(telreZoInfo.AccountId) && Directory.Exists(telreZoInfo.SyncPath))
                {
                    processStarter.OpenFileUsingAssociatedApplication(telreZoInfo.SyncPath);
                }
                else
                {
                    await telreZoIntegration.StartTelreZo();
                }
            }
            catch (Exception)
            {
                dialogService.ShowGenericError();
            }
        }
    }
}
