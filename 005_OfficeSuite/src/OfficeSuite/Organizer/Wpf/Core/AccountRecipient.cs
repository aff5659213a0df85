/*
 * Immutable description of one message recipient tied to an account, with value equality and a
 * helper that picks the string used to address it. Equals, GetHashCode and the == and != operators
 * all compare the same five values: Account, Id, Source, DisplayName and Email. FirstName,
 * LastName and RecipientType play no part, so two recipients that differ only in those count as
 * equal.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class AccountRecipient
    {
        public AccountRecipient(Account account, ulong id, RecipientSource source, string displayName, string email, RecipientType recipientType, string? firstName = null, string? lastName = null)
        {
            Account = account;
            Id = id;
            Source = source;
            DisplayName = displayName;
            Email = email;
            RecipientType = recipientType;
            FirstName = firstName;
            LastName = lastName;
        }

        public Account Account { get; }

        public ulong Id { get; }

        public RecipientSource Source { get; }

        public string DisplayName { get; }

        public string? FirstName { get; }

        public string? LastName { get; }

        public string Email { get; }

        public RecipientType RecipientType { get; }

        protected bool Equals(AccountRecipient other)
        {
            return Equals(Account, other.Account)
                   && Id == other.Id
                   && Source == other.Source
                   && string.Equals(DisplayName, other.DisplayName)
                   && string.Equals(Email, other.Email);
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match: a subclass instance never equals a plain AccountRecipient, even
            // when every compared value is the same.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AccountRecipient)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Account != null ? Account.GetHashCode() : 0;
                // Id is a ulong and the cast keeps only its low 32 bits; equal Ids still give
                // equal hashes, which is all hashing needs.
                hashCode = ((hashCode * 397) ^ (int)Id);
                hashCode = ((hashCode * 397) ^ (int)Source);
                hashCode = ((hashCode * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0));
                hashCode = ((hashCode * 397) ^ (Email != null ? Email.GetHashCode() : 0));
                return hashCode;
            }
        }

        /// <summary>
        /// Goes through static object.Equals, which returns true for two nulls and false for one
        /// null before calling the virtual override, so comparing with null does not throw.
        /// </summary>
        public static bool operator ==(AccountRecipient left, AccountRecipient right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AccountRecipient left, AccountRecipient right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Uses Email when the RecipientType flags include Email, otherwise DisplayName;
        /// AccountRecipientSet keys its recipients by this value.
        /// </summary>
        public string GetRecipientAddress()
        {
            if (RecipientType.HasFlag(RecipientType.Email))
            {
                return Email;
            }

            return DisplayName;
        }
    }
}
