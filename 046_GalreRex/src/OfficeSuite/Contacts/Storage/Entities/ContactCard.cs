/*
 * Holds one card row for a contact: its ContactId, its text Content and a Version string. Each
 * column is tracked through a ContactCardColumn mask. Getters call VerifyPartialRead, and setters
 * record a change when the value differs or the column was not loaded. Contact exposes a card
 * through its cardTableRef.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    public class ContactCard : DataItem, IHasContactId
    {
        private ulong contactId;

        private string content;

        private string version;

        /// <summary>
        /// Assigning ContactId here does not update any contact's cardTableRef; the two links are
        /// set separately.
        /// </summary>
        public ulong ContactId
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactCardColumn.ContactId);
                return this.contactId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactCardColumn.ContactId);
                if (value != this.contactId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactCardColumn.ContactId;
                    this.contactId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactCardColumn.ContactId);
                }
            }
        }

        /// <summary>
        /// Stored as one string with ordinal comparison, so a change of a single character marks
        /// Content modified; nothing here parses it or checks it against Version.
        /// </summary>
        public string Content
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactCardColumn.Content);
                return this.content;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactCardColumn.Content);
                if (value != this.content || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactCardColumn.Content;
                    this.content = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactCardColumn.Content);
                }
            }
        }

        /// <summary>
        /// Independent column; changing Content does not update Version.
        /// </summary>
        public string Version
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactCardColumn.Version);
                return this.version;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactCardColumn.Version);
                if (value != this.version || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactCardColumn.Version;
                    this.version = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactCardColumn.Version);
                }
            }
        }

        public ContactCard()
        {
        }

        /// <summary>
        /// Fills the three fields directly, so nothing is marked modified and OnBeforeSetterInvoked
        /// is not called.
        /// </summary>
        internal ContactCard(ulong contactId, string content, string version)
        {
            this.contactId = contactId;
            this.content = content;
            this.version = version;
        }
    }
}
