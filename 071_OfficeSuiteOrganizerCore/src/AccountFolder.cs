/*
 * Names a folder inside an account by pairing the account with a numeric folder id. Equality is by
 * value, so two instances with an equal account and the same id compare equal, hash alike and
 * match under == and !=.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core
{
	public sealed class AccountFolder
	{
		public AccountFolder(Account account, ulong folderId)
		{
			Account = account;
			FolderId = folderId;
		}

		public Account Account { get; }

		public ulong FolderId { get; }

		private bool Equals(AccountFolder other)
		{
			return Equals(Account, other.Account) && FolderId == other.FolderId;
		}

		public override bool Equals(object obj)
		{
			if (obj is null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((AccountFolder) obj);
		}

		public override int GetHashCode()
		{
			// Multiplying the account hash by 397 before the XOR mixes both parts. The int cast
			// keeps only the low 32 bits of FolderId in the default unchecked context, which can
			// cause collisions but never false equality.
			return ((Account != null ? Account.GetHashCode() : 0) * 397) ^ (int) FolderId;
		}

		public static bool operator ==(AccountFolder left, AccountFolder right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(AccountFolder left, AccountFolder right)
		{
			return !Equals(left, right);
		}
	}
}
