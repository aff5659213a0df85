/*
 * Shows a folder picker for an OpenFolderDialogConfirmation, owned by the hosting window, and
 * reports the choice through the notification.
 */
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.WindowsAPICodePack.Dialogs;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;
using Prism.Interactivity.InteractionRequest;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class OpenFolderDialogAction : TriggerAction<FrameworkElement>
	{
		protected override void Invoke(object parameter)
		{
			var args = parameter as InteractionRequestedEventArgs;
			if (args.Context is OpenFolderDialogConfirmation notification)
			{
				using var dialog = new CommonOpenFileDialog
				{
					Title = notification.Title,
					EnsurePathExists = true,
					IsFolderPicker = true,
					DefaultDirectory = notification.InitialDirectory
				};

				Window window = Window.GetWindow(AssociatedObject);
				if (dialog.ShowDialog(window) == CommonFileDialogResult.Ok)
				{
					// Result and SelectedFolderName are set only on OK; on cancel they keep their
					// prior values, and the callback below runs in both cases.
					notification.Result = true;
					notification.SelectedFolderName = dialog.FileName;
				}

				args.Callback();
			}
		}
	}
}
