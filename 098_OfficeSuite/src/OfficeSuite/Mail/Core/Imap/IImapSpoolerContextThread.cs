/*
 * A dispatcher tied to one spooler thread. It runs synchronous or asynchronous delegates and
 * returns their results as tasks, and StartAsync and StopAsync mark its lifetime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Core.Imap;

internal interface IImapSpoolerContextThread : IImapSpoolerDispatcher, IImapSpoolerThreadIdentity
{
    Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> function, CancellationToken cancellationToken);
    Task InvokeAsync(Func<Task> function, CancellationToken cancellationToken);
    /// <summary>
    /// new shows that a base interface already declares this signature; the declaration here hides
    /// that one.
    /// </summary>
    new Task<TResult> InvokeAsync<TResult>(Func<TResult> function, CancellationToken cancellationToken);
    new Task InvokeAsync(Action function, CancellationToken cancellationToken);

    Task StartAsync();
    Task StopAsync();
}
