// Stand-in for the Exchange Web Services client: the pull and streaming notification subscriptions that the suite's
// notification clients open. A subscription needs a server: subscribing fails as an unreachable server does.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class ExchangeService
    {
        public bool SendClientLatencies { get; set; }
        public bool TraceEnabled { get; set; }

        public PullSubscription SubscribeToPullNotifications(IEnumerable<FolderId> folderIds, int timeout, string watermark, params EventType[] eventTypes)
        {
            throw Unreachable();
        }

        public StreamingSubscription SubscribeToStreamingNotifications(IEnumerable<FolderId> folderIds, params EventType[] eventTypes)
        {
            throw Unreachable();
        }
    }

    public class PullSubscription
    {
        public GetEventsResults GetEvents()
        {
            throw ExchangeService.Unreachable();
        }
    }

    public class GetEventsResults
    {
        public IEnumerable<ItemEvent> ItemEvents { get; } = new List<ItemEvent>();
        public IEnumerable<FolderEvent> FolderEvents { get; } = new List<FolderEvent>();
    }

    public class ItemEvent : NotificationEvent
    {
        public EventType EventType { get; set; }
        public ItemId ItemId { get; set; }
        public FolderId ParentFolderId { get; set; }
        public FolderId OldParentFolderId { get; set; }
        public ItemId OldItemId { get; set; }
    }

    public class FolderEvent : NotificationEvent
    {
        public FolderId FolderId { get; set; }
    }

    public class StreamingSubscription
    {
    }

    public delegate void NotificationEventDelegate(object sender, NotificationEventArgs args);

    public class NotificationEventArgs : EventArgs
    {
        public IEnumerable<NotificationEvent> Events { get; } = new List<NotificationEvent>();
    }

    public class StreamingSubscriptionConnection
    {
        public StreamingSubscriptionConnection(ExchangeService service, int lifetime)
        {
        }

        public event NotificationEventDelegate OnNotificationEvent;

        public void AddSubscription(StreamingSubscription subscription)
        {
        }

        public void Open()
        {
            throw ExchangeService.Unreachable();
        }

        public void Close()
        {
        }
    }
}
