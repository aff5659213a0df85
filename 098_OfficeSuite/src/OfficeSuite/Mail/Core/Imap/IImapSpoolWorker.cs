/*
 * A spool worker specialised for IMAP. It reports authentication and certificate errors, states
 * which command types it accepts, and exposes the command it is running and the reason it last
 * stopped. It also has keep-alive timer controls and start, stop and destroy calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;

namespace OfficeSuite.Mail.Core.Imap;

internal interface IImapSpoolWorker : ISpoolWorker
{
    event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
    event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;

    /// <summary>
    /// This property is settable, so the accepted command types can be reassigned after
    /// construction.
    /// </summary>
    HashSet<ImapCommandTypes> SupportedCommands { get; set; }

    bool IsWorking { get; }

    ICommand Command { get; }

    WorkerStopReason LastStopReason { get; }

    void StartKeepAliveTimer();

    void StopKeepAliveTimer();

    Task StartAsync();

    Task StopAsync(WorkerStopReason stopReason);

    Task DestroyAsync();
}
