/*
 * Base for spoolers that run queued commands and turn connection and authentication failures into
 * retries. Execute delegates to the base worker's Execute. When that throws an authentication,
 * forbidden or disconnected error, the task is put back in the queue, the connection-error hook
 * runs, the failure is reported, and the spooler waits five seconds before the exception is
 * swallowed. Any other failure of an AuthenticateCommand is delayed the same way and then
 * rethrown, while other exceptions pass straight through.
 */
using OfficeSuite.Framework;
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Protocols.Http.Exceptions;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching;

/// <summary>
/// A base implementation for Spooler
/// </summary>
public abstract class OrganizerSpoolerBase : StatefullSpoolWorker<OperationStatus, CommandExecutionContext>,
  ISpooler, IAsyncActivatable
{
  #region Fields

  private readonly IStatelessConnectionTester connectionTester;
  /// <summary>
  /// Wait applied after every handled connection failure and before an authentication command's
  /// failure is rethrown.
  /// </summary>
  private const int ReconnectTimeoutMiliseconds = 5000;

  #endregion

  #region Ctor

  /// <summary>
  /// Initializes a new instance of
  /// the <see cref="OrganizerSpoolerBase"/> class.
  /// </summary>
  /// <param name="logger">
  /// A logger instance.
  /// </param>
  public OrganizerSpoolerBase(
    Framework.ILogger logger,
    ITelemetry telemetry,
    ICommandBus commandBus,
    IThreadExecutionContext executionContext,
    IStatelessConnectionTester connectionTester)
    : base(logger, telemetry, commandBus, executionContext)
  {
    this.connectionTester = connectionTester;
  }

  #endregion ctor

  #region Events

  /// <inheritdoc />
  public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

  /// <inheritdoc />
  public event EventHandler<SpoolerErrorEventArgs> Error;

  /// <inheritdoc />
  public event EventHandler<EventArguments.SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;

  #endregion

  protected override OperationStatus IdleState => OperationStatus.Idle;

  /// <summary>
  /// Returns a new context on every call, so nothing in it carries over between calls.
  /// </summary>
  protected override CommandExecutionContext GetContext()
  {
    return new CommandExecutionContext();
  }

  private void OnNetworkException(Exception e, string text)
  {
    logger.LogError(text, e);
    // Raised with ConnectionType.Test for both authentication and forbidden failures; with no
    // subscribers nothing is raised.
    AuthenticationError?.Invoke(this, new AuthenticationErrorEventArgs(e.Message, ConnectionType.Test));
    // The status changes only after logging and notifying, so AuthenticationError subscribers run
    // before it is set to Disconnected.
    NetworkStatus = OfficeSuite.Organizer.Common.NetworkStatus.Disconnected;
  }

  protected override async Task Execute(OfficeSuite.Organizer.Core.Spooling.ICommandTask spoolerTask, CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken)
  {
    try
    {
      await base.Execute(spoolerTask, priorityCancellationToken, shutdownCancellationToken);
    }
    catch (ConnectionAuthenticationException ex)
    {
      // The task goes back to the queue so it can run again later, since this branch swallows the
      // exception.
      this.ReturnToQueue(spoolerTask);
      OnAuthenticationOrConnectionError();
      OnNetworkException(ex, $"OrganizerSpoolerBase.Execute(): Authentication error!");
      // If shutdown is requested during the wait, Task.Delay throws a TaskCanceledException out of
      // Execute instead of returning normally.
      await Task.Delay(ReconnectTimeoutMiliseconds, shutdownCancellationToken);
    }
    catch (RequestForbiddenException ex)
    {
      this.ReturnToQueue(spoolerTask);
      OnAuthenticationOrConnectionError();
      OnNetworkException(ex, $"OrganizerSpoolerBase.Execute(): Forbidden error!");
      await Task.Delay(ReconnectTimeoutMiliseconds, shutdownCancellationToken);
    }
    catch (ConnectionDisconnectedException)
    {
      this.ReturnToQueue(spoolerTask);
      OnAuthenticationOrConnectionError();
      // Unlike the two branches above, this one neither raises AuthenticationError nor changes
      // NetworkStatus; it only logs at info level.
      logger.LogInfo("OrganizerSpoolerBase.Execute: Connection disconnected");
      await Task.Delay(ReconnectTimeoutMiliseconds, shutdownCancellationToken);
    }
    catch (Exception) when (spoolerTask?.Command is AuthenticateCommand)
    {
      // Authenticate command must busy wait to be responsive because we do not know the connection state when we execute it
      await Task.Delay(ReconnectTimeoutMiliseconds, shutdownCancellationToken);

      // Reached only for exceptions that the earlier catch clauses did not match, so an
      // AuthenticateCommand failing with one of the three connection errors is requeued instead of
      // rethrown.
      throw;
    }
  }

  protected void RaiseFolderSynchronizationCompleted(ulong folderId, DateTime? lastSyncDate)
  {
    // Does nothing when there are no subscribers.
    FolderSynchronizationCompleted?.Invoke(this, new EventArguments.SpoolerFolderSynchronizationCompleted(folderId, lastSyncDate));
  }
}
