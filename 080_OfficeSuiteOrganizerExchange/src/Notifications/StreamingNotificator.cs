using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Notifications;

/// <summary>
/// Listens to the server's streaming notifications for the folders of one kind of account (mail, calendar or contacts).
/// </summary>
internal class StreamingNotificator : IStreamingNotifications
{
    private const int ConnectionLifetimeMinutes = 30;

    private readonly ILogger logger;
    private readonly Func<ExchangeService> exchangeServiceFactory;
    private readonly SubscriptionType subscriptionType;
    private readonly object syncRoot = new object();
    private StreamingSubscriptionConnection connection;
    private HashSet<string> subscribedFolderIds = new HashSet<string>();

    public StreamingNotificator(ILogger logger, Func<ExchangeService> exchangeServiceFactory, SubscriptionType subscriptionType)
    {
        this.logger = logger;
        this.exchangeServiceFactory = exchangeServiceFactory;
        this.subscriptionType = subscriptionType;
    }

    public event EventHandler<IEnumerable<NotificationEvent>> NotificationsReceived;
    public event EventHandler<IEnumerable<NotificationEvent>> UnmappedFolderNotificationsReceived;
    public event EventHandler<EventArgs> SubscriptionCreated;
    public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

    public void SubscribeForFolders(IEnumerable<FolderId> folderIds)
    {
        List<FolderId> folders = folderIds.ToList();
        lock (syncRoot)
        {
            Unsubscribe();
            try
            {
                ExchangeService exchangeService = exchangeServiceFactory();
                StreamingSubscription subscription = exchangeService.SubscribeToStreamingNotifications(folders,
                    EventType.NewMail, EventType.Modified, EventType.Moved, EventType.Deleted);
                connection = new StreamingSubscriptionConnection(exchangeService, ConnectionLifetimeMinutes);
                connection.AddSubscription(subscription);
                connection.OnNotificationEvent += Connection_OnNotificationEvent;
                connection.Open();
                subscribedFolderIds = new HashSet<string>(folders.Select(folder => folder.UniqueId));
            }
            catch (ServiceRequestException ex)
            {
                logger.Log(LogType.Warning, $"{subscriptionType} streaming subscription failed: {ex.Message}");
                connection = null;
                if (ServiceExceptionHelper.IsAuhtenticationFailed(ex))
                    AuthenticationError?.Invoke(this, new AuthenticationErrorEventArgs(ex.Message, ConnectionType.Inbound));
                return;
            }
        }
        SubscriptionCreated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Closes the subscription; <see cref="SubscribeForFolders"/> opens a new one.</summary>
    public void Unsubscribe()
    {
        lock (syncRoot)
        {
            if (connection == null)
                return;
            connection.OnNotificationEvent -= Connection_OnNotificationEvent;
            connection.Close();
            connection = null;
            subscribedFolderIds.Clear();
        }
    }

    private void Connection_OnNotificationEvent(object sender, NotificationEventArgs args)
    {
        // Item events of a folder that the subscription was not opened for go to their own listeners.
        List<NotificationEvent> unmapped = args.Events.OfType<ItemEvent>()
            .Where(e => e.ParentFolderId != null && !subscribedFolderIds.Contains(e.ParentFolderId.UniqueId)).Cast<NotificationEvent>().ToList();
        List<NotificationEvent> mapped = args.Events.Except(unmapped).ToList();
        if (mapped.Count > 0)
            NotificationsReceived?.Invoke(this, mapped);
        if (unmapped.Count > 0)
            UnmappedFolderNotificationsReceived?.Invoke(this, unmapped);
    }
}
