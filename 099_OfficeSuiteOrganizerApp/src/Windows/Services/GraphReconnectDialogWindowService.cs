/*
 * Asks the user to reconnect the mail accounts that the graph migration service reports as needing
 * it, then acts on the answer. ShowDialogAsync shows a modal dialog over a dimming overlay on the
 * dispatcher. If the answer is Reconnect and exactly one account is affected, the Gmail login
 * dialog opens for the Microsoft 365 Graph provider. Its OAuth result is turned into a wizard
 * context that the application uses to migrate the existing account. With several accounts, the
 * file menu's Info page is opened so the user can handle them there.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.GraphMigration;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Framework;
using OfficeSuite.OAuth2;
using Application = System.Windows.Application;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class GraphReconnectDialogWindowService : IGraphReconnectDialogWindowService
    {
        private readonly IWindowsManager windowsManager;
        private readonly IDispatcher dispatcher;
        private readonly System.Func<GraphReconnectDialogViewModel> viewModelFactory;
        private readonly IChangeLoginWindowService changeLoginWindowService;
        private readonly IGraphMigrationService graphMigrationService;
        private readonly IGraphAccountWizardContextService graphAccountWizardContextService;
        private readonly IAccountConfigurationContextFactory accountConfigurationContextFactory;
        private readonly IApplication application;
        private readonly ILogger logger;

        public GraphReconnectDialogWindowService(
            IWindowsManager windowsManager,
            IDispatcher dispatcher,
            Func<GraphReconnectDialogViewModel> viewModelFactory,
            IChangeLoginWindowService changeLoginWindowService,
            IGraphMigrationService graphMigrationService,
            IGraphAccountWizardContextService graphAccountWizardContextService,
            IAccountConfigurationContextFactory accountConfigurationContextFactory,
            IApplication application,
            ILogger logger)
        {
            this.windowsManager = windowsManager;
            this.dispatcher = dispatcher;
            this.viewModelFactory = viewModelFactory;
            this.changeLoginWindowService = changeLoginWindowService;
            this.graphMigrationService = graphMigrationService;
            this.graphAccountWizardContextService = graphAccountWizardContextService;
            this.accountConfigurationContextFactory = accountConfigurationContextFactory;
            this.application = application;
            this.logger = logger;
        }

        /// <summary>
        /// Does nothing when no account needs reconnecting. Any result other than Reconnect ends
        /// the call once the dialog closes.
        /// </summary>
        public async Task ShowDialogAsync()
        {
            var accounts = graphMigrationService.GetAccountsNeedingReconnect();
            if (accounts.Count <= 0)
            {
                return;
            }

            // Starts as Dismissed, so a dialog that fails is treated as declined.
            var result = GraphReconnectDialogResult.Dismissed;
            // The reconnect step waits until after this await, so its own login dialog opens only
            // once this modal has closed.
            await dispatcher.InvokeAsync(() =>
            {
                result = ShowModal(accounts);
            });

            if (result == GraphReconnectDialogResult.Reconnect)
            {
                await ReconnectAffectedAccountsAsync(accounts);
            }
        }

        /// <summary>
        /// An empty list does nothing. One account goes through the login dialog, and its migration
        /// runs in the callback after OAuth succeeds. Two or more accounts go to the accounts page
        /// instead.
        /// </summary>
        public async Task ReconnectAffectedAccountsAsync(IReadOnlyList<IMailAccount> accounts)
        {
            if (accounts.Count == 1)
            {
                var account = accounts[0];
                // Passing a callback makes the login dialog run its login command on load. The
                // dialog's own result is ignored here.
                await changeLoginWindowService.ShowGmailDialog(
                    account,
                    ConnectionType.Shared,
                    ServerProviderType.Microsoft365Graph,
                    oauthResult => MigrateToGraphAsync(account, oauthResult));
            }
            else if (accounts.Count > 1)
            {
                OpenAccountsSection();
            }
        }

        /// <summary>
        /// Builds a wizard context as for a new Graph OAuth account, using the existing account's
        /// address and display name. It then turns that context into an account configuration and
        /// has the application migrate the existing account with it.
        /// </summary>
        private Task MigrateToGraphAsync(IMailAccount account, OAuthResult oauthResult)
        {
            var context = new AccountWizardContext
            {
                ServerProviderType = ServerProviderType.Microsoft365Graph,
                IsOAuth = true,
                OAuthResult = oauthResult
            };
            context.MailPersonalData.EmailAddress = account.MailAddress;
            context.MailPersonalData.DisplayName = account.DisplayName;
            // Both credentials of the pair hold the same address and OAuth token.
            context.MailPersonalData.Credentials =
                new MailCredentialsPair(
                    new MailCredentials(account.MailAddress, oauthResult.Token),
                    new MailCredentials(account.MailAddress, oauthResult.Token));

            context.CalendarPersonalData.UserName = account.MailAddress;
            context.ContactsUsername = account.MailAddress;

            // Both settings steps fill the context before the configuration context is created
            // from it.
            graphAccountWizardContextService.SetMailSettings(context, true, null);
            graphAccountWizardContextService.SetCalendarAndContactsSettings(context, true);

            var accountConfigurationContext = accountConfigurationContextFactory.CreateAccountContext(context);
            return application.MigrateAccountToGraphAsync(account.Account, accountConfigurationContext);
        }

        /// <summary>
        /// Runs on the UI thread and blocks until the dialog closes. Any exception is logged, the
        /// dialog is closed if it was created, and Dismissed is returned. Either way, the finally
        /// block removes the overlay and reactivates the main window.
        /// </summary>
        private GraphReconnectDialogResult ShowModal(IReadOnlyList<IMailAccount> accounts)
        {
            var mainWindow = windowsManager.MainWindow;
            GraphReconnectDialogWindow view = null;
            Window overlay = null;
            var result = GraphReconnectDialogResult.Dismissed;
            try
            {
                var viewModel = viewModelFactory();
                viewModel.Initialize(accounts);
                view = new GraphReconnectDialogWindow
                {
                    DataContext = viewModel,
                    Owner = mainWindow
                };
                overlay = CreateOverlay(mainWindow);
                // Shown without blocking before the modal dialog, so it dims the main window for
                // as long as the dialog stays open.
                overlay.Show();
                view.ShowDialog();
                // Read after ShowDialog returns, so it holds the choice made in the dialog.
                result = viewModel.Result;
            }
            catch (System.Exception exception)
            {
                logger.LogError(exception);
                view?.Close();
            }
            finally
            {
                overlay?.Close();
                mainWindow?.Activate();
            }

            return result;
        }

        /// <summary>
        /// Does nothing unless the main window is a MainWindow.
        /// </summary>
        private void OpenAccountsSection()
        {
            if (windowsManager.MainWindow is MainWindow mainWindow)
            {
                // The file menu is opened first, then its Info page is shown.
                mainWindow.ShowFileMenu(true, "Open", false, null);
                mainWindow.ShowFileMenuWindow("Info", false, null);
            }
        }

        /// <summary>
        /// Returns a borderless black window at 0.4 opacity, sized to the main window and centred
        /// on it as owner. The caller shows it and closes it.
        /// </summary>
        private static Window CreateOverlay(Window mainWindow)
        {
            return new Window
            {
                Background = System.Windows.Media.Brushes.Black,
                Opacity = 0.4,
                ShowInTaskbar = false,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                Width = mainWindow.ActualWidth,
                Height = mainWindow.ActualHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = mainWindow
            };
        }
    }
}
