/*
 * Holds an immutable account and password pair with value equality.
 */
using System;

namespace MiraLor.Automation
{
    public class AutomationUserProfile
    {
        public string Account { get; }
        public string Password { get; }

        /// <summary>
        /// Builds a new instance on each access, but every instance compares equal to the others by
        /// value.
        /// </summary>
        public static AutomationUserProfile Empty => new AutomationUserProfile(string.Empty, string.Empty);

        public AutomationUserProfile(string account, string password)
        {
            // Null is rejected, but empty strings are allowed, which is how Empty is built.
            Account = account ?? throw new ArgumentNullException(nameof(account));
            Password = password ?? throw new ArgumentNullException(nameof(password));
        }

        #region Equality

        public bool Equals(AutomationUserProfile other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Account == other.Account && Password == other.Password;
        }

        public override bool Equals(object obj) => Equals(obj as AutomationUserProfile);

        public override int GetHashCode() => HashCode.Combine(Account, Password);

        /// <summary>
        /// Calls the static object.Equals, so two nulls compare equal and a single null compares
        /// unequal before the typed Equals runs.
        /// </summary>
        public static bool operator ==(AutomationUserProfile left, AutomationUserProfile right) => Equals(left, right);

        public static bool operator !=(AutomationUserProfile left, AutomationUserProfile right) => !Equals(left, right);

        #endregion
    }
}
