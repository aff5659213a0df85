/*
 * Background spool worker for Exchange accounts that runs queued commands against an Exchange Web
 * Services connection and turns server streaming notifications into folder-change callbacks. On a
 * work cycle with no connection, it creates one and subscribes for notifications on the folders a
 * subclass chooses. Deactivation drops the connection so that a later cycle builds it again.
 * Incoming notification batches are split into folder-hierarchy and folder-content changes on a
 * thread-pool task. Listed Exchange, network and certificate failures from command execution are
 * rethrown as authentication or certificate exceptions, while subscription errors lead to a
 * resubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Exceptions;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Exchange.Notifications;
using QuareFen.Core.Contracts.Extensions;
using OfficeSuite.Framework;
using QuareFen.Telemetry;
using MailKit.Security;
using OfficeSuite.Mail.Core.Exceptions;

namespace OfficeSuite.Organizer.Exchange.Dispatching;

using Exchange = Microsoft.Exchange.WebServices.Data;

internal abstract class ExchangeSpooler<TContext> : StatefullSpoolWorker<OperationStatus, TContext> where TContext : ExchangeCommandExecutionContext
{
    private readonly ITelemetry telemetry;
    /// <summary>
    /// Invoked when a work cycle starts with no service, so each connection lifetime gets a new
    /// service object.
    /// </summary>
    private readonly Func<Exchange.ExchangeService> exchangeServiceFactory;
    /// <summary>
    /// Source of server push notifications: its three events are hooked in the constructor, and
    /// SubscribeForFolders is called on each resubscribe.
    /// </summary>
    private readonly IStreamingNotifications streamingNotifications;

    public ExchangeSpooler(
        ILogger logger,
        ITelemetry telemetry,
        ICommandBus commandBus,
        IThreadExecutionContext threadExecutionContext,
        Func<Exchange.ExchangeService> exchangeServiceFactory,
        IStreamingNotifications streamingNotifications) : base(logger, telemetry, commandBus, threadExecutionContext)
    {
        this.telemetry = telemetry;
        this.exchangeServiceFactory = exchangeServiceFactory;
        this.streamingNotifications = streamingNotifications;

        streamingNotifications.SubscriptionCreated += StreamingNotifications_SubscriptionCreated;
        streamingNotifications.NotificationsReceived += StreamingNotifications_NotificationsReceived;
        streamingNotifications.AuthenticationError += StreamingNotifications_AuthenticationError;
    }

    public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
    public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
    public event EventHandler<SpoolerErrorEventArgs> Error;
    public event EventHandler<SpoolerFolderSynchronizationCompleted> FolderSynchronizationCompleted;

    protected abstract void OnFoldersHierarchyChanged();

    /// <summary>
    /// Receives the distinct server unique ids of folders whose items or folder entries changed.
    /// </summary>
    protected abstract void OnFoldersContentChanged(IEnumerable<string> foldersUniqueIds);

    protected abstract void OnSubscriptionCreated();

    /// <summary>
    /// Queried afresh on every resubscribe, so the subscription follows whatever folder set the
    /// subclass returns at that moment.
    /// </summary>
    protected abstract IEnumerable<Exchange.FolderId> GetFoldersForNotificationsSubscribe();

    private void StreamingNotifications_AuthenticationError(object? sender, AuthenticationErrorEventArgs e)
    {
        // Forwards the notification source's authentication error, with this spooler as the
        // sender.
        AuthenticationError?.Invoke(this, e);
    }

    private void StreamingNotifications_SubscriptionCreated(object? sender, EventArgs e)
    {
        OnSubscriptionCreated();
    }

    private void StreamingNotifications_NotificationsReceived(object? sender, IEnumerable<Exchange.NotificationEvent> events)
    {
        // Processing runs on a thread-pool task that the handler does not await, so the
        // notification source's thread is not held up.
        Task.Run(() =>
        {
            if (events.Any())
            {
                // The batch is split by event kind into arrays; events that are neither folder nor
                // item events are ignored.
                Exchange.FolderEvent[] folderEvents = events.OfType<Exchange.FolderEvent>().ToArray();
                Exchange.ItemEvent[] itemEvents = events.OfType<Exchange.ItemEvent>().ToArray();
                if (folderEvents.Any())
                {
                    // Any folder event counts as a hierarchy change, and the content callback
                    // below still runs for the same batch.
                    OnFoldersHierarchyChanged();
                }

                if (folderEvents.Any() || itemEvents.Any())
                {
                    // Collects each item event's current parent folder, the old parent for items
                    // whose OldParentFolderId is set (moved or copied items), and each folder
                    // event's own id, without duplicates. For example, an item moved from folder A
                    // to folder B plus a folder event on folder C gives A, B and C.
                    IReadOnlyList<string> uniqueIds = itemEvents.Select(ie => ie.ParentFolderId.UniqueId).Union(itemEvents.Where(ie => ie.OldParentFolderId != null).Select(ie => ie.OldParentFolderId.UniqueId)).Union(folderEvents.Select(fe => fe.FolderId.UniqueId)).Distinct().ToArray();
                    OnFoldersContentChanged(uniqueIds);
                }
            }
        }).Forget(this.logger);
    }

    private void InitExchangeService()
    {
        ExchangeService = exchangeServiceFactory();
    }

    private void DestroyExchangeService()
    {
        ExchangeService = null;
    }

    /// <summary>
    /// Null before the first work cycle and again after deactivation; the work cycle checks for
    /// null to decide whether to reconnect and resubscribe.
    /// </summary>
    protected Exchange.ExchangeService? ExchangeService { get; private set; }

    protected override OperationStatus IdleState
    {
        get { return OperationStatus.Idle; }
    }

    protected override async Task OnNextDoWorkAsync(CancellationToken shutdownCancellationToken)
    {
        // Creation and subscription happen together here, before the base worker runs any command
        // in this cycle.
        if (ExchangeService is null)
        {
            InitExchangeService();
            SubscribeForStreamingNotifications();
        }

        await base.OnNextDoWorkAsync(shutdownCancellationToken).ConfigureAwait(false);
    }

    private void SubscribeForStreamingNotifications()
    {
        // A request made while the worker is inactive is dropped, not queued.
        if (IsActive)
        {
            IEnumerable<Exchange.FolderId> foldersToListen = GetFoldersForNotificationsSubscribe();
            streamingNotifications.SubscribeForFolders(foldersToListen);
        }
    }

    /// <summary>
    /// Called by the contacts account and by the subscription-error handler below. It only
    /// subscribes again and does not recreate the service.
    /// </summary>
    public void RequestNotificationSubscriptionRefresh()
    {
        SubscribeForStreamingNotifications();
    }

    protected override async Task Execute(ICommandTask spoolerTask, CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // Each catch below matches only its own filter condition; any exception that matches none
        // of them passes through unchanged.
        try
        {
            await base.Execute(spoolerTask, priorityCancellationToken, shutdownCancellationToken);
        }
        catch (Exchange.ServiceRequestException ex) when (ServiceExceptionHelper.IsAuhtenticationFailed(ex))
        {
            throw new AuthenticationException("Authentication error (1)", ex);
        }
        catch (Exchange.ServiceResponseException ex) when (ex.ErrorCode == Exchange.ServiceError.ErrorNonExistentMailbox)
        {
            telemetry.SendException(ex, new Dictionary<string, string>() { { "ErrorCode", ((int)ex.ErrorCode).ToString() }, { "ErrorMessage", ex.Message } });
            throw new AuthenticationException("Authentication error (3)", ex);
        }
        catch (System.Net.WebException ex) when (ex.Status == System.Net.WebExceptionStatus.TrustFailure)
        {
            throw new CertificateValidationException(null, ex);
        }
        catch (Exchange.ServiceResponseException exchangeCoonectionClosedException) when (exchangeCoonectionClosedException.ErrorCode == Exchange.ServiceError.ErrorDelegateUserNotSpecified)
        {
            this.logger.Log(LogType.Warning, "Delegate user not specified, probably access token prolem", exchangeCoonectionClosedException);
            throw new AuthenticationException("Authentication error (4)", exchangeCoonectionClosedException);
        }
        catch (System.IO.IOException ioException) when (ioException.InnerException is Exchange.ServiceResponseException serviceResponseException && ServiceExceptionHelper.IsSubscriptionError(serviceResponseException))
        {
            // After resubscribing, the error is not rethrown, so Execute returns normally for this
            // command.
            RequestNotificationSubscriptionRefresh();
            // Continue execution - the streaming notifications class will handle the reconnect
        }
        catch (OperationCanceledException)
        {
            //No one cares, it is just the cancellation token expiration
        }
    }

    protected override async Task OnDeactivatedAsync(CancellationToken cancellationToken)
    {
        await base.OnDeactivatedAsync(cancellationToken);

        // Runs after base deactivation, so the next OnNextDoWorkAsync builds a new service and
        // subscribes again.
        DestroyExchangeService();
    }

    protected void RaiseFolderSynchronizationCompleted(ulong folderId, DateTime? lastSyncDate)
    {
        FolderSynchronizationCompleted?.Invoke(this, new SpoolerFolderSynchronizationCompleted(folderId, lastSyncDate));
    }

    protected override Task<bool> SleepUntilWorkIsAvailableAsync(TimeSpan timeSpan, CancellationToken shutdownCancellationToken)
    {
        // For example, a requested five-minute sleep while offline becomes ten seconds; a request
        // shorter than ten seconds is also set to ten seconds.
        if (base.NetworkStatus != NetworkStatus.Online)
        {
            //If we don't have network access (and this the connection will not work) do not sleep for very long,
            // just 10 seconds.
            timeSpan = TimeSpan.FromSeconds(10);
        }

        return base.SleepUntilWorkIsAvailableAsync(timeSpan, shutdownCancellationToken);
    }
}
