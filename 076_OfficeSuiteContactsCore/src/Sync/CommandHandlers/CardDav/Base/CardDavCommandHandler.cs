/*
 * Abstract base for the CardDAV command handlers. The constructor stores the injected services in
 * read-only properties, so subclasses reach the HTTP executor, settings, observers, contact
 * services, command bus and database through this class. Each subclass implements Execute for its
 * own command type with the shared execution context. CopyNonSynchronizableProperties moves
 * locally held fields from a stored contact onto one rebuilt from server data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Base
{
    [SuppressMessage("ReSharper", "TemplateIsNotCompileTimeConstantProblem")]
    internal abstract class CardDavCommandHandler<TCommand> : ICommandHandler<TCommand, CommandExecutionContext>
        where TCommand : ICommand
    {
        protected CardDavCommandHandler(
            IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            ILogger logger,
            IContactsAddressService addressService,
            IAccountSettingsService accountSettingsService,
            IObserver<ContactsOperationSuccessfullyExecutedEventArgs> contactsOperationSuccessfullyExecutedObserver,
            IServerContactsDataService contactsDataService,
            IContactsProvider contactsProvider,
            ICommandBus commandBus,
            IContactsAccountDbContext dbContext)
        {
            StateChanged = stateChangedObserver;
            RequestExecutor = requestExecutor;
            Logger = logger;
            AddressService = addressService;
            AccountSettings = accountSettingsService;
            OperationSuccessfullyExecuted = contactsOperationSuccessfullyExecutedObserver;
            ContactsDataService = contactsDataService;
            ContactsProvider = contactsProvider;
            CommandBus = commandBus;
            DbContext = dbContext;
        }

        #region Properties

        protected IContactsAddressService AddressService { get; }

        protected IObserver<ContactsOperationStateChangedEventArgs> StateChanged { get; }

        protected IHttpRequestExecutor RequestExecutor { get; }

        protected ILogger Logger { get; }

        protected IAccountSettingsService AccountSettings { get; }

        protected IObserver<ContactsOperationSuccessfullyExecutedEventArgs> OperationSuccessfullyExecuted
        {
            get;
        }

        protected IServerContactsDataService ContactsDataService { get; }

        protected IContactsProvider ContactsProvider { get; }
        protected ICommandBus CommandBus { get; }
        /// <summary>
        /// Public, unlike the other services, so code that holds a handler can reach the account
        /// database directly.
        /// </summary>
        public IContactsAccountDbContext DbContext { get; }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Does the command's work. The context comes from the command execution pipeline.
        /// </summary>
        public abstract Task Execute(TCommand command, CommandExecutionContext context);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Copies the local FileAs value onto the rebuilt contact, replacing what it held there.
        /// Only updated is modified. SyncFromServer calls this before it persists the rebuilt
        /// contact.
        /// </summary>
        protected static void CopyNonSynchronizableProperties(Contact original, Contact updated)
        {
            updated.FileAs = original.FileAs;
        }

        #endregion
    }
}
