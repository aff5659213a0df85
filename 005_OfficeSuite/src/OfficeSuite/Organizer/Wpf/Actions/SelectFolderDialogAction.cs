/*
 * Shows a folder-picker dialog titled with the notification text and returns the choice as a
 * dialog result: OK with the chosen path, or None with a null path.
 */
using QuareFen.Wpf.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows;
using OfficeSuite.Framework.Wpf.DialogActions;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Organizer.Wpf.Actions;

public class SelectFolderDialogAction : DialogAction<string, DialogResult<string>>
{
    /// <summary>
    /// Static, so the last chosen folder is shared by every instance and becomes the next dialog's
    /// starting folder; it stays null until a pick succeeds.
    /// </summary>
    private static string lastOpenedDirectory;

    protected override DialogResult<string> InvokeInternal(string notification)
    {
        using CommonOpenFileDialog dialog = new()
        {
            Title = notification,
            EnsurePathExists = true,
            IsFolderPicker = true,
            DefaultDirectory = !string.IsNullOrEmpty(lastOpenedDirectory) ? lastOpenedDirectory : null,
        };

        var parentWindow = Window.GetWindow(this.AssociatedObject);
        var dialogResult = dialog.ShowDialog(parentWindow);

        var result = MessageBoxResult.None;
        string path = null;
        if (dialogResult == CommonFileDialogResult.Ok)
        {
            result = MessageBoxResult.OK;
            path = lastOpenedDirectory = dialog.FileName;
        }

        return new DialogResult<string>(result, path);
    }
}
