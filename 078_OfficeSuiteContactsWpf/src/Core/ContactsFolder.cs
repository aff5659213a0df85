namespace OfficeSuite.Contacts.Wpf.Core
{
    using JetBrains.Annotations;

    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Wpf.Core;

    /// <summary>
    /// The sort item that points to one folder dedicated to contacts.
    /// Each contact can be in only one contact folder.
    /// NOTE: <see cref="ContactsFolder"/> won't ever write into database it will only point to already present folder.
    /// </summary>
    public class ContactsFolder : AccountSortItem
    {
        #region Constructors

        /// <inheritdoc cref="ContactsFolder"/>>
        public ContactsFolder([NotNull] Account account, ulong folderId, bool isAccountRoot)
            : base(account)
        {
            FolderId = folderId;
            IsAccountRoot = isAccountRoot;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets an existing Contact folder id in back-end that this instance is wrapping.
        /// </summary>
        public ulong FolderId { get; }

        /// <summary>
        /// Gets a value indicating whether the folder is an account contact root folder.
        /// </summary>
        public bool IsAccountRoot { get; }

        /// <summary>
        /// Compares the account and the folder id of two folders.
        /// </summary>
        protected bool Equals(ContactsFolder other)
        {
            // IsAccountRoot is left out, so two instances that differ only in that flag compare
            // equal and hash the same.
            return Equals(Account, other.Account) && FolderId == other.FolderId;
        }

        /// <inheritdoc />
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

            // An exact type match is required, so a subclass instance never equals a plain
            // ContactsFolder with the same account and id.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ContactsFolder)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // The unchecked cast keeps only the low 32 bits of the id, so 0x1_0000_0005 and 5
                // hash alike with the same account; Equals still tells them apart.
                return ((Account != null ? Account.GetHashCode() : 0) * 397) ^ (int)FolderId;
            }
        }

        /// <summary>
        /// The static object.Equals handles null on either side before calling the override.
        /// </summary>
        public static bool operator ==(ContactsFolder left, ContactsFolder right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ContactsFolder left, ContactsFolder right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
