using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Exchange.Notifications;

/// <summary>
/// Polls the server's pull subscriptions of an account's folders and of shared folders, and tells which folders changed.
/// </summary>
internal class PullNotificationClient : IPullNotificationClient
{
    private const int SubscriptionTimeoutMinutes = 30;

    private static readonly EventType[] EventTypes = { EventType.NewMail, EventType.Modified, EventType.Moved, EventType.Deleted };

    private readonly ExchangeService exchangeService;
    private readonly ILogger logger;
    private readonly List<PullSubscription> subscriptions = new List<PullSubscription>();

    public PullNotificationClient(ExchangeService exchangeService, ILogger logger)
    {
        this.exchangeService = exchangeService;
        this.logger = logger;
    }

    public event EventHandler<EventArgs> FoldersHierarchyChanged;

    public event EventHandler<IEnumerable<string>> FoldersContentChanged;

    public void SubscribeForAccountFolders(IEnumerable<FolderId> folders, CancellationToken cancellationToken)
    {
        Subscribe(folders, cancellationToken);
    }

    public void SubscribeForSharedFolder(FolderId folder, CancellationToken cancellationToken)
    {
        Subscribe(new[] { folder }, cancellationToken);
    }

    public void Process(CancellationToken shutdownCancellationToken)
    {
        foreach (PullSubscription subscription in subscriptions.ToList())
        {
            shutdownCancellationToken.ThrowIfCancellationRequested();
            GetEventsResults results;
            try
            {
                results = subscription.GetEvents();
            }
            catch (ServiceRequestException ex)
            {
                logger.Log(LogType.Warning, $"Pull notifications could not be read: {ex.Message}");
                continue;
            }

            if (results.FolderEvents.Any())
                FoldersHierarchyChanged?.Invoke(this, EventArgs.Empty);
            List<string> changedFolderIds = results.ItemEvents.Where(e => e.ParentFolderId != null).Select(e => e.ParentFolderId.UniqueId).Distinct().ToList();
            if (changedFolderIds.Count > 0)
                FoldersContentChanged?.Invoke(this, changedFolderIds);
        }
    }

    private void Subscribe(IEnumerable<FolderId> folders, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            subscriptions.Add(exchangeService.SubscribeToPullNotifications(folders, SubscriptionTimeoutMinutes, null, EventTypes));
        }
        catch (ServiceRequestException ex)
        {
            logger.Log(LogType.Warning, $"Pull subscription failed: {ex.Message}");
        }
    }
}
