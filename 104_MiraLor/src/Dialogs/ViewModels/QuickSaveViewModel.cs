using System;
using System.IO;
using System.Threading;
using System.Windows.Input;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.Exceptions;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using QuareFen.BrivoVia;
using QuareFen.Framework.Wpf.DialogService;
using static QuareFen.Localization.Resources.SharedStrings;

namespace MiraLor.Dialogs.ViewModels
{
    /// <summary>
    /// Saves a document that is not on the drive yet into the drive's root under the name the user
    /// gives (the extension stays), and closes with QuickSaveResult(true) once the upload is done.
    /// Signing in comes first when no user is signed in. Closing is refused while a save runs;
    /// Cancel then cancels the upload.
    /// </summary>
    public class QuickSaveViewModel : DialogAware
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly CommonDialogService dialogService;
        private readonly IGA4Analytics ga4Analytics;

        private string fileNameWithoutExtension;
        private bool isSaving;
        private SaveFileInDriveRootCallback saveInDriveRoot;
        private string triggeredBy;
        private CancellationTokenSource cts = new CancellationTokenSource();

        public QuickSaveViewModel(IBrivoViaService brivoViaService, CommonDialogService dialogService, IGA4Analytics ga4Analytics)
        {
            this.brivoViaService = brivoViaService;
            this.dialogService = dialogService;
            this.ga4Analytics = ga4Analytics;

            SaveCommand = new DelegateCommand(Save, CanExecuteSave)
                .ObservesProperty(() => IsSaving)
                .ObservesProperty(() => FileNameWithoutExtension);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public string FileNameWithoutExtension
        {
            get => fileNameWithoutExtension;
            set => SetProperty(ref fileNameWithoutExtension, value);
        }

        public string FileExtension { get; private set; }

        public string FilePath { get; private set; }

        public bool IsSaving
        {
            get => isSaving;
            private set => SetProperty(ref isSaving, value);
        }

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is QuickSaveParameters quickSave)
            {
                FilePath = quickSave.FileName;
                FileNameWithoutExtension = Path.GetFileNameWithoutExtension(quickSave.FileName);
                FileExtension = Path.GetExtension(quickSave.FileName);
                saveInDriveRoot = quickSave.SaveInDriveRoot;
                triggeredBy = quickSave.TriggeredBy;
            }
        }

        public override bool CanCloseDialog()
        {
            return !IsSaving;
        }

        private bool CanExecuteSave() => !IsSaving && !string.IsNullOrWhiteSpace(FileNameWithoutExtension);

        private async void Save()
        {
            if (!brivoViaService.User.IsLogged)
            {
                dialogService.ShowLoginDialog(new LoginDialogParameters(triggeredBy));
                if (!brivoViaService.User.IsLogged)
                {
                    return;
                }
            }

            var token = cts.Token;
            string newFileName = FileNameWithoutExtension.Trim() + FileExtension;
            bool saved = false;
            IsSaving = true;
            try
            {
                await saveInDriveRoot(brivoViaService.User.Account, FilePath, newFileName, FileExtension, token);
                saved = true;
                ga4Analytics.TrackSaveAsFile(triggeredBy, null);
            }
            catch (FileAlreadyExistException)
            {
                dialogService.ShowMessageBox(FileAlreadyExistChangeFileName, OfficeSuiteDriveDialogTitle);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                ga4Analytics.TrackSaveAsFile(triggeredBy, null, e.Message);
                dialogService.ShowGenericError();
            }
            finally
            {
                IsSaving = false;
            }

            if (saved || token.IsCancellationRequested)
            {
                RaiseRequestClose(new QuickSaveResult(saved));
            }
        }

        private void Cancel()
        {
            if (IsSaving)
            {
                cts.Cancel();
                cts = new CancellationTokenSource();
            }
            else
            {
                RaiseRequestClose(new QuickSaveResult(false));
            }
        }
    }
}
