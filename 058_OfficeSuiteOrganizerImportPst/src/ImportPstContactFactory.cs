/*
 * Turns a contact read from a PST file through XstReader into the organizer's Contact entity.
 * Create copies the name and organization fields directly, converts the gender and sensitivity
 * enums, and skips dates left at their default value. It then calls one helper per collection, and
 * each helper appends emails, phones, addresses, instant messengers or URLs, skipping null or
 * empty source values. For emails, phones and addresses, the entry added while its collection is
 * still empty gets Preference 1 and every later one gets 0, so the order of calls inside a helper
 * decides which entry is preferred.
 */
using System;

using XstReader;

using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser.Types;
using OfficeSuite.Organizer.Data;
using System.Linq;

namespace OfficeSuite.Organizer.Import.Pst
{
    /// <summary>
    /// Holds no state and its constructor does nothing, so one instance can convert any number of
    /// contacts.
    /// </summary>
    class ImportPstContactFactory : IImportPstContactFactory
    {
        public ImportPstContactFactory()
        {
        }

        /// <summary>
        /// Builds a new Contact on each call and never changes pstContact, so calling it twice
        /// gives two separate entities.
        /// </summary>
        public Contact Create(PstContact pstContact)
        {
            Contact domainContact = new Contact();

            domainContact.Type = Kind.Contact;
            // Uses the Ext mapping below, which sends Normal and any unlisted sensitivity to
            // ClassificationType.None.
            domainContact.Class = pstContact.Sensitivity.ToClassificationType();
            domainContact.FirstName = pstContact.GivenName;
            domainContact.MiddleName = pstContact.MiddleName;
            domainContact.LastName = pstContact.Surname;
            // DisplayName becomes an empty string when the source is null, but the other name
            // fields are copied unchanged and may stay null.
            domainContact.DisplayName = pstContact.DisplayName ?? string.Empty;
            #region gender

            // Unspecified and Male are handled in this chain and Female in its own check below. A
            // Gender value outside these three is never assigned, so the Contact keeps its default
            // gender.
            if (pstContact.Gender == XstReader.Gender.Unspecified)
            {
                domainContact.Gender = OfficeSuite.Contacts.VCardParser.Types.Gender.Unspecified;
            }
            else if (pstContact.Gender == XstReader.Gender.Male)
            {
                domainContact.Gender = OfficeSuite.Contacts.VCardParser.Types.Gender.Male;
            }

            if (pstContact.Gender == XstReader.Gender.Female)
            {
                domainContact.Gender = OfficeSuite.Contacts.VCardParser.Types.Gender.Female;
            }

            #endregion
            domainContact.NickName = pstContact.Nickname;
            domainContact.Organization = pstContact.CompanyName;
            domainContact.Prefix = pstContact.DisplayNamePrefix;
            domainContact.Suffix = pstContact.Generation;
            domainContact.Title = pstContact.Title;
            domainContact.Department = pstContact.DepartmentName;

            // A DateTime equal to default(DateTime) is treated as "not set", so the Contact's
            // Birthday keeps its own default instead of a year-one date.
            if (pstContact.Birthday != default(DateTime))
            {
                domainContact.Birthday = pstContact.Birthday;
            }

            if (pstContact.WeddingAnniversary != default(DateTime))
            {
                domainContact.Anniversary = pstContact.WeddingAnniversary;
            }

            domainContact.Comment = pstContact.Body;

            if (pstContact.Categories != null)
            {
                // Null and empty category names are removed before the list is turned into one
                // string through SerializableCollection. If Categories is null, the Contact's
                // Categories is not assigned at all.
                domainContact.Categories = new SerializableCollection<string>(pstContact.Categories.Where(x => !string.IsNullOrEmpty(x))).ToString();
            }

            // Each helper writes to a different collection, so their order here does not change
            // which entry is preferred within a collection.
            AddEmailAddresses(domainContact, pstContact);
            AddTelephones(domainContact, pstContact);
            AddAddresses(domainContact, pstContact);
            AddInstantMessengers(domainContact, pstContact);
            AddUrls(domainContact, pstContact);
            AddImage(domainContact, pstContact);

            return domainContact;
        }

