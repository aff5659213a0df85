/*
 * Contract for the window-opening side of the dialog service, on top of the notification messages
 * it inherits. Methods that return IWindow give the caller a handle to bring the window forward or
 * close it. ShowMoveProgressWindow returns nothing, and the setup wizard reports a SyncUserStore
 * instead of a dialog result. AskProblemWithRootFolderQuestion returns the button the user picked.
 */
using System;
using System.Windows;
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Upgrade.ViewModels;
using SynchronizerApp.Windows.Login;

namespace SynchronizerApp.DialogServices
{
    public interface IDialogService : INotificationDialogService
    {
        IWindow ShowPreferences(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        IWindow ShowSetupWizard(Action<SyncUserStore> closedCallback);

        GaldeTixResult AskProblemWithRootFolderQuestion(string message);

        IWindow ShowGoPremium(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        IWindow ShowGoPremiumWizard(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        IWindow ShowVersionHistory(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        IWindow ShowPaymentWindow(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        void ShowMoveProgressWindow(IDialogParameters parameters, Action<IDialogResult> closedCallback);

        IWindow ShowShareWindow(IDialogParameters parameters, Action<IDialogResult> closedCallback);
    }
}
