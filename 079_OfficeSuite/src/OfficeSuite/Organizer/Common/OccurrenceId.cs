/*
 * Value type identifying an occurrence by account, item id, recurrence id and an internal id.
 * Equality and hashing use all four, but ordering ignores the account, so ids from different
 * accounts can compare as 0 yet be unequal.
 */
using OfficeSuite.Organizer.Common.Data;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Common;

public struct OccurrenceId : IComparable<OccurrenceId>, IEquatable<OccurrenceId>
{
    public OccurrenceId(Account account, ulong id, long recurrenceId)
    {
        // Ids built with the three-argument constructor get 0 here; the four-argument overload
        // runs this first and then overwrites it.
        InternalId = 0;
        Account = account;
        Id = id;
        RecurrenceId = recurrenceId;
    }

    public OccurrenceId(Account account, ulong id, long recurrenceId, long internalId)
        : this(account, id, recurrenceId)
    {
        InternalId = internalId;
    }

    public Account Account { get; }
    public ulong Id { get; }
    public long RecurrenceId { get; }

    internal long InternalId { get; }

    public override bool Equals(object? obj)
    {
        return obj is OccurrenceId other && Equals(other);
    }

    public bool Equals(OccurrenceId other)
    {
        return EqualityComparer<Account>.Default.Equals(Account, other.Account)
            && Id == other.Id
            && RecurrenceId == other.RecurrenceId
            && InternalId == other.InternalId;
    }

    public override int GetHashCode()
    {
        // Multiply-and-add hash combination; in C#'s default unchecked context, overflow wraps
        // instead of throwing.
        var hashCode = -37515297;
        // Account can be null, for example in default(OccurrenceId); the ! only silences the
        // nullable warning, and the default comparer hashes null as 0.
        hashCode = hashCode * -1521134295 + EqualityComparer<Account>.Default.GetHashCode(Account!);
        hashCode = hashCode * -1521134295 + Id.GetHashCode();
        hashCode = hashCode * -1521134295 + RecurrenceId.GetHashCode();
        hashCode = hashCode * -1521134295 + InternalId.GetHashCode();
        return hashCode;
    }

    public static bool operator ==(OccurrenceId left, OccurrenceId right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(OccurrenceId left, OccurrenceId right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Sorts by Id, then RecurrenceId, then InternalId; for example, (Id 5, Rec 2) sorts before (Id
    /// 5, Rec 3).
    /// </summary>
    public int CompareTo(OccurrenceId other)
    {
        var r1 = Id.CompareTo(other.Id);
        if (r1 != 0)
            return r1;
        var r2 = RecurrenceId.CompareTo(other.RecurrenceId);
        if (r2 != 0)
            return r2;
        var r3 = InternalId.CompareTo(other.InternalId);
        return r3;
    }
}
