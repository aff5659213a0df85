using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Execution;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public abstract class StatefullSpoolWorker<TOperationState, TContext> : PriorityCommandSpoolWorker<TContext>
        where TOperationState : Enum
    {
        private readonly object syncRoot = new object();

        private TOperationState operationStatus;
        private NetworkStatus spoolState;

        public event EventHandler<EventArgs>? NetworkStatusChanged;
        public event EventHandler<EventArgs>? OperationStatusChanged;

        #region Properties
        public TOperationState OperationStatus
        {
            get
            {
                lock (syncRoot)
                {
                    return operationStatus;
                }
            }
            set
            {
                bool hasChanged = false;
                // Events are raised outside the lock so handlers cannot deadlock against property
                // reads.
                lock (syncRoot)
                {
                    if(!operationStatus.Equals(value))
                    {
                        hasChanged = true;
                        operationStatus = value;
                    }
                }

                if (hasChanged)
                {
                    EventHandler<EventArgs>? handler = OperationStatusChanged;
                    handler?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public NetworkStatus NetworkStatus
        {
            get
            {
                lock (syncRoot)
                {
                    return spoolState;
                }
            }
            set
            {
                bool hasChanged = false;
                lock (syncRoot)
                {
                    if (spoolState != value)
                    {
                        hasChanged = true;
                        spoolState = value;
                    }
                }

                if(hasChanged)
                {
                    EventHandler<EventArgs>? handler = NetworkStatusChanged;
                    handler?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        public StatefullSpoolWorker(ILogger logger, ITelemetry telemetry, ICommandBus commandBus, IThreadExecutionContext executionContext) : 
            base(logger, telemetry, commandBus, executionContext)
        {
        }

        #region Protected Methods

        /// <summary>
        /// The operation status is set for the command and always goes back to IdleState, even when
        /// the command fails or is canceled.
        /// </summary>
        protected override async Task Execute(ICommandTask spoolerTask, CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken)
        {
            try
            {
                OperationStatus = GetOperationStatus(spoolerTask.Command);
                bool isAuthenticateCommand = spoolerTask.Command is AuthenticateCommand;
                // Authenticating is only entered from Unknown, so a reauthentication while
                // Connected does not downgrade the status.
                if (isAuthenticateCommand && NetworkStatus == NetworkStatus.Disconnected)
                {
                    NetworkStatus = NetworkStatus.Connecting;
                }

                await base.Execute(spoolerTask, priorityCancellationToken, shutdownCancellationToken);

                // Reached only if the command did not throw; an interrupted authentication does
                // not mark the worker Connected.
                if (isAuthenticateCommand)
                {
                    NetworkStatus = NetworkStatus.Connected;
                }
            }
            finally
            {
                OperationStatus = IdleState;
            }
        }

        protected void OnAuthenticationOrConnectionError()
        {
            // A failure during authentication keeps the status at Authenticating, so the next pass
            // still sends an authenticate command.
            if (NetworkStatus != NetworkStatus.Connecting)
            {
                NetworkStatus = NetworkStatus.Disconnected;
            }
        }

        protected async Task SendAuthenticateCommandIfNecessaryAsync(CancellationToken cancellationToken)
        {
            // Skips queuing a duplicate when an authenticate command is already next in the queue.
            if (PeekNextCommand() is AuthenticateCommand)
            {
                return;
            }

            await this.ExecuteCommandAsync(new AuthenticateCommand(), ExecutionPriority.Immediate, cancellationToken);
        }

        protected override Task OnNextDoWorkAsync(CancellationToken shutdownCancellationToken)
        {
            if (NetworkStatus == NetworkStatus.Disconnected ||
                NetworkStatus == NetworkStatus.Connecting)
            {
                // Not awaited: ExecuteCommandAsync completes only after the command has run on
                // this same loop, so awaiting it here would block the loop.
                SendAuthenticateCommandIfNecessaryAsync(shutdownCancellationToken).Forget(logger);
            }

            return Task.CompletedTask;
        }

        protected override async Task OnDeactivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnDeactivatedAsync(cancellationToken);

            this.NetworkStatus = NetworkStatus.Disconnected;
        }
        #endregion

        protected abstract TOperationState GetOperationStatus(ICommand command);
        protected abstract TOperationState IdleState { get; }
    }
}
