using OfficeSuite.Storage.Data;
using System;

namespace OfficeSuite.Organizer.Storage.Entities
{
    /// <summary>
    /// Provides base account class implementation.
    /// </summary>
    public class Account : BaseDbEntity, IEquatable<Account>
    {
        /// <summary>
        /// Returns the account unique ID.
        /// </summary>
        public string Guid
        {
            // Not part of equality or the hash, so changing it never moves an account within a
            // hashed collection.
            get;
            set;
        }

        /// <summary>
        /// Checks if the current object is equal to another.
        /// </summary>
        /// <param name="obj">The object to check the current object against.</param>
        /// <returns>True if the current object is equal to another object; otherwise false.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Account);
        }

        /// <summary>
        /// Checks if the current object is equal to another.
        /// </summary>
        /// <param name="obj">The object to check the current object against.</param>
        /// <returns>True if the current object is equal to another object; otherwise false.</returns>
        public bool Equals(Account obj)
        {
            // Equality rests on Id alone; Guid is not compared, so two accounts with different
            // Guids but the same Id count as equal.
            return obj != null && this != null && obj.Id == this.Id;
        }

        /// <summary>
        /// Checks if the the current object is equal to a second one.
        /// </summary>
        /// <param name="obj1">The first object to check.</param>
        /// <param name="obj2">The second object to check.</param>
        /// <returns>True if the whole conditions are met.</returns>
        public static bool operator ==(Account obj1, Account obj2)
        {
            // The operands are tested with "is not null" rather than "!=", because "!=" would call
            // this operator again and recurse without end.
            if (obj1 is not null && obj2 is not null)
                return obj1.Equals(obj2);

            // Two null references count as equal; a null and a non-null never do.
            if (obj1 is null && obj2 is null)
                return true;

            return false;
        }

        /// <summary>
        /// Checks if the the current object is NOT equal to a second one.
        /// </summary>
        /// <param name="obj1">The first object to check.</param>
        /// <param name="obj2">The second object to check.</param>
        /// <returns>True if the whole conditions are met.</returns>
        public static bool operator !=(Account obj1, Account obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Computes and returns the hash code of the current instance.
        /// </summary>
        /// <returns>The hash code of the current instance.</returns>
        public override int GetHashCode()
        {
            // The hash must come from Id, the same field Equals compares, so that equal accounts
            // land in the same bucket of a dictionary or set.
            return Id.GetHashCode();
        }
    }
}
