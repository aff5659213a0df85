/*
 * Wraps one Exchange Web Services pull subscription over a set of folders and turns its events
 * into two coarser notifications. Subscribe drops any existing subscription and opens a new one
 * from the last stored watermark. Process then drains pending events batch by batch, raising
 * FoldersHierarchyChanged when folders themselves changed and FoldersContentChanged with the ids
 * of affected folders. Contains tells callers whether a folder is covered by the current
 * subscription.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using QuareFen.Extensions.Collection;
using OfficeSuite.Framework;
using Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Organizer.Exchange.Notifications
{
    internal class Subscription
    {
        /// <summary>
        /// Passed as the subscription timeout; the server drops a pull subscription that is not
        /// polled within this many minutes, so Process must run more often than that.
        /// </summary>
        private const int subscriptionLifetimeInMinutes = 5;
        private readonly EventType[] eventTypes;
        private readonly FolderSubscriptionType subscriptionType;
        private readonly ILogger logger;
        private readonly ExchangeService exchangeService;
        private string? lastWatermark;
        private PullSubscription? subscription;
        private HashSet<string>? subscribedFolders;

        public event EventHandler<EventArgs>? FoldersHierarchyChanged;

        public event EventHandler<IEnumerable<string>>? FoldersContentChanged;

        public bool Contains(FolderId folder)
        {
            return subscribedFolders?.Contains(folder.UniqueId) ?? false;
        }

        public void Subscribe(IEnumerable<FolderId> folders, CancellationToken cancellationToken)
        {
            if (folders is null || !folders.Any())
                throw new ArgumentException("folders cannot be null or empty");

            // A shared-folder subscription may cover only one folder; two folder ids here throw
            // before anything is unsubscribed.
            if (subscriptionType == FolderSubscriptionType.SharedFolder && folders.Count() > 1)
                throw new ArgumentException($"only one folder is supported for SubscriptionType.SharedFolder");

            try { Unsubscribe(cancellationToken); }
            catch (Exception ex)
            {
                logger.LogError(ex); // maybe it's already unsubscribed
            }

            if (folders.Any())
            {
                subscription = exchangeService.SubscribeToPullNotifications(
                    folders, subscriptionLifetimeInMinutes, lastWatermark, cancellationToken, eventTypes);

                subscribedFolders = new HashSet<string>(folders.Select(f => f.UniqueId));
            }
        }

        public void Unsubscribe(CancellationToken cancellationToken)
        {
            // An invalid subscription is treated as already gone; state is cleared in finally even
            // when another error escapes, so Subscribe can still open a new one after logging it.
            try { subscription?.Unsubscribe(cancellationToken); }
            catch (ServiceResponseException e) when (e.ErrorCode == ServiceError.ErrorInvalidSubscription) { }
            finally { subscription = null; subscribedFolders = null; }
        }

        public void Process(CancellationToken cancellationToken)
        {
            if (subscription is null)
                return;

            bool? moreEventsAvailable;
            do
            {
                GetEventsResults events = subscription.GetEvents(cancellationToken);

                if (events.AllEvents.Any())
                {
                    if (events.FolderEvents.Any())
                    {
                        FoldersHierarchyChanged?.Invoke(this, EventArgs.Empty);
                    }

                    if (events.FolderEvents.Any() || events.ItemEvents.Any())
                    {
                        // Merges item events' parent folders, the previous parent of moved or
                        // copied items, and folder events' own ids; an item moved from folder A to
                        // folder B yields B and A.
                        string[] changedFolderIds =
                            events.ItemEvents.Select(ie => ie.ParentFolderId.UniqueId.ToString())
                            .Union(events.ItemEvents.Where(ie => ie.OldParentFolderId is not null).Select(ie => ie.OldParentFolderId.UniqueId.ToString()))
                            .Union(events.FolderEvents.Select(fe => fe.FolderId.UniqueId.ToString()))
                            .Distinct()
                            .ToArray();

                        FoldersContentChanged?.Invoke(this, changedFolderIds);
                    }
                }

                // Stored after every batch, including empty ones, so the next Subscribe resumes
                // after events already delivered.
                lastWatermark = subscription.Watermark;
                moreEventsAvailable = subscription.MoreEventsAvailable;

            } while (moreEventsAvailable == true);
        }
    }
}
