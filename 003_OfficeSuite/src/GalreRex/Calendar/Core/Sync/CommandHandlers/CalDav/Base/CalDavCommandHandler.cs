/*
 * Abstract generic base for CalDAV command handlers that holds the services a handler typically
 * needs and leaves Execute to subclasses. The constructor stores each dependency in a protected
 * read-only property without checking for null, so a subclass sees exactly what was passed in. Two
 * observers let handlers publish operation state changes and successful completions. The request
 * executor, database context factory, dataset service and dataset provider cover server traffic
 * and local storage.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;

using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Services.ClientToServer;
using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;
using OfficeSuite.Calendar.Core.Sync.Data;
using Ical.Net;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Core.Helpers;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Base
{
    /// <summary>
    /// Subclasses fix TCommand to a concrete ICommand type; the execution context type is always
    /// CommandExecutionContext.
    /// </summary>
    internal abstract class CalDavCommandHandler<TCommand> : ICommandHandler<TCommand, CommandExecutionContext> where TCommand : ICommand
    {
        protected ICalendarAddressService AddressService { get; }

        protected IObserver<CalendarOperationStateChangedEventArgs> StateChanged { get; }

        protected IHttpRequestExecutor RequestExecutor { get; }
        protected IDbContextFactory<CalendarAccountDbContext> ContextFactory { get; }
        protected ILogger Logger { get; }
        protected IAccountSettingsService AccountSettings { get; }
        protected IObserver<CalendarOperationSuccessfullyExecutedEventArgs> OperationSuccessfullyExecuted { get; }

        /// <summary>
        /// Subclasses implement the whole command here; nothing in the base runs before or after
        /// it.
        /// </summary>
        public abstract Task Execute(TCommand command, CommandExecutionContext context);

        protected IServerDatasetService DatasetService { get; }
        protected IDatasetProvider DatasetProvider { get; }

        /// <summary>
        /// The parameter order differs from the order in which the properties are declared, so
        /// derived constructors must pass arguments by this signature, not by the property list.
        /// </summary>
        protected CalDavCommandHandler(IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver, IHttpRequestExecutor requestExecutor, IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory, ILogger logger, ICalendarAddressService addressService, IAccountSettingsService accountSettingsService, IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver, IServerDatasetService datasetService, IDatasetProvider datasetProvider)
        {
            StateChanged = stateChangedObserver;
            RequestExecutor = requestExecutor;
            ContextFactory = accountDbContextFactory;
            Logger = logger;
            AddressService = addressService;
            AccountSettings = accountSettingsService;
            OperationSuccessfullyExecuted = calendarOperationSuccessfullyExecutedObserver;
            DatasetService = datasetService;
            DatasetProvider = datasetProvider;
        }
    }
}
