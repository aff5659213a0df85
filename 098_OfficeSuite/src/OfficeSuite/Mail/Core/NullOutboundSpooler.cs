/*
 * Stands in for an outbound spooler that does nothing. Every event accepts and drops handlers, so
 * none ever fires, and both status properties keep their default values. Command execution
 * completes at once without running the command, and activation and deactivation complete
 * immediately.
 */
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core
{
   class NullOutboundSpooler : IOutboundSpooler
   {
      /// <summary>
      /// Empty add and remove accessors mean a subscription stores nothing, and unsubscribing is
      /// equally harmless.
      /// </summary>
      public event EventHandler<SpoolerErrorEventArgs> Error { add { } remove { } }

      /// <summary>
      /// Never assigned, so it always reads as the enum's default value, as does OperationStatus
      /// below.
      /// </summary>
      public NetworkStatus NetworkStatus { get; }

      public event EventHandler<EventArgs> OperationStatusChanged { add { } remove { } }
      public event EventHandler<EventArgs> NetworkStatusChanged { add { } remove { } }
      public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError { add { } remove { } }
      public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError { add { } remove { } }
      public event EventHandler<MessageSentEventArgs> MessageSent { add { } remove { } }

      public OperationStatus OperationStatus { get; }

      public Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken) where TCommand : class, ICommand<TResult>
      {
         // The command never runs; callers get null for reference results or the zero value for
         // value types, in an already completed task.
         return Task.FromResult(default(TResult));
      }

      public Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken) where TCommand : class, ICommand
      {
         return Task.CompletedTask;
      }
      public event EventHandler<Organizer.Core.EventArguments.SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted { add { } remove { } }

      /// <summary>
      /// The cancellation token is ignored here and in DeactivateAsync.
      /// </summary>
      public Task ActivateAsync(CancellationToken cancellationToken)
      {
         return Task.CompletedTask;
      }

      public Task DeactivateAsync(CancellationToken cancellationToken)
      {
         return Task.CompletedTask;
      }
   }
}
