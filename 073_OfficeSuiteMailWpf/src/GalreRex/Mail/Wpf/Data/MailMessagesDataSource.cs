using GalreRex.Framework;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.DataVirtualization;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Organizer.Wpf.DataVirtualization;
using System;
using System.Collections.Specialized;
using System.Windows;


namespace GalreRex.Mail.Wpf.Data
{
    /// <summary>
    /// Sorted view of the message list. It moves a message to its new position when a change to its
    /// flags alters its sort key.
    /// </summary>
    public class MailMessagesDataSource : OrderedCollectionView<MailMessageSummaryViewModel>
    {
        private readonly MailMessagesSortType sortType;

        // Old index of the item being moved, held per instance between FlagsChanging and FlagsChanged.
        private int pendingOldIndex = -1;

        public MailMessagesDataSource(ILogger logger, 
            IDataLoader<MailMessageSummaryViewModel, IMailMessageSummaryLight> dataLoader, 
            IDataChangeNotifier<MailMessageSummaryViewModel> dataChangeNotifier,
            Func<string, PerformanceMonitor> performanceMonitor,
            MailMessagesSortType sortType)
            : base(logger, dataLoader, dataChangeNotifier, performanceMonitor)
        {
            this.sortType = sortType;
            // These handlers are static events and keep this instance alive until Dispose removes
            // them.
            MailMessageSummaryViewModel.FlagsChanging += MailMessageSummaryViewModel_FlagsChanging;
            MailMessageSummaryViewModel.FlagsChanged += MailMessageSummaryViewModel_FlagsChanged;
        }

        /// <summary>
        /// Only flag changes that feed the active sort key count. For example, a Read change
        /// matters only when sorting by read status.
        /// </summary>
        private bool HasFlagChanges(MailMessagesSortType sortType, MailMessageFlags flagsChanged)
        {
            return (sortType == MailMessagesSortType.ReadStatus && flagsChanged.HasFlag(MailMessageFlags.Read)) ||
                   (sortType == MailMessagesSortType.FlagStatus && flagsChanged.HasFlag(MailMessageFlags.Flagged)) ||
                   (sortType == MailMessagesSortType.AttachmentStatus && flagsChanged.HasFlag(MailMessageFlags.HasAttachments));
        }

        /// <summary>
        /// The item is removed while it still has its old flags, because the binary search can find
        /// it only under the old sort key. Its old index is kept in this instance for the move that
        /// follows.
        /// </summary>
        private void MailMessageSummaryViewModel_FlagsChanging(object sender, MailMessageSummaryViewModelFlagsChangedEventArgs e)
        {
            Application.Current.Dispatcher.VerifyAccess();

            if (HasFlagChanges(sortType, e.FlagsChanged))
            {
                int oldIndex = BinarySearch((MailMessageSummaryViewModel)sender);
                e.Index = oldIndex;
                pendingOldIndex = oldIndex;
                if (oldIndex >= 0)
                {
                    RemoveItem(oldIndex, false);
                }
            }
        }

        private void MailMessageSummaryViewModel_FlagsChanged(object sender, MailMessageSummaryViewModelFlagsChangedEventArgs e)
        {
            Application.Current.Dispatcher.VerifyAccess();

            if (HasFlagChanges(sortType, e.FlagsChanged))
            {
                // If the item was not found earlier, the kept index is negative and nothing is moved.
                int oldIndex = pendingOldIndex;
                pendingOldIndex = -1;
                if (oldIndex >= 0)
                {
                    MailMessageSummaryViewModel mailMessageSummary = (MailMessageSummaryViewModel)sender;
                    int newIndex = BinarySearch(mailMessageSummary);
                    if (newIndex < 0)
                    {
                        // A negative result is the complement of the insertion point. For example,
                        // -4 means the item goes in at index 3.
                        newIndex = ~newIndex;
                        AddItem(newIndex, mailMessageSummary, false);

                        // One Move notification is raised in place of a removal and an insertion.
                        // The collection was changed without notifying, with false passed to
                        // RemoveItem and AddItem.
                        OnPropertyChanged(IndexerName);
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, mailMessageSummary, newIndex, oldIndex));

                        // The current item becomes whatever now sits at the old position, or none
                        // if the list got shorter than that position.
                        if (Count > oldIndex)
                        {
                            SetCurrent(this[oldIndex], oldIndex);
                        }
                        else
                        {
                            SetCurrent(null, -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces an item in the collection with an item containing the same details.
        /// </summary>
        /// <param name="listItem">The item to be replaced.</param>
        /// <param name="updatedItem">The item containing the updated details.</param>
        protected override void UpdateItem(MailMessageSummaryViewModel listItem, MailMessageSummaryViewModel updatedItem)
        {
            Application.Current.Dispatcher.VerifyAccess();

            // Flags are copied onto the existing view model and the object is not replaced, so the
            // item keeps its position in the list and its bindings stay valid.
            listItem.UpdateFlags(updatedItem.OriginalFlags, updatedItem.ModifiedFlagsBits);
            listItem.ClientFlags = updatedItem.ClientFlags;
        }

        protected override void Dispose(bool disposing)
        {
            MailMessageSummaryViewModel.FlagsChanging -= MailMessageSummaryViewModel_FlagsChanging;
            MailMessageSummaryViewModel.FlagsChanged -= MailMessageSummaryViewModel_FlagsChanged;

            base.Dispose(disposing);
        }
    }
}
