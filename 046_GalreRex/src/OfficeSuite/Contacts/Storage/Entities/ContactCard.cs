namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    /// <summary>
    /// The contact's raw card text and its version string. Bit 2 is ContactId, 4 is Content and 8
    /// is Version.
    /// </summary>
    public class ContactCard : DataItem, IHasContactId
    {
        private ulong contactId;

        private string content;

        private string version;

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

        public string Content
        {
            get
            {
                this.VerifyPartialRead(4ul);
                return this.content;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(4ul);
                // String comparison here is by value with !=, so assigning an equal but separate
                // string is not a change once Content is loaded.
                if (value != this.content || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 4ul;
                    this.content = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(4ul);
                }
            }
        }

        public string Version
        {
            get
            {
                this.VerifyPartialRead(8ul);
                return this.version;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(8ul);
                if (value != this.version || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 8ul;
                    this.version = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(8ul);
                }
            }
        }

        public ContactCard()
        {
        }

        /// <summary>
        /// Fills the fields without marking them modified, for rows loaded from storage.
        /// </summary>
        internal ContactCard(ulong contactId, string content, string version)
        {
            this.contactId = contactId;
            this.content = content;
            this.version = version;
        }
    }
}
