/*
 * Identifies an item inside an account by the pair of Account and item Id. Equality requires the
 * exact same runtime type, equal accounts (compared by account Id) and equal Ids. The hash mixes
 * the same two values, and ordering sorts by item Id first and then by account.
 */
using System;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Common.Data
{
    public class AccountItem : IComparable<AccountItem>, IComparable, IHasAccount, IHasId
    {
        public AccountItem(Account account, int id)
        {
            Account = account;
            Id = id;
        }

        public Account Account { get; }
        public int Id { get; }

        protected bool Equals(AccountItem other)
        {
            return Equals(Account, other.Account) && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type comparison, so an instance of a subclass never equals a plain AccountItem
            // that holds the same values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AccountItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: account Id 2 hashes to 2, 2 * 397 = 794, and 794 ^ 5 = 799 for item Id
                // 5. A null account contributes 0, and unchecked lets large products wrap instead
                // of throwing.
                return ((Account is not null ? Account.GetHashCode() : 0) * 397) ^ Id;
            }
        }

        public static bool operator ==(AccountItem left, AccountItem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AccountItem left, AccountItem right)
        {
            return !Equals(left, right);
        }

        public int CompareTo(AccountItem other)
        {
            var idComparison = Id.CompareTo(other.Id);

            if (idComparison != 0)
            {
                return idComparison;
            }

            // Reached only when the Ids tie, and Account must then be non-null.
            return Account.CompareTo(other.Account);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((AccountItem)obj);
        }
    }
}
