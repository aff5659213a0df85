namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    /// <summary>
    /// One postal address of a contact, linked through ContactId. Bits run from 2 for ContactId to
    /// 2048 for Preference. Bit 1 is never used here, in the same way as in the other entities.
    /// </summary>
    public class ContactAddress : DataItem, IHasContactId
    {
        private ulong contactId;

        private string mailingName;

        private string street;

        private string city;

        private string county;

        private string country;

        private string zip;

        private string purpose;

        private string extendedAddress;

        private string gEO;

        /// <summary>
        /// Compared by value in its setter. A value of 0 set on a loaded row is a no-op unless the
        /// stored value differs.
        /// </summary>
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
                // The address is written and flagged when it was not loaded yet, even if it
                // matches the field, so the link to the contact can be established on a partly
                // read row.
                if (value != this.contactId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 2ul;
                    this.contactId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(2ul);
                }
            }
        }

        public string MailingName
        {
            get
            {
                this.VerifyPartialRead(4ul);
                return this.mailingName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(4ul);
                if (value != this.mailingName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 4ul;
                    this.mailingName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(4ul);
                }
            }
        }

        public string Street
        {
            get
            {
                this.VerifyPartialRead(8ul);
                return this.street;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(8ul);
                if (value != this.street || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 8ul;
                    this.street = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(8ul);
                }
            }
        }

        public string City
        {
            get
            {
                this.VerifyPartialRead(16ul);
                return this.city;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(16ul);
                if (value != this.city || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 16ul;
                    this.city = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(16ul);
                }
            }
        }

        public string County
        {
            get
            {
                this.VerifyPartialRead(32ul);
                return this.county;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(32ul);
                if (value != this.county || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 32ul;
                    this.county = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(32ul);
                }
            }
        }

        public string Country
        {
            get
            {
                this.VerifyPartialRead(64ul);
                return this.country;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(64ul);
                if (value != this.country || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 64ul;
                    this.country = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(64ul);
                }
            }
        }

        public string Zip
        {
            get
            {
                this.VerifyPartialRead(128ul);
                return this.zip;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(128ul);
                if (value != this.zip || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 128ul;
                    this.zip = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(128ul);
                }
            }
        }

        public string Purpose
        {
            get
            {
                this.VerifyPartialRead(256ul);
                return this.purpose;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(256ul);
                if (value != this.purpose || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 256ul;
                    this.purpose = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(256ul);
                }
            }
        }

        public string ExtendedAddress
        {
            get
            {
                this.VerifyPartialRead(512ul);
                return this.extendedAddress;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(512ul);
                if (value != this.extendedAddress || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 512ul;
                    this.extendedAddress = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(512ul);
                }
            }
        }

        public string GEO
        {
            get
            {
                this.VerifyPartialRead(1024ul);
                return this.gEO;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(1024ul);
                if (value != this.gEO || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 1024ul;
                    this.gEO = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(1024ul);
                }
            }
        }

        public int Preference
        {
            get
            {
                this.VerifyPartialRead(2048ul);
                return this.preference;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(2048ul);
                if (value != this.preference || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 2048ul;
                    this.preference = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(2048ul);
                }
            }
        }

        /// <summary>
        /// Tracking starts from the DataItem base state. Setting each property marks its bit.
        /// </summary>
        public ContactAddress()
        {
        }

        /// <summary>
        /// Used for rows read from storage. The fields are filled without setting any modification
        /// bits.
        /// </summary>
        internal ContactAddress(ulong contactId, string mailingName, string street, string city, string county, string country, string zip, string purpose, string extendedAddress, string gEO, int preference)
        {
            this.contactId = contactId;
            this.mailingName = mailingName;
            this.street = street;
            this.city = city;
            this.county = county;
            this.country = country;
            this.zip = zip;
            this.purpose = purpose;
            this.extendedAddress = extendedAddress;
            this.gEO = gEO;
            this.preference = preference;
        }
    }
}
