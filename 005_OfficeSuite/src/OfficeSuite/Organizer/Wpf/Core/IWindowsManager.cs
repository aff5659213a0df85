/*
 * Controls the application's windows. It shows the start and main windows, activates the active
 * window, closes compose windows, closes or hides the main window, and opens a mail viewer by
 * account id and message id. Its events mark the start window being shown, the account wizard
 * closing, and the main window being created, shown and loaded.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Events;
using System;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IWindowsManager
{
    event EventHandler<EventArgs> StartWindowShown;

    event EventHandler<AccountWizardWindowClosedEventArgs> AccountWizardWindowClosed;

    event EventHandler<EventArgs> MainWindowCreating;

    event EventHandler<WindowEventArgs> MainWindowCreated;

    event EventHandler<WindowEventArgs> MainWindowShown;

    /// <summary>
    /// Takes both the account and the raw command-line arguments, as do ShowMainWindow and
    /// ActivateActiveWindow.
    /// </summary>
    void ShowStartWindow(IAccount mailAccount, string[] commandLineArgs);

    event EventHandler<WindowEventArgs> MainWindowLoaded;

    void ShowMainWindow(IAccount mailAccount, string[] commandLineArgs);

    void ActivateActiveWindow(IAccount mailAccount, string[] commandLineArgs);

    void CloseComposeWindows();

    void CloseMainWindow();

    void HideMainWindow();

    Window MainWindow { get; }

    void OpenMailViewer(int accountId, ulong messageId);
}
