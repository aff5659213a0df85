/*
 * Extends the file share dialog with saving a new document to the BrivoVia drive, signing in, and
 * handing email, zip or PDF sending back to the caller. OnDialogOpened reads the signed-in user
 * and, by parameter type, either loads share data for an existing drive file or prepares the new
 * file's name for saving. Save calls the supplied callback with a cancellation token. Cancel
 * either cancels that save, leaving Save to close the dialog once it unwinds, or closes at once.
 * The SignedIn subscription made in the constructor is removed in OnDialogClosed.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Telemetry;
using QuareFen.Windows;
using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.Exceptions;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using Prism.Commands;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static QuareFen.Localization.Resources.SharedStrings;

namespace MiraLor.Dialogs.ViewModels
{
    public class ShareFileAdvancedViewModel : ShareFileViewModel
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly CommonDialogService dialogService;
        private readonly ITelemetry telemetry;
        private readonly IGA4Analytics ga4Analytics;

        private string fileNameWithoutExtension;
        private bool isNewFile;

        private bool isUserLogged;
        private SaveFileInDriveRootCallback saveInDriveRootCallback;
        private bool isSaving;
        private bool exportToPdfSupported;
        private CancellationTokenSource cts;
        private bool isCancelling;
        private string userName;

        public ShareFileAdvancedViewModel(IBrivoViaService brivoViaService,
            CommonDialogService dialogService,
            ITelemetry telemetry,
            ILogger logger,
            IGA4Analytics ga4Analytics,
            Func<IDataShareService> dataShareService)
            : base(dialogService, brivoViaService.Api, logger, dataShareService)
        {
            this.brivoViaService = brivoViaService;
            this.dialogService = dialogService;

            this.brivoViaService.SignedIn += BrivoViaServiceSignedIn;

            this.telemetry = telemetry;
            this.ga4Analytics = ga4Analytics;

            SignInCommand = new DelegateCommand(SignIn);

            // ObservesProperty re-queries CanExecute whenever the named property changes, so Save
            // is disabled during a save or while the name is blank, and Cancel after its first
            // use.
            SaveCommand = new DelegateCommand(Save, CanExecuteSave)
                .ObservesProperty(() => IsSaving)
                .ObservesProperty(() => FileNameWithoutExtension);

            CancelCommand = new DelegateCommand(Cancel, CanExecuteCancel)
                .ObservesProperty(() => IsCancelling);

            SendLinkViaEmailCommand = new DelegateCommand(() => SendLinkViaEmail().Forget(logger), CanExecuteSendLinkViaEmail)
                .ObservesProperty(() => IsShared);

            EmailDocumentCommand = new DelegateCommand(EmailDocument);
            ZipAndEmailDocumentCommand = new DelegateCommand(ZipAndEmailDocument);
            SendAsPdfCommand = new DelegateCommand(SendAsPdf);
            // Shared by Save and Cancel; replaced after each cancellation so a later save gets a
            // fresh token.
            cts = new CancellationTokenSource();
        }

        public string FileNameWithoutExtension
        {
            get { return fileNameWithoutExtension; }
            set { SetProperty(ref fileNameWithoutExtension, value); }
        }

        public string FileExtension { get; private set; }

        public string FilePath { get; private set; }

        public bool IsNewFile
        {
            get { return isNewFile; }
            private set { SetProperty(ref isNewFile, value); }
        }

        public bool ExportToPdfSupported
        {
            get { return exportToPdfSupported; }
            private set { SetProperty(ref exportToPdfSupported, value); }
        }

        public System.Windows.Input.ICommand SaveCommand { get; }
        public System.Windows.Input.ICommand CancelCommand { get; }
        public System.Windows.Input.ICommand SendLinkViaEmailCommand { get; }
        public System.Windows.Input.ICommand EmailDocumentCommand { get; }
        public System.Windows.Input.ICommand ZipAndEmailDocumentCommand { get; }
        public System.Windows.Input.ICommand SendAsPdfCommand { get; }

        public bool IsUserLogged
        {
            get { return isUserLogged; }
            private set { SetProperty(ref isUserLogged, value); }
        }

        public string CurrentAlias { get; private set; }

        public string UserName
        {
            get { return userName; }
            private set { SetProperty(ref userName, value); }
        }

        public System.Windows.Input.ICommand SignInCommand { get; }

        public bool IsSaving
        {
            get { return isSaving; }
            private set { SetProperty(ref isSaving, value); }
        }

        public bool IsCancelling
        {
            get { return isCancelling; }
            private set { SetProperty(ref isCancelling, value); }
        }

        /// <summary>
        /// This method is async void, so callers do not wait for LoadSharedData. Parameter types
        /// other than the two cases below only refresh the user fields.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            IsUserLogged = brivoViaService.User.IsLogged;
            CurrentAlias = brivoViaService.User.CurrentAlias;
            UserName = brivoViaService.User.Name;

            switch (parameters)
            {
                case ShareDriveFileParameters drive:
                    IsNewFile = false;
                    ExportToPdfSupported = drive.ExportToPdfSupported;
                    await LoadSharedData(brivoViaService.User.Account, brivoViaService.User.Token, drive.FileId);
                    break;
                case ShareNewFileParameters newFile:
                    // Path.GetExtension keeps the dot: "report.docx" gives "report" and ".docx",
                    // which Save joins back into "report.docx" or the edited name plus ".docx".
                    FileNameWithoutExtension = Path.GetFileNameWithoutExtension(newFile.FileName);
                    FileExtension = Path.GetExtension(newFile.FileName);
                    FilePath = newFile.FileName;
                    IsNewFile = true;
                    saveInDriveRootCallback = newFile.SaveInDriveRoot;
                    ExportToPdfSupported = newFile.ExportToPdfSupported;
                    break;
            }
        }

        public override bool CanCloseDialog()
        {
            // Closing is blocked while a save runs; Cancel stops a save through the token instead.
            return !IsSaving;
        }

        public override void OnDialogClosed()
        {
            brivoViaService.SignedIn -= BrivoViaServiceSignedIn;
            base.OnDialogClosed();
        }

        protected override void Close()
        {
            base.Close();
        }

        private async void Save()
        {
            // The token is captured before awaiting, so after Cancel swaps in a new source this
            // still sees the cancelled one.
            var token = cts.Token;
            User user = brivoViaService.User;

            // Without a signed-in user, Save returns before IsSaving is set, so nothing changes.
            if (user.IsLogged == false)
                return;

            string newFileName = FileNameWithoutExtension + FileExtension;
            IsSaving = true;
            string fileKey = null;
            try
            {
                string templateFileName = null;

                try
                {
                    // The template name comes from the main window's view model when that is an
                    // OfficeWindowViewModel, and is only passed to analytics.
                    if (EldaNix.Current.MainWindow.DataContext is OfficeWindowViewModel viewModel)
                        templateFileName = viewModel.GetOriginalTemplateFileNameOrDefault();

                    // The callback returns the new file's key, which is kept for loading share
                    // data after the try blocks.
                    fileKey = await saveInDriveRootCallback(user.Account, FilePath, newFileName, FileExtension, token);
                    IsNewFile = false;
                    ga4Analytics.TrackSaveAsFile("share", templateFileName);
                }
                catch (Exception e)
                {
                    // The failure is tracked with the error message, then rethrown so the outer
                    // handlers decide what the user sees.
                    ga4Analytics.TrackSaveAsFile("share", templateFileName, e.Message);
                    throw;
                }
            }
            catch (FileAlreadyExistException)
            {
                // A name clash shows a message and leaves IsNewFile true, so the user can edit the
                // name and save again.
                dialogService.ShowMessageBox(FileAlreadyExistChangeFileName, OfficeSuiteDriveDialogTitle);
            }
            catch (OperationCanceledException)
            {
                // Task was cancelled; do nothing.
            }
            catch (Exception e)
            {
                dialogService.ShowGenericError();
                logger.LogError("Failed to save file: ", e);
                telemetry.SendException("Failed to save file: ", e);
            }
            finally
            {
                // Resetting IsSaving re-enables Save and lets the dialog close.
                IsSaving = false;
            }

            // A cancelled save closes the dialog with no result; a successful save that returned a
            // key moves on to share data for the saved file.
            if (token.IsCancellationRequested)
            {
                RaiseRequestClose(null);
            }
            else if (fileKey != null)
            {
                // A file saved just now is not shared yet, so its share state starts off.
                LoadSharedData(user.Account, user.Token, fileKey, newFileName, user.Name);
            }
        }

        private void BrivoViaServiceSignedIn(object sender, UserInfoArgs e)
        {
            // Refreshes the login flag and name, so bindings see the signed-in user.
            IsUserLogged = true;
            UserName = brivoViaService.User.Name;
        }

        private void SignIn()
        {
            // SignIn does not update state itself; IsUserLogged changes only here through the
            // SignedIn handler or in OnDialogOpened.
            var loginParams = new LoginDialogParameters("SharedFileDialog");

            dialogService.ShowLoginDialog(loginParams);
        }

        private void Cancel()
        {
            // IsCancelling disables CancelCommand from here on, so a second click cannot cancel
            // again.
            IsCancelling = true;

            if (IsSaving)
            {
                // During a save the dialog is not closed here; Save sees its cancelled token and
                // closes once it unwinds.
                cts.Cancel();
                cts = new CancellationTokenSource();
            }
            else
            {
                RaiseRequestClose(null);
            }
        }

        private bool CanExecuteCancel() => !IsCancelling;

        private bool CanExecuteSave() => !IsSaving && !string.IsNullOrWhiteSpace(FileNameWithoutExtension);

        private void SendAsPdf()
        {
            // These three commands close with a SharedDriveFileResult naming the chosen sending
            // mode, and the caller acts on it.
            RaiseRequestClose(new SharedDriveFileResult(ShareDocument.SendAsPdf));
        }

        private void ZipAndEmailDocument()
        {
            RaiseRequestClose(new SharedDriveFileResult(ShareDocument.ZipAndEmail));
        }

        private void EmailDocument()
        {
            RaiseRequestClose(new SharedDriveFileResult(ShareDocument.Email));
        }

        private async Task SendLinkViaEmail()
        {
            // Closes with no result only after SendLink finishes; the command is enabled only
            // while IsShared is true.
            await SendLink();
            RaiseRequestClose(null);
        }

        private bool CanExecuteSendLinkViaEmail()
        {
            return IsShared;
        }
    }
}