        #region Add properties

        private void AddEmailAddresses(Contact contact, PstContact pstContact)
        {
            // The first non-empty address in this order becomes preferred. For example, with
            // Email1 empty and Email2 and Email3 set, EMAIL_2 gets Preference 1 and EMAIL_3 gets
            // 0.
            AddEmailAddressIfNotNull(contact, pstContact.Email1Address, "EMAIL_1");
            AddEmailAddressIfNotNull(contact, pstContact.Email2Address, "EMAIL_2");
            AddEmailAddressIfNotNull(contact, pstContact.Email3Address, "EMAIL_3");
        }

        /// <summary>
        /// Purpose is stored as the given slot tag. Preference is 1 only when Emails has no entries
        /// at the moment of the call.
        /// </summary>
        private void AddEmailAddressIfNotNull(Contact contact, string emailAddress, string purpose)
        {
            if (!string.IsNullOrEmpty(emailAddress))
            {
                var contactEmail = new ContactEmail()
                {
                    Email = emailAddress,
                    Preference = contact.Emails.Count == 0 ? 1 : 0,
                    Purpose = purpose
                };

                contact.Emails.Add(contactEmail);
            }
        }

        private void AddTelephones(Contact contact, PstContact pstContact)
        {
            // The cell phone is tried first, so it is preferred when present. Without it, a set
            // BusinessPhone becomes the preferred WORK_1 entry, and so on down the list.
            AddTelephoneIfNotNull(contact, pstContact.CellularPhone, "CELL_1");
            AddTelephoneIfNotNull(contact, pstContact.BusinessPhone, "WORK_1");
            AddTelephoneIfNotNull(contact, pstContact.BusinessPhone2, "WORK_2");
            AddTelephoneIfNotNull(contact, pstContact.HomePhone, "HOME_1");
            AddTelephoneIfNotNull(contact, pstContact.HomePhone2, "HOME_2");
            AddTelephoneIfNotNull(contact, pstContact.AssistentPhone, "ASSISTANT_1");
            AddTelephoneIfNotNull(contact, pstContact.BusinessFax, "FAXWORK_1");
            AddTelephoneIfNotNull(contact, pstContact.CallbackPhone, "CALLBACK_1");
            AddTelephoneIfNotNull(contact, pstContact.CarPhone, "CAR_1");
            AddTelephoneIfNotNull(contact, pstContact.CompanyMainPhone, "COMPANY_1");
            AddTelephoneIfNotNull(contact, pstContact.HomeFax, "FAXHOME_1");
            AddTelephoneIfNotNull(contact, pstContact.Isdn, "ISDN_1");
            AddTelephoneIfNotNull(contact, pstContact.PrimaryFax, "FAXOTHER_1");
            // OtherPhone is tagged OTHER_2 and PrimaryPhone OTHER_1, even though OtherPhone is
            // added earlier in this sequence.
            AddTelephoneIfNotNull(contact, pstContact.OtherPhone, "OTHER_2");
            AddTelephoneIfNotNull(contact, pstContact.Pager, "PAGER_1");
            AddTelephoneIfNotNull(contact, pstContact.PrimaryPhone, "OTHER_1");
            AddTelephoneIfNotNull(contact, pstContact.RadioPhone, "RADIO_1");
            AddTelephoneIfNotNull(contact, pstContact.Telex, "TELEX_1");
            AddTelephoneIfNotNull(contact, pstContact.TtyTddPhone, "TTYTDD_1");
        }

        /// <summary>
        /// Works the same way as the email helper: empty numbers are skipped, and Preference is 1
        /// only for the entry added while Telephones is empty.
        /// </summary>
        private void AddTelephoneIfNotNull(Contact contact, string phoneText, string purpose)
        {
            if (!string.IsNullOrEmpty(phoneText))
            {
                var contactPhone = new ContactTelephone()
                {
                    Telephone = phoneText,
                    Preference = contact.Telephones.Count == 0 ? 1 : 0,
                    Purpose = purpose
                };

                contact.Telephones.Add(contactPhone);
            }
        }

