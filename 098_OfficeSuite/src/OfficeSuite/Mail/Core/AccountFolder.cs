/*
 * Pairs an account with a folder id as an immutable value whose equality and hash code combine
 * both parts, so two instances built from the same account and the same id match as dictionary
 * keys or set members.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Core
{
    public sealed class AccountFolder
    {
        public AccountFolder(Account account, int folderId)
        {
            Account = account;
            FolderId = folderId;
        }

        public Account Account { get; }

        public int FolderId { get; }

        private bool Equals(AccountFolder other)
        {
            return Equals(Account, other.Account) && FolderId == other.FolderId;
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AccountFolder)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The account hash is multiplied by 397 before the XOR so the account and folder
                // parts spread differently, a null account counts as 0, and unchecked lets the
                // product wrap instead of throwing.
                return ((Account != null ? Account.GetHashCode() : 0) * 397) ^ FolderId;
            }
        }

        public static bool operator ==(AccountFolder left, AccountFolder right)
        {
            // With two arguments this resolves to the static object.Equals, which handles null on
            // either side before calling the override, so == never throws on null operands.
            return Equals(left, right);
        }

        public static bool operator !=(AccountFolder left, AccountFolder right)
        {
            return !Equals(left, right);
        }
    }
}
