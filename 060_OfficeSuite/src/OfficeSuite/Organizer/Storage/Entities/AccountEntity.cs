/*
 * Account row whose identity is the inherited Id alone: Equals, the == and != operators and
 * GetHashCode all compare or hash only Id. Two instances with equal Id but different Guid are
 * therefore equal and share a hash code. Guid follows the DataItem column-tracking pattern:
 * VerifyPartialRead checks the column on read, and a write sets the column's bit in
 * modificationBits.
 */
using System;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public class AccountEntity : DataItem, ICacheItem, IEquatable<AccountEntity>
    {
        private string guid;

        public override bool Equals(object? obj)
        {
            return Equals(obj as AccountEntity);
        }

        public bool Equals(AccountEntity? obj)
        {
            return obj != null
                && this != null
                && obj.Id == this.Id;
        }

        public static bool operator ==(AccountEntity? obj1, AccountEntity? obj2)
        {
            // Two nulls compare equal and a single null never does; the is-pattern checks avoid
            // re-entering these overloaded operators.
            if (obj1 is not null && obj2 is not null)
                return obj1.Equals(obj2);

            if (obj1 is null && obj2 is null)
                return true;

            return false;
        }

        public static bool operator !=(AccountEntity? obj1, AccountEntity? obj2)
        {
            return !(obj1 == obj2);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Fills the field directly, bypassing the setter, so no modification bit is set.
        /// </summary>
        internal AccountEntity(string guid)
        {
            this.guid = guid;
        }

        public AccountEntity() { }

        public string Guid
        {
            get { VerifyPartialRead((ulong)AccountEntityColumn.Guid); return guid; }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)AccountEntityColumn.Guid);
                // An unloaded column is always written and flagged, even when the value is
                // unchanged, so it is marked in modificationBits and its partial-read flag is
                // cleared.
                if (value != guid || !isLoaded)
                {
                    modificationBits |= (ulong)AccountEntityColumn.Guid;
                    guid = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)AccountEntityColumn.Guid);
                }
            }
        }

    }
}
