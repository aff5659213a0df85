/*
 * Builds a storage Contact entity from an Exchange Web Services contact item. Create copies the
 * item's identity (unique id and change key), its name, organization and date fields, its
 * categories and its MIME content, then calls the Add* helpers, which append emails, phones,
 * addresses, instant messengers, URLs and a picture. Each list helper walks a key-to-purpose table
 * from ExchangeContactsHelper in table order, and only keys that are present with usable values
 * produce entries. For emails, phones and addresses, the first entry added to a list gets
 * Preference 1 and later ones get 0. The injected identifier service is consulted only when the
 * caller passes no component identifier.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser.Types;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Contacts;
using OfficeSuite.Organizer.Exchange.Helpers;
using GalreRex.Organizer.Exchange.Contacts;
using Microsoft.Exchange.WebServices.Data;
using System.Linq;
using System.IO;
using Contact = OfficeSuite.Contacts.Storage.Entities.Contact;

namespace OfficeSuite.Organizer.Exchange.EntityFactories
{
    internal class ExchangeContactFactory : IExchangeContactFactory
    {
        /// <summary>
        /// Generates a fresh component identifier for contacts that arrive without one.
        /// </summary>
        private readonly IContactsComponentIdentifierService contactsComponentIdentifierService;

        public ExchangeContactFactory(IContactsComponentIdentifierService contactsComponentIdentifierService)
        {
            this.contactsComponentIdentifierService = contactsComponentIdentifierService;
        }

        /// <summary>
        /// Returns a new Contact populated from exchangeContact. A null or empty
        /// componentIdentifier makes the service generate one, so passing an existing identifier
        /// keeps the local contact linked to it.
        /// </summary>
        public Contact Create(Account account, ulong folderId, Microsoft.Exchange.WebServices.Data.Contact exchangeContact, string componentIdentifier = null)
        {
            var contac = new Contact();
            contac.FolderId = folderId;
            // UniqueId locates the item on the server, and ChangeKey identifies its current
            // version, so both are stored to match and version the item on later syncs.
            contac.RemoteId = exchangeContact.Id.UniqueId;
            contac.RemoteVersionId = exchangeContact.Id.ChangeKey;
            
            // An empty string is treated the same as null, so an empty identifier is never stored.
            if (string.IsNullOrEmpty(componentIdentifier))
            {
                contac.ComponentIdentifier = contactsComponentIdentifierService.GenerateComponentIdentifier();
            }
            else
            {
                contac.ComponentIdentifier = componentIdentifier;
            }

            contac.Type = Kind.Contact;
            contac.Class = exchangeContact.Sensitivity.ToClassificationType();

            contac.FirstName = exchangeContact.GivenName;
            contac.MiddleName = exchangeContact.MiddleName;
            contac.LastName = exchangeContact.Surname;
            // DisplayName falls back to an empty string, while the other name fields keep whatever
            // null the item returns.
            contac.DisplayName = exchangeContact.DisplayName ?? string.Empty;
            // Gender stays Unspecified unless the extended property ExchangeHelper.PR_GENDER can
            // be read as a short with value 1 (Female) or 2 (Male). Any other value, or a missing
            // property, leaves it Unspecified.
            contac.Gender = Gender.Unspecified;
            if (exchangeContact.TryGetProperty(ExchangeHelper.PR_GENDER, out short exchangeGender))
            {
                if (exchangeGender == 1)
                {
                    contac.Gender = Gender.Female;
                }
                else if (exchangeGender == 2)
                {
                    contac.Gender = Gender.Male;
                }
            }
            contac.NickName = exchangeContact.NickName;
            contac.Organization = exchangeContact.CompanyName;
            // CompleteName may be null, and the null-conditional then leaves Prefix and Suffix
            // null instead of throwing.
            contac.Prefix = exchangeContact.CompleteName?.Title;
            contac.Suffix = exchangeContact.CompleteName?.Suffix;
            contac.Title = exchangeContact.JobTitle;
            contac.Department = exchangeContact.Department;

            // TryGetProperty is used so that an absent birthday or anniversary leaves the field
            // untouched rather than failing the whole conversion.
            if (exchangeContact.TryGetProperty(ContactSchema.Birthday, out DateTime? birthday))
            {
                contac.Birthday = birthday;
            }
            if (exchangeContact.TryGetProperty(ContactSchema.WeddingAnniversary, out DateTime? anniversary))
            {
                contac.Anniversary = anniversary;
            }

            contac.Comment = exchangeContact.TextBody;
            contac.FileAs = exchangeContact.FileAs;

            if (exchangeContact.Categories != null)
            {
                // Null and empty category names are dropped before serialization. For example, the
                // list Work, "", VIP is stored as the string form of a collection holding Work and
                // VIP.
                contac.Categories = new SerializableCollection<string>(exchangeContact.Categories.Where(x => !string.IsNullOrEmpty(x))).ToString();
            }

            // The item's MIME content is kept as text in the contact card, next to the parsed
            // fields.
            contac.ContactCard = new ContactCard() { Content = exchangeContact.MimeContent.ToString() };

            AddEmailAddresses(contac, exchangeContact);
            AddTelephones(contac, exchangeContact);
            AddAddresses(contac, exchangeContact);
            AddInstantMessengers(contac, exchangeContact);
            AddUrls(contac, exchangeContact);
            AddImage(contac, exchangeContact);

            return contac;
        }

        /// <summary>
        /// Adds entries for keys present in EmailAddresses, taken in EmailAddressKeyToPurposePairs
        /// order. An entry is skipped only when Address is null, so an empty string is still added.
        /// If the first key in the table is missing and the next two are present, the second key's
        /// address gets Preference 1 and the third's gets 0.
        /// </summary>
        private void AddEmailAddresses(Contact contact, Microsoft.Exchange.WebServices.Data.Contact exchangeContact)
        {
            for (int i = 0; i < ExchangeContactsHelper.EmailAddressKeyToPurposePairs.Count; i++)
            {
                var emailKeyPair = ExchangeContactsHelper.EmailAddressKeyToPurposePairs[i];

                if (exchangeContact.EmailAddresses.TryGetValue(emailKeyPair.Key, out EmailAddress emailAddress))
                {
                    //at least email adress should be specified in order to include the field
                    if (emailAddress.Address != null)
                    {
                        contact.Emails.Add(new ContactEmail()
                        {
                            Email = emailAddress.Address,
                            Preference = contact.Emails.Count == 0 ? 1 : 0,
                            Purpose = emailKeyPair.Value,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The map is read through ElementAt(i), so entries are visited in the map's enumeration
        /// order, which sets which phone gets Preference 1. Null or empty numbers are skipped. The
        /// variable holds a number of any kind, not only a mobile one.
        /// </summary>
        private void AddTelephones(Contact contact, Microsoft.Exchange.WebServices.Data.Contact exchangeContact)
        {
            for (int i = 0; i < ExchangeContactsHelper.PhoneNumberKeyToPurposeMap.Count; i++)
            {
                var phoneKeyPair = ExchangeContactsHelper.PhoneNumberKeyToPurposeMap.ElementAt(i);

                if (exchangeContact.PhoneNumbers.TryGetValue(phoneKeyPair.Key, out string mobilePhone))
                {
                    if (!string.IsNullOrEmpty(mobilePhone))
                    {
                        contact.Telephones.Add(new ContactTelephone()
                        {
                            Telephone = mobilePhone,
                            Preference = contact.Telephones.Count == 0 ? 1 : 0,
                            Purpose = phoneKeyPair.Value
                        });
                    }
                }
            }
        }
        /// <summary>
        /// An address is added when at least one of street, city, state, country or postal code is
        /// non-null. State is stored as County. Street and County default to empty strings, while
        /// Country, Zip and City may stay null. MailingName and ExtendedAddress are always empty.
        /// </summary>
        private void AddAddresses(Contact contact, Microsoft.Exchange.WebServices.Data.Contact exchangeContact)
        {
            for (int i = 0; i < ExchangeContactsHelper.PhysicalAddressKeyToPurposePairs.Count; i++)
            {
                var physicalAddresKeyPair = ExchangeContactsHelper.PhysicalAddressKeyToPurposePairs[i];

                if (exchangeContact.PhysicalAddresses.TryGetValue(physicalAddresKeyPair.Key, out PhysicalAddressEntry physicalAddress))
                {
                    if (physicalAddress.Street != null || physicalAddress.City != null || physicalAddress.State != null || physicalAddress.CountryOrRegion != null || physicalAddress.PostalCode != null)
                    {
                        contact.Addresses.Add(new ContactAddress()
                        {
                            Country = physicalAddress.CountryOrRegion,
                            Street = physicalAddress.Street ?? string.Empty,
                            Preference = contact.Addresses.Count == 0 ? 1 : 0,
                            Zip = physicalAddress.PostalCode,
                            County = physicalAddress.State ?? string.Empty,
                            City = physicalAddress.City,
                            MailingName = string.Empty,
                            Purpose = physicalAddresKeyPair.Value,
                            ExtendedAddress = string.Empty,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty IM addresses are skipped. Each value is URL-unescaped, so "user%40host" is
        /// stored as "user@host". IM entries get no Preference.
        /// </summary>
        private void AddInstantMessengers(Contact contact, Microsoft.Exchange.WebServices.Data.Contact exchangeContact)
        {
            for (int i = 0; i < ExchangeContactsHelper.ImAddressKeyToPurposePairs.Count; i++)
            {
                var imAdressKeyPair = ExchangeContactsHelper.ImAddressKeyToPurposePairs[i];

                if (exchangeContact.ImAddresses.TryGetValue(imAdressKeyPair.Key, out string im))
                {
                    if (!string.IsNullOrEmpty(im))
                    {
                        contact.InstantMessengers.Add(new ContactInstantMessenger()
                        {
                            Uin = Uri.UnescapeDataString(im),
                            Purpose = imAdressKeyPair.Value,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The personal home page is read through an extended property and is added whenever that
        /// read succeeds. The business home page is added only when it is non-null. The personal
        /// page is added first, so URL_1 comes before URL_2 in the list.
        /// </summary>
        private void AddUrls(Contact contact, Microsoft.Exchange.WebServices.Data.Contact exchangeContact)
        {
            if (exchangeContact.TryGetProperty(ExchangeHelper.PR_PERSONAL_HOME_PAGE, out string homePageUrl))
            {
                contact.Urls.Add(new ContactUrl()
                {
                    Url = homePageUrl,
                    Purpose = "URL_1",
                });
            }

            if (exchangeContact.BusinessHomePage != null)
            {
                contact.Urls.Add(new ContactUrl()
                {
                    Url = exchangeContact.BusinessHomePage,
                    Purpose = "URL_2",
                });
            }
        }

        /// <summary>
        /// Uses the first file attachment whose name without extension equals "ContactPicture",
        /// compared case-sensitively. Its bytes are stored as base64, and its extension is stored
        /// with the leading dot, for example ".jpg". The break ignores any later matches. If no
        /// attachment matches, Image is not set.
        /// </summary>
        private void AddImage(Contact contact, Microsoft.Exchange.WebServices.Data.Contact exchangeContact)
        {
            foreach (FileAttachment attachment in exchangeContact.Attachments.OfType<FileAttachment>())
            {
                if (Path.GetFileNameWithoutExtension(attachment.Name) == "ContactPicture")
                {
                    contact.Image = new ContactImage()
                    {
                        Content = System.Convert.ToBase64String(attachment.Content),
                        Extension = Path.GetExtension(attachment.Name),
                    };
                    break;
                }
            }
        }
    }
}
