/*
 * Opens modal login-change dialogs owned by the main window and returns the DialogResult that the
 * view model holds when the window closes. Each call gets a view model from an injected factory,
 * resets its result, fills in the account and connection type, and shows the window inside a
 * dispatcher call. The Gmail variant also carries an optional provider override and an
 * authentication callback. When that callback is given, the login command starts as soon as the
 * window loads.
 */
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Constants;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using System;
using System.Threading.Tasks;
using System.Windows;
using OfficeSuite.Mail.Core;
using OfficeSuite.OAuth2;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class ChangeLoginWindowService : IChangeLoginWindowService
    {
        private IWindowsManager windowsManager;
        private readonly IDispatcher dispatcher;
        private readonly Func<ChangeLoginViewModel> changeLoginViewModelFactory;
        private readonly Func<ChangeGmailLoginViewModel> changeGmailLoginViewModelFactory;

        public ChangeLoginWindowService(
            IWindowsManager windowsManager,
            IDispatcher dispatcher,
            Func<ChangeLoginViewModel> changeLoginViewModelFactory,
            Func<ChangeGmailLoginViewModel> changeGmailLoginViewModelFactory)
        {
            this.windowsManager = windowsManager;
            this.dispatcher = dispatcher;
            this.changeLoginViewModelFactory = changeLoginViewModelFactory;
            this.changeGmailLoginViewModelFactory = changeGmailLoginViewModelFactory;
        }
       
        /// <summary>
        /// Returns the view model's DialogResult as true, false or null. Null means the window
        /// closed without the view model recording a choice.
        /// </summary>
        public async Task<bool?> ShowDialog(IAccount account, ConnectionType connectionType)
        {
            bool? result = null;

            // ShowDialog is modal, so it blocks inside this dispatcher call until the window
            // closes. The result is captured by the closure and returned after the await.
            await dispatcher.InvokeAsync(() =>
            {
                var viewModel = changeLoginViewModelFactory();
                // Cleared first, so a value left on an instance returned by the factory cannot
                // become this call's result.
                viewModel.DialogResult = null;
                viewModel.ConnectionType = connectionType;
                viewModel.Account = account;
                var view = new ChangeLoginWindow
                {
                    DataContext = viewModel,
                    Owner = windowsManager.MainWindow
                };
                view.ShowDialog();
                result = viewModel.DialogResult;
            });

            return result;
        }

      
        /// <summary>
        /// Both optional arguments are stored on the view model as overrides. Null leaves each
        /// override unset.
        /// </summary>
        public async Task<bool?> ShowGmailDialog(IMailAccount account, ConnectionType connectionType, ServerProviderType? providerTypeOverride = null, Func<OAuthResult, Task> onAuthenticated = null)
        {
            bool? result = null;

            await dispatcher.InvokeAsync(() =>
            {
                var viewModel = changeGmailLoginViewModelFactory();
                viewModel.DialogResult = null;
                viewModel.MailAccount = account;
                viewModel.ConnectionType = connectionType;
                viewModel.ProviderTypeOverride = providerTypeOverride;
                viewModel.OnAuthenticatedOverride = onAuthenticated;
                var view = new ChangeGmailLoginWindow
                {
                    DataContext = viewModel,
                    Owner = windowsManager.MainWindow
                };

                // With a callback, the login command runs once the window has loaded, so the user
                // does not have to start it. For example, GraphReconnectDialogWindowService passes
                // a migration callback here.
                if (onAuthenticated != null)
                {
                    view.Loaded += (_, _) =>
                    {
                        viewModel.ChangeLoginCommand.Execute();
                    };
                }
                
                view.ShowDialog();
                // Read after the modal window closes, so it holds whatever the view model set
                // during the dialog.
                result = viewModel.DialogResult;
            });
            return result;
        }
    }
}
