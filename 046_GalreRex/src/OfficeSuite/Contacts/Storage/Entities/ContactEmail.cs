namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    /// <summary>
    /// One e-mail address of a contact. Bit 2 is ContactId, 4 is Email, 8 is Purpose and 16 is
    /// Preference.
    /// </summary>
    public class ContactEmail : DataItem, IHasContactId
    {
        private ulong contactId;
        private string email;
        private string purpose;
        private int preference;

        public ulong ContactId
        {
            get
            {
                this.VerifyPartialRead(2ul);
                return this.contactId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(2ul);
                if (value != this.contactId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 2ul;
                    this.contactId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(2ul);
                }
            }
        }

        public string Email
        {
            get
            {
                this.VerifyPartialRead(4ul);
                return this.email;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(4ul);
                if (value != this.email || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 4ul;
                    this.email = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(4ul);
                }
            }
        }

        public string Purpose
        {
            get
            {
                this.VerifyPartialRead(8ul);
                return this.purpose;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(8ul);
                if (value != this.purpose || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 8ul;
                    this.purpose = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(8ul);
                }
            }
        }

        public int Preference
        {
            get
            {
                this.VerifyPartialRead(16ul);
                return this.preference;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(16ul);
                // Preference is only flagged when it differs or was never loaded. Rewriting the
                // same rank on a loaded row leaves the row unmodified.
                if (value != this.preference || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 16ul;
                    this.preference = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(16ul);
                }
            }
        }

        public ContactEmail()
        {
        }

        /// <summary>
        /// Loaded rows come through here, so the new email starts with no modification bits set.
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
