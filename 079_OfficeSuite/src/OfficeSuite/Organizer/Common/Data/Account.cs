/*
 * Identifies an account by its integer Id: equality, hashing and ordering all use Id alone, so two
 * instances with the same Id but different Guid values count as equal and sort together.
 */
using System;

namespace OfficeSuite.Organizer.Common.Data
{
    public class Account : IEquatable<Account>, IComparable<Account>, IComparable
    {
        public Account(int id, string guid)
        {
            Id = id;
            Guid = guid;
        }

        public int Id { get; }
        public string Guid { get; }

        public override bool Equals(object obj)
        {
            return Equals(obj as Account);
        }

        public bool Equals(Account obj)
        {
            //also if obj is null -> return false
            return obj != null && this is not null && obj.Id == Id;
        }

        /// <summary>
        /// Checks for null on both sides before calling Equals, so two nulls are equal and a single
        /// null is unequal.
        /// </summary>
        public static bool operator ==(Account left, Account right)
        {
            if (left is not null && right is not null)
                return left.Equals(right);

            if (left is null && right is null)
                return true;

            return false;
        }

        public static bool operator !=(Account left, Account right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Sorts ascending by Id; other must not be null, because its Id is read directly.
        /// </summary>
        public int CompareTo(Account other)
        {
            return Id.CompareTo(other.Id);
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is not an Account.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((Account)obj);
        }
    }
}
