/*
 * Controls the application windows. It shows the start and main windows for a mail account with
 * command-line arguments, activates the active window, closes compose windows, closes or hides the
 * main window, and raises events for main window creation, showing and loading.
 */
using GalreRex.Mail.Core;
using OfficeSuite.Organizer.Wpf.Events;
using System;
using System.Windows;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IWindowsManager
    {
        event EventHandler<EventArgs> StartWindowShown;
        event EventHandler<AccountWizardWindowClosedEventArgs> AccountWizardWindowClosed;

        void ShowStartWindow(IMailAccount mailAccount, string[] commandLineArgs);

        event EventHandler<WindowEventArgs> MainWindowCreated;
        event EventHandler<WindowEventArgs> MainWindowShown;
        event EventHandler<WindowEventArgs> MainWindowLoaded;

        void ShowMainWindow(IMailAccount mailAccount, string[] commandLineArgs);

        void ActivateActiveWindow(IMailAccount mailAccount, string[] commandLineArgs);

        void CloseComposeWindows();

        void CloseMainWindow();
        void HideMainWindow();

        Window MainWindow { get; }
    }
}
