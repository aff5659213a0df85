/*
 * Keeps three dictionaries in step so that a thread can be found by its own id or by the id of any
 * of its message summaries, and a summary array can be found by its id. AddThread registers a
 * thread together with its message list, which must already be sorted by the shared comparer.
 * AddMessage and RemoveMessage then keep that list in order while updating both summary-id maps.
 * Summary ids are always recomputed from the arrays by the supplied function, so it must give the
 * same id for the same array on every call.
 */
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.DataVirtualization
{
    internal class MailSummaryToThreadMap
    {
        /// <summary>
        /// Orders summary arrays within one thread. The end checks and binary searches in
        /// ThreadVirtualItem are only correct if each list already follows this order.
        /// </summary>
        private readonly IComparer<IComparable[]> comparer;
        private readonly Func<IComparable[], ListItemId> messageGetIdFunc;
        private Dictionary<ListItemId, ThreadVirtualItem> threadIdToThread = new();
        /// <summary>
        /// Maps every summary id to the thread that contains it. RemoveMessage locates a message's
        /// thread through this map.
        /// </summary>
        private Dictionary<ListItemId, ThreadVirtualItem> summaryIdToThread = new();
        private Dictionary<ListItemId, IComparable[]> summaryIdsMap = new();

        public MailSummaryToThreadMap(
            IComparer<IComparable[]> comparer,
            Func<IComparable[], ListItemId> messageGetIdFunc)
        {
            this.comparer = comparer;
            this.messageGetIdFunc = messageGetIdFunc;
        }

        /// <summary>
        /// The list is stored without copying, so later AddMessage and RemoveMessage calls change
        /// the caller's list. Dictionary.Add throws ArgumentException on a duplicate thread id or
        /// summary id.
        /// </summary>
        public void AddThread(VirtualItem thread, List<IComparable[]> sortedMessages)
        {
            var threadVirtualItem = new ThreadVirtualItem(thread, sortedMessages, comparer);
            this.threadIdToThread.Add(thread.ListItemId, threadVirtualItem);
            for(int i = 0; i < sortedMessages.Count; i++)
            {
                var summaryId = this.messageGetIdFunc(sortedMessages[i]);
                this.summaryIdToThread.Add(summaryId, threadVirtualItem);
                this.summaryIdsMap.Add(summaryId, sortedMessages[i]);
            }
        }

        public bool RemoveThread(ListItemId threadId)
        {
            // The thread-id entry is removed, along with the message-id entries and summaries of
            // the thread's messages in the other two maps.
            var res = this.threadIdToThread.TryGetValue(threadId, out var removedThread);
            if (res)
            {
                this.threadIdToThread.Remove(threadId);
                // removedThread is non-null here because the lookup succeeded. Iterating the
                // current list also clears summaries that were added later through AddMessage.
                foreach (var message in removedThread!.Messages)
                {
                    var summaryId = this.messageGetIdFunc(message);
                    this.summaryIdToThread.Remove(summaryId);
                    this.summaryIdsMap.Remove(summaryId);
                }
            }
            return res;
        }

        public void AddMessage(ListItemId threadId, IComparable[] message)
        {
            var summaryId = this.messageGetIdFunc(message);
            // The indexer throws KeyNotFoundException for an unregistered thread, before any map
            // is touched.
            var virtualThread = this.threadIdToThread[threadId];
            this.summaryIdToThread.Add(summaryId, virtualThread);
            this.summaryIdsMap.Add(summaryId, message);
            virtualThread.AddMessage(message);
        }

        public bool TryGetThreadByThreadId(ListItemId threadId, out VirtualItem? thread)
        {
            var res = this.threadIdToThread.TryGetValue(threadId, out var virtualThread);
            // When the thread is not found, thread is set to null and false is returned.
            thread= virtualThread?.Thread;
            return res;
        }

        public bool TryGetThreadBySummaryId(ListItemId summaryId, out VirtualItem? thread)
        {
            var res = this.summaryIdToThread.TryGetValue(summaryId, out var virtualThread);
            thread = virtualThread?.Thread;
            return res;
        }

        public bool RemoveMessage(IComparable[] message)
        {
            var res = false;
            var summaryId = this.messageGetIdFunc(message);
            // The map entries are removed even when the binary search misses the array, so the
            // method can return false after dropping them.
            if (summaryIdToThread.TryGetValue(summaryId, out var threadVirtualItem))
            {
                res = threadVirtualItem.RemoveMessage(message);
                this.summaryIdToThread.Remove(summaryId);
                this.summaryIdsMap.Remove(summaryId);
            }
            return res;
        }

        public bool ContainsSummary(ListItemId summaryId)
        {
            return summaryIdToThread.ContainsKey(summaryId);
        }

        public bool TryGetSummary(ListItemId summaryId, out IComparable[]? summary)
        {
            return summaryIdsMap.TryGetValue(summaryId, out summary);
        }

        public int GetChildrenCount(ListItemId threadId)
        {
            // Throws KeyNotFoundException for an unknown thread id.
            return this.threadIdToThread[threadId].ChildrenCount;
        }

        public IReadOnlyList<IComparable[]> GetThreadMessages(ListItemId threadId)
        {
            var result = this.threadIdToThread[threadId];
            return result.Messages;
        }

        /// <summary>
        /// Pairs a thread's virtual item with its message list, which is kept sorted by the
        /// comparer.
        /// </summary>
        private class ThreadVirtualItem
        {
            private readonly IComparer<IComparable[]> comparer;

            private List<IComparable[]> messages;

            public ThreadVirtualItem(VirtualItem thread, List<IComparable[]> messages, IComparer<IComparable[]> comparer)
            {
                this.Thread = thread;
                this.messages = messages;
                this.comparer = comparer;
            }

            public VirtualItem Thread { get; }

            public IReadOnlyList<IComparable[]> Messages => messages;

            public int ChildrenCount => this.Messages.Count;

            public void AddMessage(IComparable[] item)
            {
                if (messages.Count == 0)
                {
                    this.messages.Add(item);
                    return;
                }

                // Example: for keys [1,3,5], the item 6 compares 5 against 6 and gets a result ≤
                // 0, so it is appended. The item 0 fails that test and passes the next one, so it
                // is inserted at index 0. An item equal to the last element is also appended.
                if (this.comparer.Compare(this.messages[this.messages.Count - 1], item) <= 0)
                {
                    // Most recent messages is added at the end, most often.
                    this.messages.Add(item);
                    return;
                }

                if (this.comparer.Compare(this.messages[0], item) >= 0)
                {
                    // If it didn't fit at the end, check the beginning.
                    this.messages.Insert(0, item);
                    return;
                }

                // This means we got in the middle.
                // Check where the message should be added.
                // Do a binary search.
                var indexOf = this.messages.BinarySearch(item, comparer);
                // A non-negative result means an equal element already exists. In that case the
                // message is inserted at that element's position.
                if (indexOf < 0)
                {
                    // The complement of a negative result is the index of the first larger
                    // element. For keys [1,3,5] and the item 4, BinarySearch returns ~2, and the
                    // insert gives [1,3,4,5].
                    indexOf = ~indexOf;
                }
                this.messages.Insert(indexOf, item);
            }

            public bool RemoveMessage(IComparable[] item)
            {
                // When several messages compare equal, BinarySearch may return any one of them, so
                // the removed element can be a different array than item.
                var indexOf = this.messages.BinarySearch(item, comparer);
                if(indexOf >= 0)
                {
                    this.messages.RemoveAt(indexOf);
                }
                return indexOf >= 0;
            }
        }
    }
}
