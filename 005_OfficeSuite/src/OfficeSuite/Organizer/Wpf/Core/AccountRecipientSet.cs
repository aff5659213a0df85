/*
 * Keeps recipients in an order set by a comparer built from a text value, together with a lookup
 * from each recipient's address to the recipient stored for it. Add replaces any recipient already
 * stored under the same address, so at most one entry per address is kept. Enumeration walks the
 * sorted set in comparer order.
 */
using System.Collections;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.Wpf.Core
{
    internal class AccountRecipientSet : IEnumerable<AccountRecipient>
    {
        private readonly SortedSet<AccountRecipient> sortedSet;

        /// <summary>
        /// Keyed by GetRecipientAddress with the default string comparer, so lookups are ordinal
        /// and case-sensitive.
        /// </summary>
        private readonly Dictionary<string, AccountRecipient> recipientMap = new Dictionary<string, AccountRecipient>();

        public AccountRecipientSet(string text)
        {
            sortedSet =
                new SortedSet<AccountRecipient>(new AccountRecipientComparer(text));
        }

        public AccountRecipient? FindRecipient(string address)
        {
            AccountRecipient? recipient = null;
            if (recipientMap.ContainsKey(address))
            {
                return recipientMap[address];
            }
            return recipient;
        }

        public void Add(AccountRecipient itemToAdd)
        {
            var address = itemToAdd.GetRecipientAddress();
            if (recipientMap.ContainsKey(address))
            {
                AccountRecipient existing = recipientMap[address];
                Replace(existing, itemToAdd);
                return;
            }

            // The comparer decides what counts as a duplicate here: if it reports an equal
            // element, the new item is dropped and its address is not recorded.
            if (sortedSet.Add(itemToAdd))
            {
                recipientMap.Add(address, itemToAdd);
            }
        }

        private void Replace(AccountRecipient existing, AccountRecipient newItem)
        {
            string address = existing.GetRecipientAddress();
            recipientMap[address] = newItem;

            // Removing and re-inserting places the new item at the position its own values sort
            // to.
            sortedSet.Remove(existing);
            sortedSet.Add(newItem);
        }

        // INTERFACE IMPL

        public IEnumerator<AccountRecipient> GetEnumerator()
        {
            return sortedSet.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
