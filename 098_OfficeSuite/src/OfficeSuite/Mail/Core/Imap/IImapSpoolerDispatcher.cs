/*
 * Lets callers post an action to the spooler's thread at a given TaskPriority, cancellable by
 * token. Thread identity comes from IImapSpoolerThreadIdentity.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Threading;

namespace OfficeSuite.Mail.Core.Imap;

internal interface IImapSpoolerDispatcher : IImapSpoolerThreadIdentity
{
    Task InvokeAsync(Action function, TaskPriority taskPriority, CancellationToken cancellationToken);
}
