/*
 * Handles a Prism interaction request whose context is an OpenFolderDialogConfirmation by showing
 * a folder picker owned by the window that holds the associated element. On OK it stores the
 * chosen folder and sets Result to true. Contexts of any other type are ignored, and their
 * callback is never called.
 */
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;
using GalreRex.Framework.Wpf.Prism.Dialogs;

namespace GalreRex.Mail.Wpf.Core
{
    public class OpenFolderDialogAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;

            if (args.Context is OpenFolderDialogConfirmation openFolderDialogConfirmation)
            {
                using var openFileDialog = new CommonOpenFileDialog()
                {
                    Title = openFolderDialogConfirmation.Title,
                    EnsurePathExists = true,
                    IsFolderPicker = true,
                    DefaultDirectory = openFolderDialogConfirmation.InitialDirectory
                };

                var parentWindow = Window.GetWindow(this.AssociatedObject);
                var result = openFileDialog.ShowDialog(parentWindow);
                if (result == CommonFileDialogResult.Ok)
                {
                    openFolderDialogConfirmation.Result = true;
                    openFolderDialogConfirmation.SelectedFolderName = openFileDialog.FileName;
                }

                // The callback also runs on cancel, with Result left unchanged, so the requester
                // always resumes.
                args.Callback();
            }
        }
    }
}
