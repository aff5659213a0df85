/*
 * Opens the app's message boxes and windows, resolving each window's view model from the Unity
 * container. Message boxes go through ShowMessageCore, which uses the active non-topmost window as
 * parent when there is one. Windows are shown in one of two ways. Most go through the base class's
 * ShowWindow or ShowDialog with dialog parameters and a result callback. The two premium and
 * payment windows use ConfigureAndShowWindow, which centers an ownerless taskbar window and calls
 * back with null when it closes. All window methods except the move-progress one return a
 * WindowWrapper, so callers can later focus or close the window.
 */
using System;
using System.Linq;
using System.Windows;
using MiraLor;
using OfficeSuite.Localization;
using MiraLor.Controls.Dialogs.Payment;
using SynchronizerApp.ViewModels;
using SynchronizerApp.Windows;
using SynchronizerApp.Windows.Login;
using SynchronizerApp.Windows.Login.ViewModels;
using SynchronizerApp.Windows.Login.Views;
using SynchronizerApp.Windows.Views;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Mvvm;
using MiraLor.Controls.Dialogs.ViewModels;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Upgrade.ViewModels;
using SynchronizerApp.Upgrade.Views;
using SynchronizerApp.Views;
using Unity;
using Unity.Resolution;

namespace SynchronizerApp.DialogServices
{
    public class DialogService : DialogServiceBase, IDialogService
    {
        private readonly IUnityContainer unityContainer;

        public DialogService(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        public void ShowInfoNotification(string message, string title)
        {
            ShowMessage(message, title, GaldeTixButton.OK, GaldeTixImage.Information);
        }

        public void ShowErrorNotification(string message, string title)
        {
            ShowMessage(message, title, GaldeTixButton.OK, GaldeTixImage.Error);
        }

        public void ShowGenericError()
        {
            ShowErrorNotification(LocalizersRegistry.Localize("OSM_GenericErrorMessage"), LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
        }

        public GaldeTixResult ShowMessage(string message, string title, GaldeTixButton button, GaldeTixImage icon)
        {
            // Routes every public message through ShowMessageCore, so all of them get the same
            // parent selection.
            return ShowMessageCore(message, title, button, icon);
        }

        public IWindow ShowPreferences(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var window = new PreferencesWindow();
            var viewModel = unityContainer.Resolve<PreferencesWindowViewModel>();
            // Only the preferences and move-progress view models are checked for IDialogAware
            // before showing.
            ThrowIfNotDialogAware(viewModel);
            ShowWindow(window, viewModel, parameters, closedCallback);
            return new WindowWrapper(window);
        }

        public void ShowMoveProgressWindow(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var window = new MoveRootFolderWindow();
            var viewModel = unityContainer.Resolve<MoveRootFolderViewModel>();
            ThrowIfNotDialogAware(viewModel);
            // The active non-topmost window, which may be null, is passed as the parent. This is
            // the only method here that uses ShowDialog.
            Window? parentWindow = GetActiveNonTopMostWindow();
            ShowDialog(window, viewModel, parameters, closedCallback, parentWindow);
        }

        public IWindow ShowVersionHistory(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var window = new ManageFileVersionsWindow();

            var viewModel = unityContainer.Resolve<ManageFileRevisionsViewModel>();
            // Centered on screen and given a taskbar entry before showing.
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowInTaskbar = true;

            ShowWindow(window, viewModel, parameters, closedCallback, null);
            return new WindowWrapper(window);
        }

        /// <summary>
        /// Takes no dialog parameters. The callback receives the view model's SyncUserStore
        /// whenever the window closes, however it is closed.
        /// </summary>
        public IWindow ShowSetupWizard(Action<SyncUserStore> closedCallback)
        {
            var window = new SetupDriveWizard
            {
                Owner = null,
            };

            var setupDriveWizardViewModel = unityContainer.Resolve<SetupDriveWizardViewModel>();

            window.DataContext = setupDriveWizardViewModel;
            window.Closed += (sender, args) =>
            {
                closedCallback.Invoke(setupDriveWizardViewModel.SyncUserStore);
            };
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show();
            return new WindowWrapper(window);
        }

        public GaldeTixResult AskProblemWithRootFolderQuestion(string message)
        {
            // A Yes/No question under the shared app title; the caller acts on the returned
            // result.
            return ShowMessageCore(message, LocalizersRegistry.Localize("OSS_MessageBoxTitle"), GaldeTixButton.YesNo, GaldeTixImage.Question);
        }

        public IWindow ShowGoPremium(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var window = new GoPremiumWindow();
            var viewModel = unityContainer.Resolve<GoPremiumViewModel>();

            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowInTaskbar = true;

            ShowWindow(window, viewModel, parameters, closedCallback, null);
            return new WindowWrapper(window);
        }

        public IWindow ShowGoPremiumWizard(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var window = new UwpDriveGoPremiumWizard();
            var viewModel = unityContainer.Resolve<UwpDriveGoPremiumWizardViewModel>();
            // The view model receives the parameters here because ConfigureAndShowWindow only sets
            // it as DataContext.
            viewModel.OnWizardOpened(parameters);
            return ConfigureAndShowWindow(window, viewModel, closedCallback);
        }

        public IWindow ShowPaymentWindow(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var window = new PaymentDialog();
            var viewModel = unityContainer.Resolve<StripePaymentDialogViewModel>();
            // Same order as the wizard: parameters are passed to the view model before the window
            // is shown.
            viewModel.OnDialogOpened(parameters);

            return ConfigureAndShowWindow(window, viewModel, closedCallback);
        }

        public IWindow ShowShareWindow(IDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            ShareFileDialog window = new ShareFileDialog();
            window.ShowInTaskbar = true;

            var viewModel = unityContainer.Resolve<ShareFileViewModel>();

            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            ShowWindow(window, viewModel, parameters, closedCallback);
            return new WindowWrapper(window);
        }

        private GaldeTixResult ShowMessageCore(string message, string title, GaldeTixButton button, GaldeTixImage icon)
        {
            GaldeTixResult result;
            // When no active non-topmost window exists, the overload without a parent is used.
            Window? parent = GetActiveNonTopMostWindow();
            if (parent is not null)
            {
                result = GaldeTix.Show(parent, message, title, button, icon);
            }
            else
            {
                result = GaldeTix.Show(message, title, button, icon);
            }

            return result;
        }

        private WindowWrapper ConfigureAndShowWindow(Window window, object dataContext, Action<IDialogResult> closedCallback)
        {
            window.DataContext = dataContext;

            // The handler is declared first and assigned afterwards so the lambda can unsubscribe
            // itself. The callback gets null because these windows report no dialog result.
            EventHandler? closedHandler = null;
            closedHandler = (o, e) =>
            {
                window.Closed -= closedHandler;
                closedCallback?.Invoke(null);
            };

            window.Closed += closedHandler;
            // With no owner, the window does not depend on whichever window was active.
            window.Owner = null;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowInTaskbar = true;

            window.Show();
            return new WindowWrapper(window);
        }

        private void ThrowIfNotDialogAware(BindableBase viewModel)
        {
            // A resolved view model without IDialogAware is rejected before any window is created.
            if (viewModel is not IDialogAware)
            {
                throw new NullReferenceException("A dialog's ViewModel must implement the IDialogAware interface");
            }
        }

        private Window? GetActiveNonTopMostWindow()
        {
            var elranexApp = Application.Current;
            // Returns null when there is no WPF Application; otherwise returns the first active
            // window that is not topmost. The topmost widget from WidgetWindowService is skipped
            // this way.
            return elranexApp == null ? null : elranexApp.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive && !x.Topmost);
        }
    }
}
