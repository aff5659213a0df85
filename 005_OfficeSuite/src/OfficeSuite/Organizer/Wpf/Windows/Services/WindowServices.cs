using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Windows.Services
{
    /// <summary>
    /// Abstraction for a service for a dialog window.
    /// </summary>
    /// <remarks>PopUpWindow that shows a dialog as a PopUp currently doesn't implement this service.</remarks>
    public interface IWindowService
    {
        /// <summary>
        /// Method to call when the window should be shown.
        /// </summary>
        void ShowWindow();
    }

    /// <summary>
    /// Abstraction for a service that manages the account migration process.
    /// </summary>
    public interface IAccountMigrationWindowService
    {
        /// <summary>
        /// Called when the count of valid (not removed and not already migrated) <see cref="OrganizerAccountViewModel"/> objects changes.
        /// </summary>
        event EventHandler ValidAccountsCountChanged;

        /// <summary>
        /// The count of valid (not removed and not already migrated) <see cref="OrganizerAccountViewModel"/> objects.
        /// </summary>
        int ValidAccountsCount { get; }

        /// <summary>
        /// Called to prompt the user and ask him if he wants to proceed with the account migration process.
        /// </summary>
        void ShowDialog();

        /// <summary>
        /// Called to prompt the user and ask him if he wants to proceed with the account migration process.
        /// </summary>
        /// <param name="account">The account that should be chosen in the wizard form</param>
        void ShowDialog(Account account);
    }

    /// <summary>
    /// Contacts counterpart of the account migration window service; check
    /// ThereAreAccountsToMigrate before showing the dialog.
    /// </summary>
    public interface IContactsAccountMigrationWindowService
    {
        void ShowDialog();

        bool ThereAreAccountsToMigrate();
    }

    /// <summary>
    /// Prompts for new credentials when a login fails for the given connection type.
    /// </summary>
    public interface IChangeLoginWindowService
    {
        /// <summary>
        /// Called to prompt the user and ask him if he wants to change the password.
        /// Returns the result of the dialog. True if they did, false if they cancelled.
        /// </summary>
        /// <param name="account">The account for which to change the password</param>
        Task<bool?> ShowDialog(IAccount account, ConnectionType connectionType);

        /// <summary>
        /// Called to prompt the user and ask him if he wants to change the password.
        /// Returns the result of the dialog. True if they did, false if they cancelled.
        /// </summary>
        /// <param name="account">The account for which to change the password</param>
        Task<bool?> ShowGmailDialog(IMailAccount account, ConnectionType connectionType, ServerProviderType? providerTypeOverride = null, Func<OAuthResult, Task> onAuthenticated = null);
    }

    /// <summary>
    /// Abstraction for a service that manages opening the dialog window for account settings.
    /// </summary>
    public interface IAccountSettingsWindowService : IWindowService
    {
        /// <summary>
        /// Called to prompt the user and ask him if he wants to change the settings.
        /// </summary>
        /// <param name="account">The account for which to change the settings</param>
        void ShowDialog(Account account);
    }

    /// <summary>
    /// Opens settings at a given category, owned by the given parent window.
    /// </summary>
    public interface IApplicationSettingsWindowService
    {
        void ShowWindow(ApplicationSettingsCategory settingsCategory, Window parent);
    }

    /// <summary>
    /// Opens a compose window filled from emailData and sending through outgoingAccount; with no
    /// parent window it is shown unowned.
    /// </summary>
    public interface IOrganizerComposeWindowService
    {
        void ComposeNewMail(EmailData emailData, Account outgoingAccount, Window parentWindow = null);
    }

    /// <summary>
    /// Awaitable so callers can wait until the user dismisses the error.
    /// </summary>
    public interface IErrorDialogService
    {
        Task ShowDialog(string errorTitle, string errorMessage);
    }
}
