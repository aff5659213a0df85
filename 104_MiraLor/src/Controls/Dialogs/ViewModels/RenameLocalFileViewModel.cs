/*
 * Renames a file on disk within its own folder. The path from the dialog parameters is split into
 * the folder, an editable base name and the extension, and the validator checks the new name
 * inside that folder. Confirm moves the file to the new path and closes with it, or shows a
 * generic error and stays open on any exception. Unlike the cloud rename view models it runs
 * synchronously and never sets IsBusy.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Presentation.FileNames;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using Prism.Commands;
using System.IO;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class RenameLocalFileViewModel : ManageFileViewModelBase
    {
        private readonly CommonDialogService dialogService;

        private string origPath;
        private string _extension;

        public RenameLocalFileViewModel(CommonDialogService dialogService)
            : base()
        {
            this.dialogService = dialogService;
        }

        #region Properties

        /// <summary>
        /// Uses SetProperty, so the view is notified when OnDialogOpened fills it.
        /// </summary>
        public string Extension
        {
            get => _extension;
            private set => SetProperty(ref _extension, value);
        }

        #endregion

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is RenameLocalFileOrFolderParameters localParameters)
            {
                origPath = localParameters.Path;
                rootDirectory = Path.GetDirectoryName(localParameters.Path);
                name = Path.GetFileNameWithoutExtension(localParameters.Path);
                Extension = Path.GetExtension(localParameters.Path);

                // The validator is bound to the file's own folder, so names are checked against
                // that folder's contents with the unchanged extension.
                validator = new LocalNameValidator(rootDirectory, Extension);
            }
        }

        protected override void Confirm()
        {
            try
            {
                var trimmedName = GetTrimmedName();
                // Example: folder C:\Docs, name "Plan" and ".txt" give C:\Docs\Plan.txt; the
                // extension is appended after Combine, not joined as a path segment.
                var newPath = Path.Combine(rootDirectory, trimmedName) + Extension;

                // File.Move throws if the target already exists or the source is gone, and the
                // catch below turns that into the generic error.
                File.Move(origPath, newPath);
                RaiseRequestClose(new RenameLocalFileOrFolderResult(newPath));
            }
            catch
            {
                dialogService.ShowGenericError();
            }
        }
    }
}
