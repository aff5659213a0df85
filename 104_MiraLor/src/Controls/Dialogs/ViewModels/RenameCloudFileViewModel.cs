/*
 * Renames a cloud file while keeping its extension fixed. The name from the dialog parameters is
 * split into an editable base name and a separately held Extension, and the validator checks names
 * together with that extension against the existing names. Confirm sends the trimmed base name
 * plus the original extension to the remote rename call and closes with that full name on success.
 * On any failure it shows a generic error and stays open.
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
using System.IO;
using System.Threading;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    internal class RenameCloudFileViewModel : ManageFileViewModelBase
    {
        private readonly CommonDialogService dialogService;
        private readonly IBrivoViaService brivoViaService;

        private string fileKey;
        private string origName;

        public RenameCloudFileViewModel(CommonDialogService dialogService, IBrivoViaService brivoViaService) 
            : base()
        {
            this.dialogService = dialogService;
            this.brivoViaService = brivoViaService;
        }

        #region Properties

        /// <summary>
        /// Assigned only in OnDialogOpened through a plain private setter, so no change
        /// notification is raised for it.
        /// </summary>
        public string Extension { get; private set; }

        #endregion

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is RenameCloudFileOrFolderParameters cloudParameters)
            {
                fileKey = cloudParameters.Key;
                origName = cloudParameters.Name;
                // Example: "Budget.final.xlsx" gives name "Budget.final" and Extension ".xlsx"; a
                // name with no dot gives an empty Extension.
                name = Path.GetFileNameWithoutExtension(cloudParameters.Name);
                Extension = Path.GetExtension(cloudParameters.Name);

                // The extension is handed to the validator because the user edits only the base
                // name while the stored name includes it.
                validator = new CloudNameValidator(cloudParameters.ExistingNames, Extension);
            }
        }

        protected override async void Confirm()
        {
            IsBusy = true;

            try
            {
                var trimmedName = GetTrimmedName();
                // Example: base "Budget" with ".xlsx" gives "Budget.xlsx", which is both sent to
                // the server and returned as the result.
                var newName = trimmedName + Extension;

                User user = brivoViaService.User;
                await ((IFiles)brivoViaService.Api).Rename(user.Account, user.Token, fileKey, newName, CancellationToken.None);

                RaiseRequestClose(new RenameCloudFileOrFolderResult(newName));
            }
            catch
            {
                // On failure no close is requested, and the finally block still clears IsBusy.
                dialogService.ShowGenericError();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
