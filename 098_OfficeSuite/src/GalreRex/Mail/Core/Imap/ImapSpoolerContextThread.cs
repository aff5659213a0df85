/*
 * Adapts SpoolerContextThread to IImapSpoolerContextThread through explicit interface methods,
 * each of which forwards to the base class's InvokeAsync, StartAsync or StopAsync with the same
 * delegate and token. The spooler reaches these only through the interface.
 */
namespace OfficeSuite.Mail.Core.Imap
{
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Core.Sync.Dispatching;
    using OfficeSuite.Organizer.Core.Threading;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal class ImapSpoolerContextThread : SpoolerContextThread, IImapSpoolerContextThread
    {
        public ImapSpoolerContextThread(string name, ILogger logger, Func<string, IDispatcherThread> dispatcherThreadFactory) : base(name, logger, dispatcherThreadFactory)
        {
        }

        /// <summary>
        /// The taskPriority argument is dropped, so every action is queued the same way whatever
        /// priority the caller asks for.
        /// </summary>
        Task IImapSpoolerDispatcher.InvokeAsync(Action function, TaskPriority taskPriority, CancellationToken cancellationToken)
        {
            return this.InvokeAsync(function, cancellationToken);
        }

        Task<TResult> IImapSpoolerContextThread.InvokeAsync<TResult>(Func<Task<TResult>> function, CancellationToken cancellationToken)
        {
            return this.InvokeAsync(function, cancellationToken);
        }

        Task IImapSpoolerContextThread.InvokeAsync(Func<Task> function, CancellationToken cancellationToken)
        {
            return this.InvokeAsync(function, cancellationToken);
        }

        Task<TResult> IImapSpoolerContextThread.InvokeAsync<TResult>(Func<TResult> function, CancellationToken cancellationToken)
        {
            return this.InvokeAsync(function, cancellationToken);
        }

        Task IImapSpoolerContextThread.InvokeAsync(Action function, CancellationToken cancellationToken)
        {
            return this.InvokeAsync(function, cancellationToken);
        }

        Task IImapSpoolerContextThread.StartAsync()
        {
            return this.StartAsync();
        }

        Task IImapSpoolerContextThread.StopAsync()
        {
            return this.StopAsync();
        }
    }
}
