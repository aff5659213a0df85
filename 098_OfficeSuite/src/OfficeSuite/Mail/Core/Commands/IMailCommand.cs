using System.Threading;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// A command that a spooler can queue, cancel and, after a cancellation, queue again as a fresh copy.
    /// </summary>
    public interface ISpoolerCommand
    {
        bool CanBeCancelled { get; }

        ISpoolerCommand Clone();
    }

    /// <summary>
    /// A command that runs on an account's connection and gives back its result.
    /// </summary>
    public interface IMailCommand : ISpoolerCommand
    {
        object Execute(CancellationToken gracefulToken, CancellationToken shutdownToken);

        new IMailCommand Clone();
    }
}
