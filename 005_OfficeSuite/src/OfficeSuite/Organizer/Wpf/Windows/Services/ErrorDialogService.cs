/*
 * Shows an error message box over the main window. It first brings the window to the foreground
 * and restores it if minimized, then opens a modal dialog owned by that window. Both steps run
 * through the dispatcher, and the main window comes from a lazily resolved windows manager. When
 * there is no main window, no dialog is shown and the task still completes.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Core;
using QuareFen.Wpf.Dialogs;
using System.Windows;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;
using MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage;

namespace OfficeSuite.Organizer.Wpf.Windows.Services;

public class ErrorDialogService : IErrorDialogService
{
    private readonly IDispatcher dispatcher;
    private readonly Lazy<IWindowsManager> windowsManager;

    public ErrorDialogService(IDispatcher dispatcher, Lazy<IWindowsManager> windowsManager)
    {
        this.dispatcher = dispatcher;
        this.windowsManager = windowsManager;
    }

    public async Task ShowDialog(string errorTitle, string errorMessage)
    {
        // The lazy manager is resolved here on the calling thread, before any dispatcher work
        // runs.
        var mainWindow = windowsManager.Value.MainWindow;
        await dispatcher.InvokeAsync(() => ActivateAndFocusWindow(mainWindow));

        await dispatcher.InvokeAsync(() =>
        {
            // The main window is read again on the dispatcher, so the dialog's owner is whatever
            // the main window is at that moment.
            mainWindow = windowsManager.Value.MainWindow;
            
            if (mainWindow != null)
            {
                var messageBox = new MessageBoxDialog2
                {
                    Title = errorTitle,
                    Text = errorMessage,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = MessageBoxImage.Error,
                    Owner = mainWindow
                };

                // ShowDialog blocks this dispatcher call until the box is closed, so the returned
                // task completes only after the user dismisses it.
                messageBox.ShowDialog();
            }
        });
    }

    private void ActivateAndFocusWindow(Window window)
    {
        if (window != null)
        {
            window.Activate();
            // Switching Topmost on and then off raises the window above the others without leaving
            // it pinned on top.
            window.Topmost = true;
            window.Topmost = false;

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
        }
    }
}
