using GalreRex.Framework;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Wpf.DataVirtualization;
using GalreRex.Mail.Wpf.ViewModels;
using System;
using System.Collections.Specialized;
using System.Windows;

namespace GalreRex.Mail.Wpf.Data
{
    /// <summary>
    /// Sorted list that repositions a message when a flag it is sorted by changes, removing it
    /// before the change and reinserting it after.
    /// </summary>
    public class MailMessagesDataSource : OrderedCollectionView<MailMessageSummaryViewModel>
    {
        private readonly MailMessagesSortType sortType;

        // Old index of the item being moved, held per instance between FlagsChanging and FlagsChanged.
        private int pendingOldIndex = -1;

        public MailMessagesDataSource(ILogger logger, IDataLoader<MailMessageSummaryViewModel> dataLoader,
            IDataChangeNotifier<MailMessageSummaryViewModel> dataChangeNotifier, Func<string, PerformanceMonitor> performanceMonitor, MailMessagesSortType sortType)
            : base(logger, dataLoader, dataChangeNotifier, performanceMonitor)
        {
            this.sortType = sortType;

            MailMessageSummaryViewModel.FlagsChanging += MailMessageSummaryViewModel_FlagsChanging;
            MailMessageSummaryViewModel.FlagsChanged += MailMessageSummaryViewModel_FlagsChanged;
        }

        private bool HasFlagChanges(MailMessagesSortType sortType, Common.Enums.MailMessageFlags flagsChanged)
        {
            return
                (sortType == MailMessagesSortType.Answered && flagsChanged.HasFlag(Common.Enums.MailMessageFlags.Answered)) ||
                (sortType == MailMessagesSortType.Flagged && flagsChanged.HasFlag(Common.Enums.MailMessageFlags.Flagged)) ||
                (sortType == MailMessagesSortType.Unread && flagsChanged.HasFlag(Common.Enums.MailMessageFlags.Seen));
        }

        private void MailMessageSummaryViewModel_FlagsChanging(object sender, MailMessageSummaryViewModelFlagsChangedEventArgs e)
        {
            Application.Current.Dispatcher.VerifyAccess();

            if (HasFlagChanges(sortType, e.FlagsChanged))
            {
                // Search runs before the flag changes, so the message is still found at its old
                // sorted position.
                int index = BinarySearch((MailMessageSummaryViewModel)sender);
                // The old index is kept in this instance for the FlagsChanged handler; a negative
                // value means the message was not in the list.
                e.Index = index;
                pendingOldIndex = index;
                if (index >= 0)
                {
                    ListRemoveAt(index);
                }
            }
        }

        private void MailMessageSummaryViewModel_FlagsChanged(object sender, MailMessageSummaryViewModelFlagsChangedEventArgs e)
        {
            Application.Current.Dispatcher.VerifyAccess();

            if (HasFlagChanges(sortType, e.FlagsChanged))
            {
                // A negative index means nothing was removed beforehand, so nothing is reinserted.
                int index = pendingOldIndex;
                pendingOldIndex = -1;
                if (index >= 0)
                {
                    MailMessageSummaryViewModel item = (MailMessageSummaryViewModel)sender;
                    // The message was removed earlier, so the search should miss and return the
                    // complement of its new slot.
                    int insertIndex = BinarySearch(item);
                    if (insertIndex < 0)
                    {
                        // Bitwise complement turns the miss into an insertion point, e.g. -4
                        // becomes 3.
                        insertIndex = ~insertIndex;
                        ListInsert(insertIndex, item);

                        OnPropertyChanged(IndexerName);
                        // A single Move from the old to the new index replaces separate remove and
                        // add notifications.
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, insertIndex, index));
                    }
                }
            }
        }

        protected override void UpdateItem(MailMessageSummaryViewModel listItem, MailMessageSummaryViewModel updatedItem)
        {
            Application.Current.Dispatcher.VerifyAccess();

            listItem.UpdateFlags(updatedItem.OriginalFlags, updatedItem.ModifiedFlagsBits);
        }

        protected override void Dispose(bool disposing)
        {
            // The events are static, so without unsubscribing the static handlers would keep this
            // view alive after disposal.
            MailMessageSummaryViewModel.FlagsChanging -= MailMessageSummaryViewModel_FlagsChanging;
            MailMessageSummaryViewModel.FlagsChanged -= MailMessageSummaryViewModel_FlagsChanged;

            base.Dispose(disposing);
        }
    }
}
