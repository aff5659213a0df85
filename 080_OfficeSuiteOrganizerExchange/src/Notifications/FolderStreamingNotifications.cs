/*
 * Declares a streaming-notification contract over Exchange Web Services folders, plus enums that
 * name subscription categories and folder subscription kinds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Organizer.Common.EventArguments;

namespace OfficeSuite.Organizer.Exchange.Notifications
{
    enum SubscriptionType
    {
        Mail,
        Calendar,
        Contacts
    }

    interface IStreamingNotifications
    {
        /// <summary>
        /// Returns nothing, so the results of a subscription come back only through the events
        /// declared below.
        /// </summary>
        void SubscribeForFolders(IEnumerable<FolderId> folderIds);
        event EventHandler<IEnumerable<NotificationEvent>> NotificationsReceived;
        /// <summary>
        /// Has the same payload type as NotificationsReceived and is a separate event for unmapped
        /// folders.
        /// </summary>
        event EventHandler<IEnumerable<NotificationEvent>> UnmappedFolderNotificationsReceived;
        event EventHandler<EventArgs> SubscriptionCreated;
        event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
    }

    enum FolderSubscriptionType
    {
        AccountFolders,
        SharedFolder
    }
}
