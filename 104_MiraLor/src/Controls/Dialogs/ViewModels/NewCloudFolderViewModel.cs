/*
 * Dialog view model that creates a folder in the cloud store. Opening the dialog records the
 * parent folder id and builds a validator from the names already there. Confirming sends a Mkdir
 * request with the signed-in user's account and token and closes with the returned result.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using QuareFen.Presentation.FileNames;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using System;
using System.Threading;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class NewCloudFolderViewModel : ManageFileViewModelBase
    { 
        private readonly CommonDialogService dialogService;
        private readonly IBrivoViaService brivoViaService;

        private string parentFolderId;

        public NewCloudFolderViewModel(
            CommonDialogService dialogService,
            IBrivoViaService brivoViaService)
        {
            this.dialogService = dialogService;
            this.brivoViaService = brivoViaService;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Any other parameter type leaves the validator null, so OK never enables.
            if (parameters is NewCloudFolderParameters p)
            {
                parentFolderId = p.ParentFolderId;
                validator = new CloudNameValidator(p.ExistingNames);
            }
        }

        protected override async void Confirm()
        {
            // Setting IsBusy disables OK while the request is awaited, so a second click cannot
            // send another Mkdir.
            IsBusy = true;
            try
            {
                var newFolderName = GetTrimmedName();
                var user = brivoViaService.User;
                var result = await brivoViaService.Api.Mkdir(user.Account, user.Token, parentFolderId, newFolderName, CancellationToken.None);
                RaiseRequestClose(new NewCloudFolderResult(result));
            }
            catch
            {
                // On any failure the dialog stays open with the entered name, and finally clears
                // IsBusy so the user can retry.
                dialogService.ShowGenericError();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
