/*
 * Keeps organizer accounts sorted by AccountOrder for one owner thread. Add, Remove and
 * MoveAccountAt throw InvalidOperationException on any thread other than the one whose id was
 * given at construction, and every access to the list takes syncRoot. Readers on other threads get
 * a copy taken under the lock, while the owner thread gets the live list. UserAccounts and
 * PositionOf leave out the local and temp accounts.
 */
namespace OfficeSuite.Organizer.Shell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Common.Data;

    internal class OrganizerAccountsList : IEnumerable<IOrganizerAccount>
    {
        private readonly int ownerThreadId;
        private object syncRoot = new object();
        private readonly IList<IOrganizerAccount> accounts = new List<IOrganizerAccount>();

        public OrganizerAccountsList(int ownerThreadId)
        {
            this.ownerThreadId = ownerThreadId;
        }

        public void VerifyAccess()
        {
            if (!CheckAccess())
                throw new InvalidOperationException("This method can be used only on the owner thread");
        }

        public bool CheckAccess()
        {
            return ownerThreadId == Thread.CurrentThread.ManagedThreadId;
        }

        public void Add(IOrganizerAccount account)
        {
            VerifyAccess();

            lock (syncRoot)
            {
                accounts.Insert(GetAccountPosition(account), account);
            }
        }

        public void Remove(IOrganizerAccount account)
        {
            VerifyAccess();

            lock (syncRoot)
            {
                accounts.Remove(account);
            }
        }

        /// <summary>
        /// Counts positions among user accounts that have a TAccount part, skipping those without
        /// one. Example: user accounts A with mail, B with calendar only and C with mail give C
        /// position 1 for IMailAccount. Throws ArgumentException when the account is not found.
        /// </summary>
        public int PositionOf<TAccount>(Account account)
            where TAccount : class, IAccount
        {
            lock (syncRoot)
            {
                int index = 0;
                foreach (TAccount organizerAccount in UserAccounts.Select(a => a.GetAccount<TAccount>()).
                    Where(a => a != null))
                {
                    if (organizerAccount.Account == account)
                        return index;
                    index++;
                }

                throw new ArgumentException("The provided account in not in the organizer accounts collection.");
            }
        }

        /// <summary>
        /// The target index refers to the list before removal, so moving to a later slot is reduced
        /// by one. Example: moving A in [A, B, C, D] to 3 gives index 2 and [B, C, A, D]. Returns
        /// false when the account would stay where it is.
        /// </summary>
        public bool MoveAccountAt(IOrganizerAccount accountToMove, int index)
        {
            VerifyAccess();

            lock (syncRoot)
            {
                int accountToMoveOldIndex = accounts.IndexOf(accountToMove);
                if (index > accountToMoveOldIndex)
                    index--;

                if (index == accountToMoveOldIndex)
                    return false;

                accounts.Remove(accountToMove);
                accounts.Insert(index, accountToMove);

                // Renumbers every user account so the order values match the list. The local and temp
                // accounts keep their own order values, which hold them last.
                for (int i = 0; i < accounts.Count; i++)
                {
                    if (!accounts[i].IsLocal && !accounts[i].IsTemp)
                        accounts[i].AccountOrder = i;
                }

                return true;
            }
        }

        /// <summary>
        /// On the owner thread a lazy query over the live list is returned and runs after the lock
        /// is released; other threads receive a list copied inside the lock.
        /// </summary>
        public IEnumerable<IOrganizerAccount> UserAccounts
        {
            get
            {
                lock (syncRoot)
                {
                    IEnumerable<IOrganizerAccount> accounts = this.accounts.Where(x => !x.IsLocal && !x.IsTemp);
                    if (!CheckAccess())
                    {
                        accounts = accounts.ToList();
                    }

                    return accounts;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first account with a larger order, so the new account goes
        /// after all with an equal or smaller order; for orders 0, 2, 2, 5 a new order 2 lands at
        /// index 3. The lock is re-entrant, so calling this from Add while holding it does not
        /// block.
        /// </summary>
        private int GetAccountPosition(IOrganizerAccount account)
        {
            lock (syncRoot)
            {
                for (int i = 0; i < accounts.Count; i++)
                {
                    if (accounts[i].AccountOrder > account.AccountOrder)
                        return i;
                }

                return accounts.Count;
            }
        }

        /// <summary>
        /// The owner thread enumerates the live list, so changing it during that enumeration
        /// throws; other threads enumerate a copy made under the lock.
        /// </summary>
        public IEnumerator<IOrganizerAccount> GetEnumerator()
        {
            lock (syncRoot)
            {
                IList<IOrganizerAccount> accounts = this.accounts;

                if (!CheckAccess())
                {
                    accounts = this.accounts.ToList();
                }

                return accounts.GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
