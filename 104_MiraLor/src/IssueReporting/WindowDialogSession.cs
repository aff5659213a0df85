using System.Windows;
using QuareFen.Presentation.Dialogs;

namespace MiraLor.IssueReporting;

/// <summary>
/// Lets the dialog's view model close the <see cref="Window"/> it is shown in.
/// </summary>
internal sealed class WindowDialogSession : IDialogSession
{
    private readonly Window window;

    public WindowDialogSession(Window window)
    {
        // The window is the one the view model is bound to; closing it ends the modal ShowDialog.
        this.window = window;
    }

    public void Close()
    {
        window.Close();
    }
}
