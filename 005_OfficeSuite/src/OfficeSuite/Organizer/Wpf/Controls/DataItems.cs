/*
 * Keeps a set of items and a count of how many of them sit in each folder, so FolderIds lists only
 * folders holding at least one item. Add and Remove change both structures together, and equality
 * on T decides what counts as a duplicate.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    public class DataItems<T> where T : IHasFolderId
    {
        private HashSet<T> accountItems = new HashSet<T>();
        /// <summary>
        /// Maps a folder id to the number of held items with that FolderId. A key appears when its
        /// count goes from 0 to 1 and is dropped when it returns to 0.
        /// </summary>
        private Dictionary<int, int> accountFolderIds = new Dictionary<int, int>();

        public DataItems(Account account)
        {
        }

        public IReadOnlyCollection<T> Items
        {
            get { return this.accountItems; }
        }

        public IReadOnlyCollection<int> FolderIds
        {
            get { return this.accountFolderIds.Keys; }
        }

        public int Count => this.accountItems.Count;

        public bool Contains(T message)
        {
            return this.accountItems.Contains(message);
        }

        /// <summary>
        /// Returns false and changes nothing when an equal item is already held. Example: adding
        /// two distinct items in folder 5 leaves the folder 5 count at 2.
        /// </summary>
        public bool Add(T message)
        {
            var added = false;

            if (!this.accountItems.Contains(message))
            {
                added = this.accountItems.Add(message);

                if (!this.accountFolderIds.ContainsKey(message.FolderId))
                {
                    this.accountFolderIds.Add(message.FolderId, 0);
                }

                this.accountFolderIds[message.FolderId]++;
            }

            return added;
        }

        /// <summary>
        /// Continuing the Add example, removing one item from folder 5 lowers its count to 1.
        /// Removing the other drops folder 5 from FolderIds.
        /// </summary>
        public bool Remove(T message)
        {
            var removed = false;

            if (this.accountItems.Contains(message))
            {
                removed = this.accountItems.Remove(message);

                if (this.accountFolderIds.ContainsKey(message.FolderId))
                {
                    this.accountFolderIds[message.FolderId]--;

                    if (this.accountFolderIds[message.FolderId] == 0)
                    {
                        this.accountFolderIds.Remove(message.FolderId);
                    }
                }
            }

            return removed;
        }
    }
}
