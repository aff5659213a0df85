/*
 * Shared base for folder command handlers that accept only IDependentCommand commands. It stores
 * the logger and the ActivityInfo observer for subclasses, which use them to log and to publish
 * operation results. Subclasses supply the Execute logic.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal abstract class DependentCommandHandlerBase<TCommand>
    : ICommandHandler<TCommand, ExchangeCommandExecutionContext>
    where TCommand : IDependentCommand
{
    protected readonly ILogger logger;
    protected readonly IObserver<ActivityInfo> activityObserver;

    /// <summary>
    /// Implementations receive a graceful token for cooperative cancellation and a shutdown token;
    /// the handlers shown pass only the graceful one to server calls.
    /// </summary>
    public abstract Task Execute(TCommand command, ExchangeCommandExecutionContext context, 
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);

    public DependentCommandHandlerBase(ILogger logger, IObserver<ActivityInfo> activityObserver)
    {
        this.logger = logger;
        this.activityObserver = activityObserver;
    }
}