        /// <summary>
        /// Home is tried before Business and Other, so a home address, when present, is the
        /// preferred one.
        /// </summary>
        private void AddAddresses(Contact contact, PstContact pstContact)
        {
            AddAddressIfNotNull(contact, pstContact.HomeAddress, pstContact.HomeAddressStreet, pstContact.HomeAddressCity, pstContact.HomeAddressState, pstContact.HomeAddressCountry, pstContact.HomeAddressPostalCode, "HOME_1");
            AddAddressIfNotNull(contact, pstContact.BusinessAddress, pstContact.BusinessAddressStreet, pstContact.BusinessAddressCity, pstContact.BusinessAddressState, pstContact.BusinessAddressCountry, pstContact.BusinessAddressPostalCode, "WORK_1");
            AddAddressIfNotNull(contact, pstContact.OtherAddress, pstContact.OtherAddressStreet, pstContact.OtherAddressCity, pstContact.OtherAddressState, pstContact.OtherAddressCountry, pstContact.OtherAddressPostalCode, "OTHER_1");
        }

        private void AddAddressIfNotNull(Contact contact, string address, string street, string city, string state, string country, string postalCode, string purpose)
        {
            // Only the full address string decides whether an entry is made. If it is empty, the
            // street, city, state and postal code are dropped even when they hold values. Street
            // and County fall back to empty strings, while Country, Zip and City may stay null.
            // The state value is stored in County.
            if (!string.IsNullOrEmpty(address))
            {
                var contactAddress = new ContactAddress()
                {
                    Country = country,
                    Street = street ?? string.Empty,
                    Preference = contact.Addresses.Count == 0 ? 1 : 0,
                    Zip = postalCode,
                    County = state ?? string.Empty,
                    City = city,
                    MailingName = string.Empty,
                    Purpose = purpose,
                    ExtendedAddress = string.Empty
                };

                contact.Addresses.Add(contactAddress);
            }
        }

        private void AddInstantMessengers(Contact contact, PstContact pstContact)
        {
            if (!string.IsNullOrEmpty(pstContact.InstantMessengerAddress))
            {
                // Percent-encoded sequences are decoded before storing, so a source value such as
                // "user%40host" is saved as "user@host".
                var contactInstantMessanger = new ContactInstantMessenger()
                {
                    Uin = Uri.UnescapeDataString(pstContact.InstantMessengerAddress),
                    Purpose = "IM_1"
                };

                contact.InstantMessengers.Add(contactInstantMessanger);
            }
        }

        private void AddUrls(Contact contact, PstContact pstContact)
        {
            // URL entries get no Preference. The personal page is tagged URL_1 and the business
            // page URL_2, regardless of whether the other one exists.
            if (!string.IsNullOrEmpty(pstContact.PersonalHomePage))
            {
                var contactUrl = new ContactUrl()
                {
                    Url = pstContact.PersonalHomePage,
                    Purpose = "URL_1"
                };

                contact.Urls.Add(contactUrl);
            }

            if (!string.IsNullOrEmpty(pstContact.BusinessHomePage))
            {
                var contactUrl = new ContactUrl()
                {
                    Url = pstContact.BusinessHomePage,
                    Purpose = "URL_2"
                };

                contact.Urls.Add(contactUrl);
            }
        }

        private void AddImage(Contact contact, PstContact pstContact)
        {
        }

        #endregion Add properties
    }

    public static class Ext
    {
        /// <summary>
        /// Maps each of the four PST sensitivity levels to a ClassificationType, and any other
        /// value falls through to None, the same result as Normal.
        /// </summary>
        public static ClassificationType ToClassificationType(this Sensitivity sensitivity)
        {
            switch (sensitivity)
            {
                case Sensitivity.Normal:
                    return ClassificationType.None;
                case Sensitivity.Personal:
                    // Personal maps to Public, not to Private.
                    return ClassificationType.Public;
                case Sensitivity.Private:
                    return ClassificationType.Private;
                case Sensitivity.Confidential:
                    return ClassificationType.Confidential;
                default:
                    return ClassificationType.None;
            }
        }
    }
}
