/*
 * Identifies a list item by account, numeric id and type. Equality uses all three fields, and
 * ordering sorts by id, then type, then account. The two-argument constructor sets the type to 0.
 */
using System;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.Data;

public class ListItemId(Account account, int id, int type) : IHasAccount, IHasId, IComparable<ListItemId>,
    IComparable
{
    public ListItemId(Account account, int id) : this(account, id, 0)
    {
    }

    public Account Account { get; } = account;

    public int Id { get; } = id;

    public int Type { get; } = type;

    public override string ToString()
    {
        // Type is left out of the text, so two ids that differ only in type print the same.
        return $"AccountId:{Account.Id}, Id:{Id}";
    }

    protected bool Equals(ListItemId other)
    {
        return Equals(Account, other.Account) && Id == other.Id && Type == other.Type;
    }

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The exact runtime type check means a derived instance never equals a base instance, even
        // when the fields match.
        if (obj.GetType() != GetType()) return false;
        return Equals((ListItemId)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Hash mixing: the prime 397 multiplier spreads the fields apart, and unchecked lets
            // overflow wrap instead of throwing; a null account contributes 0.
            var hashCode = Account != null ? Account.GetHashCode() : 0;
            hashCode = (hashCode * 397) ^ Id;
            hashCode = (hashCode * 397) ^ Type;
            return hashCode;
        }
    }

    public static bool operator ==(ListItemId left, ListItemId right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(ListItemId left, ListItemId right)
    {
        return !Equals(left, right);
    }

    public int CompareTo(ListItemId other)
    {
        var compareResult = Id.CompareTo(other.Id);

        if (compareResult != 0)
        {
            return compareResult;
        }

        compareResult = Type.CompareTo(other.Type);

        if (compareResult != 0)
        {
            return compareResult;
        }

        // Account is compared only when id and type are equal.
        return Account.CompareTo(other.Account);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((ListItemId)obj);
    }
}
