namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    /// <summary>
    /// A single custom extension string owned by a contact. Bit 2 is ContactId and bit 4 is
    /// CustomExtension.
    /// </summary>
    public class ContactCustomExtension : DataItem, IHasContactId
    {
        private ulong contactId;

        private string customExtension;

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

        public string CustomExtension
        {
            get
            {
                this.VerifyPartialRead(4ul);
                return this.customExtension;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(4ul);
                // A null value on a loaded row that already holds null is ignored. The same null
                // on an unloaded row is recorded as a change.
                if (value != this.customExtension || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 4ul;
                    this.customExtension = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(4ul);
                }
            }
        }

        public ContactCustomExtension()
        {
        }

        /// <summary>
        /// Fills the fields without setting any modification bits.
        /// </summary>
        internal ContactCustomExtension(ulong contactId, string customExtension)
        {
            this.contactId = contactId;
            this.customExtension = customExtension;
        }
    }
}
