/*
 * Public IMAP spooler contract that combines the inbound and mail spooler roles. It has two ways
 * to run a command at a priority: one for commands with no result, and one that returns TResult
 * from an ICommand<TResult>. Cancellation is optional and defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Imap;

/// <summary>
/// Imap spooler interface.
/// </summary>
public interface IImapSpooler : IInboundSpooler, IMailSpooler
{
    Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : class, ICommand;

    Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default) where TCommand : class, ICommand<TResult>;
}
