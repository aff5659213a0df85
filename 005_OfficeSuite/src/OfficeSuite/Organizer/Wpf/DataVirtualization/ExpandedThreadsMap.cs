/*
 * Tracks which threads are expanded, keyed by ListItemId, and which messages are listed under each
 * of them. Three dictionaries are kept in step: expanded thread to its VirtualItem, thread to its
 * message ids, and message back to its thread. AddThread registers a thread, AddMessage links a
 * message to a thread, and GetThreadForMessage follows a message back to its thread's item.
 * RemoveThread drops the thread together with every message link recorded for it.
 */
using OfficeSuite.Organizer.Core.Data;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public class ExpandedThreadsMap
    {
        private Dictionary<ListItemId, VirtualItem> expandedThreadsMap = new Dictionary<ListItemId, VirtualItem>();
        private Dictionary<ListItemId, List<ListItemId>> threadMessagesMap = new Dictionary<ListItemId, List<ListItemId>>();
        private Dictionary<ListItemId, ListItemId> messageThreadMap = new Dictionary<ListItemId, ListItemId>();

        /// <summary>
        /// A live view over the dictionary's values; adding or removing a thread while it is being
        /// enumerated makes the enumeration throw.
        /// </summary>
        public IEnumerable<VirtualItem> ExpandedThreads => expandedThreadsMap.Values;

        public void AddThread(ListItemId thread, VirtualItem item)
        {
            // Dictionary.Add throws if the thread is already present, so a thread must be removed
            // before it is added again.
            expandedThreadsMap.Add(thread, item);
        }

        /// <summary>
        /// Message links go first, so no message keeps pointing at the removed thread; an unknown
        /// thread is a no-op.
        /// </summary>
        public void RemoveThread(ListItemId thread)
        {
            if (threadMessagesMap.TryGetValue(thread, out var messages))
            {
                threadMessagesMap.Remove(thread);
                foreach (ListItemId message in messages)
                {
                    messageThreadMap.Remove(message);
                }
            }

            expandedThreadsMap.Remove(thread);
        }

        public bool ContainsMessage(ListItemId message)
        {
            return messageThreadMap.ContainsKey(message);
        }

        public void AddMessage(ListItemId thread, ListItemId message)
        {
            if (!threadMessagesMap.ContainsKey(thread))
            {
                threadMessagesMap.Add(thread, new List<ListItemId>());
            }

            threadMessagesMap[thread].Add(message);

            // Throws if the message is already linked to any thread, so a message belongs to at
            // most one thread at a time.
            messageThreadMap.Add(message, thread);
        }

        public void RemoveMessage(ListItemId thread, ListItemId message)
        {
            if (threadMessagesMap.ContainsKey(thread))
            {
                threadMessagesMap[thread].Remove(message);
            }

            // The reverse link is dropped even when the thread has no message list.
            messageThreadMap.Remove(message);
        }

        public bool ContainsThread(ListItemId thread)
        {
            return expandedThreadsMap.ContainsKey(thread);
        }

        public VirtualItem GetThread(ListItemId thread)
        {
            // Leaves item null when the thread is not expanded.
            expandedThreadsMap.TryGetValue(thread, out var item);
            return item;
        }

        public VirtualItem GetThreadForMessage(ListItemId message)
        {
            VirtualItem item = null;

            if (messageThreadMap.TryGetValue(message, out var thread))
            {
                // A message can be linked to a thread that was never added with AddThread; in that
                // case this returns null.
                item = GetThread(thread);
            }

            return item;
        }
    }
}
