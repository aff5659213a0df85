/*
 * Holds one custom extension string for a contact, keyed by ContactId and tracked per column
 * through ContactCustomExtensionColumn masks. It uses the same getter check and setter change rule
 * as the other contact rows. Contact keeps these rows in its CustomExtensions collection.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    public class ContactCustomExtension : DataItem, IHasContactId
    {
        private ulong contactId;

        private string customExtension;

        public ulong ContactId
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactCustomExtensionColumn.ContactId);
                return this.contactId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactCustomExtensionColumn.ContactId);
                if (value != this.contactId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactCustomExtensionColumn.ContactId;
                    this.contactId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactCustomExtensionColumn.ContactId);
                }
            }
        }

        /// <summary>
        /// Opaque string; nothing here parses or validates it. Setting an equal string on a loaded
        /// row records nothing.
        /// </summary>
        public string CustomExtension
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactCustomExtensionColumn.CustomExtension);
                return this.customExtension;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactCustomExtensionColumn.CustomExtension);
                if (value != this.customExtension || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactCustomExtensionColumn.CustomExtension;
                    this.customExtension = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactCustomExtensionColumn.CustomExtension);
                }
            }
        }

        public ContactCustomExtension()
        {
        }

        /// <summary>
        /// Direct field assignment: the new row has no modification bits set from this call.
        /// </summary>
        internal ContactCustomExtension(ulong contactId, string customExtension)
        {
            this.contactId = contactId;
            this.customExtension = customExtension;
        }
    }
}
