/*
 * Holds one email row for a contact: the address, a purpose string and an integer preference,
 * keyed by ContactId. Each column is tracked through a ContactEmailColumn mask; getters call
 * VerifyPartialRead, and setters mark a column when the value changes or the column was not
 * loaded. Contact keeps these rows in its Emails collection and clones each one in
 * ICacheItem.Clone.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    public class ContactEmail : DataItem, IHasContactId
    {
        private ulong contactId;
        /// <summary>
        /// Raw address text; nothing here checks its format.
        /// </summary>
        private string email;
        private string purpose;
        private int preference;

        public ulong ContactId
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactEmailColumn.ContactId);
                return this.contactId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactEmailColumn.ContactId);
                if (value != this.contactId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactEmailColumn.ContactId;
                    this.contactId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactEmailColumn.ContactId);
                }
            }
        }

        /// <summary>
        /// Ordinal comparison, so "A@x" and "a@x" count as different and the change is recorded.
        /// </summary>
        public string Email
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactEmailColumn.Email);
                return this.email;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactEmailColumn.Email);
                if (value != this.email || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactEmailColumn.Email;
                    this.email = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactEmailColumn.Email);
                }
            }
        }

        /// <summary>
        /// Free-form text with no allowed set enforced here.
        /// </summary>
        public string Purpose
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactEmailColumn.Purpose);
                return this.purpose;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactEmailColumn.Purpose);
                if (value != this.purpose || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactEmailColumn.Purpose;
                    this.purpose = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactEmailColumn.Purpose);
                }
            }
        }

        /// <summary>
        /// No range or uniqueness check here, so several emails of one contact can hold the same
        /// preference.
        /// </summary>
        public int Preference
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactEmailColumn.Preference);
                return this.preference;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactEmailColumn.Preference);
                if (value != this.preference || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactEmailColumn.Preference;
                    this.preference = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactEmailColumn.Preference);
                }
            }
        }

        public ContactEmail()
        {
        }

        /// <summary>
        /// Assigns all four columns directly, bypassing the setters, so the new row reports no
        /// pending changes.
        /// </summary>
        internal ContactEmail(ulong contactId, string email, string purpose, int preference)
        {
            this.contactId = contactId;
            this.email = email;
            this.purpose = purpose;
            this.preference = preference;
        }
    }
}
