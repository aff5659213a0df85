/*
 * Renames a cloud folder. The dialog parameters supply the item's key, current name and the
 * existing names, the name field starts with the current name, and the validator checks the new
 * name against the existing names. Confirm sends the trimmed name with a trailing slash to the
 * remote rename call and closes with the trimmed name without the slash. Any failure shows a
 * generic error and leaves the dialog open.
 */
using QuareFen;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Presentation.FileNames;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using OfficeSuite;
using OfficeSuite.BrivoVia.Contracts;
using Prism.Commands;
using System;
using System.Threading;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    internal class RenameCloudDirectoryViewModel : ManageFileViewModelBase
    {
        private readonly CommonDialogService dialogService;
        private readonly IBrivoViaService brivoViaService;

        private string fileKey;
        private string origName;

        public RenameCloudDirectoryViewModel(CommonDialogService dialogService, IBrivoViaService brivoViaService)
            : base()
        {
            this.dialogService = dialogService;
            this.brivoViaService = brivoViaService;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is RenameCloudFileOrFolderParameters cloudParameters)
            {
                fileKey = cloudParameters.Key;
                origName = cloudParameters.Name;
                name = cloudParameters.Name;

                // Built only when the parameters are RenameCloudFileOrFolderParameters; other
                // parameter types leave key, name and validator unset.
                validator = new CloudNameValidator(cloudParameters.ExistingNames);
            }
        }

        /// <summary>
        /// async void, so every exception from the awaited call must be caught below; IsBusy stays
        /// true for the whole round trip and finally always clears it.
        /// </summary>
        protected override async void Confirm()
        {
            IsBusy = true;

            try
            {
                var trimmedName = GetTrimmedName();

                User user = brivoViaService.User;
                // The remote name carries a trailing slash, so "Reports" is sent as "Reports/",
                // while the result passed back below is the bare "Reports".
                var cloudFileName = trimmedName + "/";
                await ((IFiles)brivoViaService.Api).Rename(user.Account, user.Token, fileKey, cloudFileName, CancellationToken.None);

                RaiseRequestClose(new RenameCloudFileOrFolderResult(trimmedName));
            }
            catch
            {
                // Any exception, including a failed rename, shows one generic error;
                // RaiseRequestClose is skipped, so the dialog stays open.
                dialogService.ShowGenericError();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
