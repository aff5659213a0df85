/*
 * Renames a folder on disk in place. The path from the dialog parameters gives the parent folder
 * and the current folder name, which is edited whole with no extension split. Confirm moves the
 * folder to the parent joined with the trimmed name and closes with the new path, or shows a
 * generic error and stays open on any exception.
 */
using QuareFen;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Presentation.FileNames;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using System.IO;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class RenameLocalFolderViewModel : ManageFileViewModelBase
    {
        private readonly CommonDialogService dialogService;

        private string origPath;
        
        public RenameLocalFolderViewModel(CommonDialogService dialogService)
            : base()
        {
            this.dialogService = dialogService;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is RenameLocalFileOrFolderParameters localParameters)
            {
                origPath = localParameters.Path;
                rootDirectory = Path.GetDirectoryName(localParameters.Path);
                // GetFileName keeps any dot in a folder name, so "v1.2" stays whole instead of
                // being split like a file extension.
                name = Path.GetFileName(localParameters.Path);

                validator = new LocalNameValidator(rootDirectory);
            }
        }

        protected override void Confirm()
        {
            try
            {
                var trimmedName = GetTrimmedName();
                var newPath = Path.Combine(rootDirectory, trimmedName);

                // Directory.Move throws if the target already exists or the source cannot be
                // moved, and the catch below turns that into the generic error.
                Directory.Move(origPath, newPath);
                RaiseRequestClose(new RenameLocalFileOrFolderResult(newPath));
            }
            catch
            {
                dialogService.ShowGenericError();
            }
        }
    }
}
