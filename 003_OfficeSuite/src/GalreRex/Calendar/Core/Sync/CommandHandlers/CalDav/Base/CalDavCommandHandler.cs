using GalreRex.Calendar.Core.EventArguments;
using GalreRex.Calendar.Core.Sync.Services.ServerToClient;
using GalreRex.Calendar.Storage.Persistance;
using GalreRex.Framework;

using GalreRex.Organizer.Core.Sync;
using GalreRex.Organizer.Core.Sync.CommandHandlers;
using GalreRex.Organizer.Core.Sync.Commands;
using GalreRex.Organizer.Core.Sync.Execution;
using GalreRex.Protocols.Http.Contracts;
using GalreRex.Storage.Interfaces;
using System;
using System.Threading.Tasks;
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Core.ServiceInterfaces;
using GalreRex.Organizer.Core.Sync.Enums;
using GalreRex.Calendar.Core.DataProviders;
using GalreRex.Calendar.Core.ServiceInterfaces;
using GalreRex.Calendar.Core.Sync.Services.ClientToServer;
using GalreRex.Calendar.Core.Sync.ProtocolCommands;
using GalreRex.Calendar.Core.Sync.Data;
using Ical.Net;
using GalreRex.Calendar.Core.Sync.Commands.Events;
using GalreRex.Calendar.Storage.Data;
using GalreRex.Calendar.Core.Helpers;

namespace GalreRex.Calendar.Core.Sync.CommandHandlers.CalDav.Base
{
    /// <summary>
    /// Shared base for CalDAV command handlers: it only holds the services a concrete handler
    /// needs, and each subclass supplies Execute for its own command type.
    /// </summary>
    internal abstract class CalDavCommandHandler<TCommand> : ICommandHandler<TCommand, CommandExecutionContext> where TCommand : ICommand
    {
        protected ICalendarAddressService AddressService { get; }

        /// <summary>
        /// Observers are pushed to with OnNext; the base never completes them, so their lifetime
        /// belongs to whoever injected them.
        /// </summary>
        protected IObserver<CalendarOperationStateChangedEventArgs> StateChanged { get; }

        protected IHttpRequestExecutor RequestExecutor { get; }
        protected IDbContextFactory<CalendarAccountDbContext> ContextFactory { get; }
        protected ILogger Logger { get; }
        protected IAccountSettingsService AccountSettings { get; }
        protected IObserver<CalendarOperationSuccessfullyExecutedEventArgs> OperationSuccessfullyExecuted { get; }

        /// <summary>
        /// Runs one command inside the given execution context; the returned task completes when
        /// the handler's work is done.
        /// </summary>
        public abstract Task Execute(TCommand command, CommandExecutionContext context);

        protected IServerDatasetService DatasetService { get; }
        protected IDatasetProvider DatasetProvider { get; }

        /// <summary>
        /// Every dependency is stored exactly as passed, with no null checks, so a missing service
        /// surfaces only when a subclass first uses it.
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
