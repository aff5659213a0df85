/*
 * Pairs an account with a message id as an immutable value whose equality and hash code combine
 * both parts, so instances built from the same account and id match as dictionary keys or set
 * members.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Core
{
    public class AccountMessage
    {
        public AccountMessage(Account account, int messageId)
        {
            Account = account;
            MessageId = messageId;
        }

        public Account Account { get; }
        public int MessageId { get; }

        protected bool Equals(AccountMessage other)
        {
            return Equals(Account, other.Account) && MessageId == other.MessageId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The class is not sealed, so this exact type check makes a derived instance unequal
            // to a base instance even when account and id match.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AccountMessage)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The account hash is scaled by 397 before the XOR with the id, a null account
                // counts as 0, and unchecked lets the product wrap.
                return ((Account != null ? Account.GetHashCode() : 0) * 397) ^ MessageId;
            }
        }

        public static bool operator ==(AccountMessage left, AccountMessage right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AccountMessage left, AccountMessage right)
        {
            return !Equals(left, right);
        }
    }
}
