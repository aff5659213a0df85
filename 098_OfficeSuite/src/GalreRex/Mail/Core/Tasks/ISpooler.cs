/*
 * Contract for a component that accepts mail commands at a given ExecutionPriority. PostAsync
 * returns a Task the caller can await, while Post returns nothing. It reports operation state
 * changes, authentication errors and certificate validation errors through three events, and it
 * inherits activation from IActivatable and IAsyncActivatable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Enums;

namespace OfficeSuite.Mail.Core.Tasks
{
    public interface ISpooler : IActivatable, IAsyncActivatable
    {
        /// <summary>
        /// An omitted cancellationToken is default(CancellationToken), which can never be
        /// cancelled.
        /// </summary>
        Task PostAsync(IMailCommand mailCommand, ExecutionPriority priority, CancellationToken cancellationToken = default);
        void Post(IMailCommand mailCommand, ExecutionPriority priority, CancellationToken cancellationToken = default);
        event EventHandler<MailOperationStateChangedEventArgs> StateChanged;
        event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
        event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
    }
}
