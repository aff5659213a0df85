/*
 * Holds one postal address row tied to a contact through ContactId, using the same per-column
 * tracking as Contact but with ContactAddressColumn masks. Getters call VerifyPartialRead before
 * returning a field. Setters call OnBeforeSetterInvoked, record a change in modificationBits when
 * the value differs or the column was not loaded, and clear that column's partial-read flag on the
 * first write. The public constructor leaves every field at its default. The internal one fills
 * all columns directly without marking any of them modified.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;

    /// <summary>
    /// The link to the parent is just the ContactId value; nothing here checks that a contact with
    /// that id exists.
    /// </summary>
    public class ContactAddress : DataItem, IHasContactId
    {
        /// <summary>
        /// Parent contact key; it stays 0 until set by the internal constructor or the ContactId
        /// setter.
        /// </summary>
        private ulong contactId;

        private string mailingName;

        private string street;

        private string city;

        private string county;

        private string country;

        private string zip;

        private string purpose;

        private string extendedAddress;

        /// <summary>
        /// Field name keeps the odd casing of the GEO property.
        /// </summary>
        private string gEO;

        /// <summary>
        /// Integer with no range enforced here; negative values are stored as given.
        /// </summary>
        private int preference;

        /// <summary>
        /// Reassigning ContactId updates only this row's field and mask; no contact's Addresses
        /// collection is changed here.
        /// </summary>
        public ulong ContactId
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.ContactId);
                return this.contactId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                // Loaded state is captured before the write, because clearing the partial-read
                // flag afterwards would hide that the column started out unloaded.
                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.ContactId);
                // Without the not-loaded condition, a value that happened to equal the field's
                // default would be dropped. Example: ContactId is not loaded and contactId is 0,
                // so assigning 0 still marks the column and clears its flag.
                if (value != this.contactId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.ContactId;
                    this.contactId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.ContactId);
                }
            }
        }

        /// <summary>
        /// Tracked under its own MailingName mask and compared ordinally like the other string
        /// columns.
        /// </summary>
        public string MailingName
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.MailingName);
                return this.mailingName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.MailingName);
                if (value != this.mailingName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.MailingName;
                    this.mailingName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.MailingName);
                }
            }
        }

        /// <summary>
        /// One string for the street; nothing here splits it into house number and street name.
        /// </summary>
        public string Street
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.Street);
                return this.street;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.Street);
                if (value != this.street || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.Street;
                    this.street = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.Street);
                }
            }
        }

        public string City
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.City);
                return this.city;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                // Example: a loaded address with city "X" assigned "X" again changes nothing after
                // OnBeforeSetterInvoked. Assigning "x" marks City, because string comparison is
                // case-sensitive.
                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.City);
                if (value != this.city || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.City;
                    this.city = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.City);
                }
            }
        }

        /// <summary>
        /// County and Country are separate columns; nothing here validates them or derives one from
        /// the other.
        /// </summary>
        public string County
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.County);
                return this.county;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.County);
                if (value != this.county || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.County;
                    this.county = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.County);
                }
            }
        }

        public string Country
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.Country);
                return this.country;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.Country);
                if (value != this.country || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.Country;
                    this.country = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.Country);
                }
            }
        }

        /// <summary>
        /// Kept as a string, so leading zeros survive; ordinal comparison means "1234" and "01234"
        /// count as different values.
        /// </summary>
        public string Zip
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.Zip);
                return this.zip;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.Zip);
                if (value != this.zip || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.Zip;
                    this.zip = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.Zip);
                }
            }
        }

        /// <summary>
        /// Free-form text; no set of allowed values is enforced here.
        /// </summary>
        public string Purpose
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.Purpose);
                return this.purpose;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.Purpose);
                if (value != this.purpose || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.Purpose;
                    this.purpose = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.Purpose);
                }
            }
        }

        /// <summary>
        /// Stored and tracked on its own, apart from Street.
        /// </summary>
        public string ExtendedAddress
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.ExtendedAddress);
                return this.extendedAddress;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.ExtendedAddress);
                if (value != this.extendedAddress || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.ExtendedAddress;
                    this.extendedAddress = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.ExtendedAddress);
                }
            }
        }

        /// <summary>
        /// One string; coordinates are neither parsed nor range-checked here.
        /// </summary>
        public string GEO
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.GEO);
                return this.gEO;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.GEO);
                if (value != this.gEO || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.GEO;
                    this.gEO = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.GEO);
                }
            }
        }

        /// <summary>
        /// The int != comparison means any numeric change, including to a negative value, marks the
        /// Preference column.
        /// </summary>
        public int Preference
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactAddressColumn.Preference);
                return this.preference;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactAddressColumn.Preference);
                if (value != this.preference || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactAddressColumn.Preference;
                    this.preference = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactAddressColumn.Preference);
                }
            }
        }

        /// <summary>
        /// Leaves all fields at their defaults: null strings, and 0 for ContactId and Preference.
        /// </summary>
        public ContactAddress()
        {
        }

        /// <summary>
        /// Assigns every column directly without OnBeforeSetterInvoked or modification bits, so the
        /// new instance reports no pending changes from this call.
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
