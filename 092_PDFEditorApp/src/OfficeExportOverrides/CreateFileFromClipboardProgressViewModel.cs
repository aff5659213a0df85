/*
 * Shows an indeterminate progress dialog while the main window builds a PDF from the clipboard.
 * Opening the dialog starts the work, and when it finishes the dialog asks to close, passing the
 * success flag in a CreateFileFromImageResult.
 */
using System;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.ViewModels;
using MiraLor;
using OfficeSuite;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;

namespace PDFEditorApp.OfficeExportOverrides
{
    class CreateFileFromClipboardProgressViewModel : IndeterminateProgressViewModel
    {
        public CreateFileFromClipboardProgressViewModel() : base()
        {
            Title = OfficeSuite.Localization.LocalizersRegistry.Localize("CreateFromClipboardTitle");

            Text = OfficeSuite.Localization.LocalizersRegistry.Localize("CreateFromImageProgressMessage");
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            CreateFromClipboard();
        }

        /// <summary>
        /// Because this is async void, OnDialogOpened returns before creation finishes; the close
        /// request follows once the await resumes.
        /// </summary>
        private async void CreateFromClipboard()
        {
            bool success = await PDFCommon.PDFApplication.MainWindow.CreateFromClipboard();
            
            RaiseRequestClose(new CreateFileFromImageResult(success));
        }
    }
}
