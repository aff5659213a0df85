/*
 * Declares a pull-notification client for Exchange Web Services folders. Callers can subscribe a
 * set of account folders or one shared folder, and a Process method takes a shutdown token.
 * Changes are reported through two events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Organizer.Exchange.Notifications;

public interface IPullNotificationClient
{
    event EventHandler<EventArgs> FoldersHierarchyChanged;

    /// <summary>
    /// Folders in this event are identified by strings, not FolderId values.
    /// </summary>
    event EventHandler<IEnumerable<string>> FoldersContentChanged;

    void SubscribeForAccountFolders(IEnumerable<FolderId> folders, CancellationToken cancellationToken);

    void SubscribeForSharedFolder(FolderId folder, CancellationToken cancellationToken);

    void Process(CancellationToken shutdownCancellationToken);
}
