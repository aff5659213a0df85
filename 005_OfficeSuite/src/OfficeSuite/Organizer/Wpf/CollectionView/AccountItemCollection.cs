/*
 * Indexes items first by account and then by integer id, so a caller holding an account and an id
 * can find or remove the matching item. Add keeps the first item stored for a pair and returns
 * false for any later duplicate.
 */
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public class AccountItemCollection<TItem>
        where TItem : class, IHasAccount, IHasId
    {
        /// <summary>
        /// Inner dictionaries are created on the first Add for an account and stay in place even
        /// after Remove empties them.
        /// </summary>
        private Dictionary<Account, Dictionary<int, TItem>> itemsByAccount = new Dictionary<Account, Dictionary<int, TItem>>();

        public bool Add(TItem item)
        {
            bool result = false;

            Account itemAccount = item.Account;

            if (!itemsByAccount.ContainsKey(itemAccount))
            {
                itemsByAccount.Add(itemAccount, new Dictionary<int, TItem>());
            }

            if (!itemsByAccount[itemAccount].ContainsKey(item.Id))
            {
                result = true;

                itemsByAccount[itemAccount].Add(item.Id, item);
            }

            return result;
        }

        public bool TryGetValue(Account account, int messageId, out TItem result)
        {
            result = default;
            // The null check comes first because Dictionary throws on a null key.
            if (account != null && itemsByAccount.ContainsKey(account) && itemsByAccount[account].ContainsKey(messageId))
            {
                result = itemsByAccount[account][messageId];
            }

            // TItem is a class, so a null result means nothing was found.
            return result != null;
        }

        public TItem Remove(Account account, int messageId)
        {
            TItem result = default;

            // Returns null when nothing matches, leaving the collection unchanged.
            if (this.TryGetValue(account, messageId, out result))
            {
                itemsByAccount[account].Remove(messageId);
            }

            return result;
        }
    }
}
