using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
    public partial interface IApplication
    {
        #region Account events

        /// <summary>
        /// Raised when an Account can't authenticate to the server
        /// </summary>
        event EventHandler<AccountAuthenticationErrorEventArgs> AccountAuthenticationError;

        /// <summary>
        /// Sent when position of an Account changes.
        /// </summary>
        event EventHandler<AccountEventArgs> AccountPositionChanged;

        /// <summary>
        /// Sent when an Account is newly added.
        /// </summary>
        event EventHandler<AccountEventArgs> AccountAdded;

        /// <summary>
        /// Raised when an Account is being removed.
        /// </summary>
        event EventHandler<AccountEventArgs> AccountRemoving;

        /// <summary>
        /// Raised when an Account is removed.
        /// </summary>
        event EventHandler<AccountEventArgs> AccountRemoved;

        /// <summary>
        /// Occurs when the default account is changed.
        /// </summary>
        event EventHandler<DefaultAccountChangedEventArgs> DefaultAccountChanged;

        /// <summary>
        /// Raised when a storage error occurs for an Account
        /// </summary>
        event EventHandler<StorageManagerEventArgs> StorageManagerError;

        /// <summary>
        /// Raised when the IsSynchronizing property for an account has been changed.
        /// </summary>
        event EventHandler<AccountEventArgs> IsSynchronizingChanged;

        /// <summary>
        /// Raised when the current date changes.
        /// </summary>
        event EventHandler<EventArgs> DateChanged;

        /// <summary>
        /// Raised when the application offline reason changes.
        /// </summary>
        event EventHandler<EventArgs> ApplicationOfflineReasonChanged;

        /// <summary>
        /// Raised when the application shutdown is starting.
        /// </summary>
        event EventHandler ShutdownStarting;

        /// <summary>
        /// Raised when a one or more AccountItems of an Account change their status.
        /// </summary>
        event EventHandler<AccountStatusChangedEventArgs> AccountOperationStatusChanged;

        /// <summary>
        /// Raised when the network status of an Account changes.
        /// </summary>
        event EventHandler<AccountStatusChangedEventArgs> AccountNetworkStatusChanged;

        /// <summary>
        /// Raised when the IsOnline property has been changed.
        /// </summary>
        event EventHandler<EventArgs> IsOnlineChanged;

        /// <summary>
        /// Raised when the server busy error for an account changes.
        /// </summary>
        event EventHandler<AccountServerBusy> ServerBusyChanged;

        #endregion

        /// <summary>
        /// Get a list of all accounts
        /// </summary>
        IEnumerable<Account> AllAccounts { get; }

        /// <summary>
        /// Get a list of all user accounts
        /// </summary>
        IEnumerable<Account> UserAccounts { get; }

        /// <summary>
        /// Get a list of the invalid accounts
        /// </summary>
        IEnumerable<Account> InvalidAccounts { get; }

        /// <summary>
        /// Adds the specified account to the set of managed accounts.
        /// </summary>
        /// <param name="account">The account to add.</param>
        void AddAccount(Account account);

        /// <summary>
        /// Removes the specified account from the set of managed accounts.
        /// </summary>
        /// <param name="account">The account that has to be removed.</param>
        Task RemoveAccountAsync(Account account);

        /// <summary>
        /// Deletes the specified account.
        /// </summary>
        /// <param name="account">The account that has to be deleted.</param>
        Task DeleteAccount(Account account);

        /// <summary>
        /// Indicates whether the application is online.
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// Goes online.
        /// </summary>
        Task GoOnlineAsync();

        /// <summary>
        /// Goes offline.
        /// </summary>
        Task GoOfflineAsync(Core.Enums.ApplicationOfflineReason offlineReason);

        /// <summary>
        /// Do the initial account synchronization
        /// </summary>
        Task InitialAccountSynchronization();

        /// <summary>
        /// Starts the application.
        /// </summary>
        Task RunAsync();

        /// <summary>
        /// Tries to start the remote services of the given account.
        /// </summary>
        Task<bool> TryStartRemoteServices(Account account);

        /// <summary>
        /// Returns the account that is constructed temporary
        /// </summary>
        Account TempAccount { get; }

        /// <summary>
        /// Gets or sets the default account.
        /// </summary>
        Account DefaultAccount { get; set; }

        /// <summary>
        /// Synchronizes all accounts.
        /// </summary>
        Task SynchronizeAllAccounts();

        /// <summary>
        /// Application-wide settings that are not tied to any single account.
        /// </summary>
        IApplicationSettings Settings { get; }

        /// <summary>
        /// Provides access to the signature service
        /// </summary>
        ISignatureService Signatures { get; }

        /// <summary>
        /// Tries to repair the given account's accounts
        /// </summary>
        Task RepairAccount(Account account);

        /// <summary>
        /// Initiates account configuration for the given account.
        /// </summary>
        Task<Account> CreateNewAccount(AccountConfigurationContext context);

        /// <summary>
        /// Returns the account of type <typeparamref name="TAccount"/>
        /// for the given <paramref name="account"/>
        /// </summary>
        TAccount GetAccount<TAccount>(Account account)
            where TAccount : class, IAccount;

        /// <summary>
        /// Returns the organizer account that corresponds to 
        /// the given account.
        /// </summary>
        IOrganizerAccount GetAccount(Account account);

        /// <summary>
        /// Returns the position of the specified organizer account.
        /// </summary>
        int GetAccountPosition<TAccount>(Account account)
            where TAccount : class, IAccount;

        /// <summary>
        /// Moves the organizer account from its position to the given position.
        /// </summary>
        void MoveAccountAtPosition(Account account, int index);

        /// <summary>
        /// Returns the account with the given accountId.
        /// </summary>
        TAccount GetAccount<TAccount>(int accountId)
            where TAccount : class, IAccount;

        /// <summary>
        /// Returns the type of an account based on the underlying account type.
        /// </summary>
        Common.Enums.AccountType GetAccountType(Account account);

        /// <summary>
        /// Returns a list of accounts with the specific type of <typeparamref name="TAccount"/>
        /// </summary>
        /// <returns>Account list</returns>
        IEnumerable<TAccount> GetAccounts<TAccount>()
            where TAccount : class, IAccount;

        /// <summary>
        /// Returns the list of all the accounts with the user accounts first
        /// </summary>
        IEnumerable<Account> GetAccounts();

        /// <summary>
        /// Returns the email address of the specified account.
        /// </summary>
        string GetMailAddress(Account account);

        /// <summary>
        /// Returns the account that corresponds to the given email address.
        /// </summary>
        Account GetAccountByEmailAddress(string emailAddress);

        /// <summary>
        /// Returns email addresses of all accounts.
        /// </summary>
        IEnumerable<string> GetAllEmailAddresses();

        /// <summary>
        /// Shuts down the application.
        /// </summary>
        Task ShutdownAsync();

        /// <summary>
        /// Gets the application offline reason.
        /// </summary>
        Enums.ApplicationOfflineReason ApplicationOfflineReason { get; }

        /// <summary>
        /// Sets information about the environment such as standard and dark mode.
        /// </summary>
        /// <param name="environmentInfo">Information about the environment.</param>
        void SetEnvironmentInfo(EnvironmentInfo environmentInfo);
    }
}
