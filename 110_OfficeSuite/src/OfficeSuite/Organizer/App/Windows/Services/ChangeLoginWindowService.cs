/*
 * Shows the change-login and Gmail change-login dialogs inside the dispatcher call, reusing one
 * injected view model per dialog kind. Each call resets DialogResult, sets the account and
 * connection type, opens the window owned by the main window, and reads DialogResult once it
 * closes. The answer is null when the dialog closed without setting a result. Because the view
 * models are shared, any state other than the three fields set here carries over from earlier
 * calls.
 */
using QuareFen;
using OfficeSuite.Mail.Core;
using System.Threading.Tasks;
using System.Windows;
using OfficeSuite.Organizer.App.Commands;
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class ChangeLoginWindowService : IChangeLoginWindowService
    {
        /// <summary>
        /// Not readonly, but assigned only in the constructor.
        /// </summary>
        private WindowsManager windowsManager;
        private readonly IDispatcher dispatcher;
        /// <summary>
        /// A single instance is reused for every call; ShowDialog resets the fields it relies on
        /// before each use.
        /// </summary>
        readonly ChangeLoginViewModel changeLoginViewModel;
        private readonly ChangeGmailLoginViewModel changeGmailLoginViewModel;

        public ChangeLoginWindowService(
            WindowsManager windowsManager,
            IDispatcher dispatcher,
            ChangeLoginViewModel changeLoginViewModel,
            ChangeGmailLoginViewModel changeGmailLoginViewModel)
        {
            this.windowsManager = windowsManager;
            this.dispatcher = dispatcher;
            this.changeLoginViewModel = changeLoginViewModel;
            this.changeGmailLoginViewModel = changeGmailLoginViewModel;
        }

        public async Task<bool?> ShowDialog(
            IAccount account,
            ConnectionType connectionType)
        {
            // Captured by the lambda and written inside the dispatcher call; it is read only after
            // that call is awaited.
            bool? result = null;

            await dispatcher.InvokeAsync(
                () =>
                {
                    // Resetting prevents an earlier dialog's answer from being returned when the
                    // user closes this one without choosing.
                    changeLoginViewModel.DialogResult = null;
                    changeLoginViewModel.Account = account;
                    changeLoginViewModel.ConnectionType = connectionType;

                    var window = new ChangeLoginWindow
                    {
                        DataContext = changeLoginViewModel,
                        Owner = windowsManager.MainWindow,
                    };

                    // Blocks until the window closes; its own return value is ignored in favour of
                    // the view model's DialogResult.
                    window.ShowDialog();

                    result = changeLoginViewModel.DialogResult;
                }
            );

            return result;
        }

        /// <summary>
        /// Same flow as ShowDialog, but with the Gmail view model and window and an IMailAccount.
        /// </summary>
        public async Task<bool?> ShowGmailDialog(
            IMailAccount account,
            ConnectionType connectionType)
        {
            bool? result = null;
            await dispatcher.InvokeAsync(
                () =>
                {
                    // Reset for the same reason as in ShowDialog, since this view model is also
                    // shared across calls.
                    changeGmailLoginViewModel.DialogResult = null;
                    changeGmailLoginViewModel.MailAccount = account;
                    changeGmailLoginViewModel.ConnectionType = connectionType;

                    var window = new ChangeGmailLoginWindow
                    {
                        DataContext = changeGmailLoginViewModel,
                        Owner = windowsManager.MainWindow,
                    };

                    window.ShowDialog();

                    result = changeGmailLoginViewModel.DialogResult;
                }
            );

            return result;
        }
    }
}
