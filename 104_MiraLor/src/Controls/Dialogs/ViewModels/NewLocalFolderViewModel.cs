/*
 * Dialog view model that creates a folder on disk under the root directory passed in when the
 * dialog opens, checking the name against that directory.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Presentation.FileNames;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using System.IO;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class NewLocalFolderViewModel : ManageFileViewModelBase
    {
        public NewLocalFolderViewModel(
            CommonDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        private readonly CommonDialogService dialogService;

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is NewLocalFolderParameters p)
            {
                rootDirectory = p.RootDirectory;
                validator = new LocalNameValidator(rootDirectory);
            }
        }

        protected override void Confirm()
        {
            try
            {
                // For example, root C:\Docs and name " Reports " give C:\Docs\Reports. The work is
                // synchronous, so IsBusy is never set here.
                var newFolderPath = Path.Combine(rootDirectory, GetTrimmedName());
                Directory.CreateDirectory(newFolderPath);
                RaiseRequestClose(new NewLocalFolderResult(newFolderPath));
            }
            catch
            {
                // Any exception keeps the dialog open and shows a generic error instead of
                // closing.
                dialogService.ShowGenericError();
            }
        }
    }
}
