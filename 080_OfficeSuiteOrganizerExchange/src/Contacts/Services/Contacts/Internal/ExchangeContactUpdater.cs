/*
 * Copies a locally stored contact onto an Exchange Web Services contact. Update sets the scalar
 * fields and extended properties directly, then hands the multi-valued fields to helpers. E-mail,
 * address and IM entries are placed by position into the fixed key lists from
 * ExchangeContactsHelper, telephones are matched to keys by purpose, and URLs are matched by two
 * fixed purposes. Every covered slot that the local contact does not fill is cleared explicitly,
 * so the Exchange values are replaced rather than merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Helpers;
using GalreRex.Organizer.Exchange.Contacts;
using Contact = Microsoft.Exchange.WebServices.Data.Contact;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts.Internal;

internal class ExchangeContactUpdater : IExchangeContactUpdater
{
    public void Update(Contact exchangeContact, OfficeSuite.Contacts.Storage.Entities.Contact contact)
    {
        exchangeContact.Sensitivity = contact.Class.ToSensitivity();
        exchangeContact.GivenName = contact.FirstName;
        exchangeContact.MiddleName = contact.MiddleName;
        exchangeContact.Surname = contact.LastName;
        exchangeContact.DisplayName = contact.DisplayName;

        // Gender is written as an extended property: Unknown becomes 0, Male becomes 1 and Female
        // becomes 2; any other enum value leaves the property as it was.
        switch (contact.Gender)
        {
            case OfficeSuite.Contacts.VCardParser.Types.Gender.Unknown:
                exchangeContact.SetExtendedProperty(ExchangeHelper.PR_GENDER, 0);
                break;

            case OfficeSuite.Contacts.VCardParser.Types.Gender.Male:
                exchangeContact.SetExtendedProperty(ExchangeHelper.PR_GENDER, 1);
                break;

            case OfficeSuite.Contacts.VCardParser.Types.Gender.Female:
                exchangeContact.SetExtendedProperty(ExchangeHelper.PR_GENDER, 2);
                break;
        }

        exchangeContact.NickName = contact.NickName;
        exchangeContact.CompanyName = contact.Organization;

        // A null or empty prefix removes the extended property instead of storing an empty string;
        // the suffix below follows the same rule.
        if (!string.IsNullOrEmpty(contact.Prefix))
        {
            exchangeContact.SetExtendedProperty(ExchangeHelper.PR_DISPLAY_NAME_PREFIX, contact.Prefix);
        }
        else
        {
            exchangeContact.RemoveExtendedProperty(ExchangeHelper.PR_DISPLAY_NAME_PREFIX);
        }

        if (!string.IsNullOrEmpty(contact.Suffix))
        {
            exchangeContact.SetExtendedProperty(ExchangeHelper.PR_GENERATION, contact.Suffix);
        }
        else
        {
            exchangeContact.RemoveExtendedProperty(ExchangeHelper.PR_GENERATION);
        }

        exchangeContact.JobTitle = contact.Title;

        exchangeContact.Department = contact.Department;

        exchangeContact.Birthday = contact.Birthday;
        exchangeContact.WeddingAnniversary = contact.Anniversary;

        exchangeContact.Body = contact.Comment;

        exchangeContact.FileAs = contact.FileAs;

        // Null and empty category names are dropped first; if none remain, Categories is set to
        // null rather than left as an empty list.
        var validCategories = new SerializableCollection<string>(contact.Categories).Where(x => !string.IsNullOrEmpty(x));
        if (validCategories.Any())
        {
            exchangeContact.Categories.Clear();
            // In each name, commas and semicolons are replaced with similar-looking characters and
            // NUL characters are removed, so no stored category holds a raw comma or semicolon; a
            // name such as "a,b" stays a single category.
            exchangeContact.Categories.AddRange(validCategories.Select(c => c.Replace(',', '，').Replace(';', '﹔').Replace("\0", string.Empty)));
        }
        else
        {
            exchangeContact.Categories = null;
        }

        UpdateEmailAddresses(exchangeContact, contact);

        UpdateTelephones(exchangeContact, contact);

        UpdateAddresses(exchangeContact, contact);

        UpdateInstantMessengers(exchangeContact, contact);

        UpdateUrls(exchangeContact, contact);
    }

    /// <summary>
    /// E-mails are mapped by position, and their stored purpose is ignored: the i-th local e-mail
    /// goes to the i-th key in EmailAddressKeyToPurposePairs. With two e-mails and three keys, the
    /// first two keys get addresses and the third is cleared; e-mails beyond the key count are
    /// dropped.
    /// </summary>
    private void UpdateEmailAddresses(Contact exchangeContact, OfficeSuite.Contacts.Storage.Entities.Contact contact)
    {
        var emails = contact.Emails.ToArray();

        var i = 0;
        for (; i < ExchangeContactsHelper.EmailAddressKeyToPurposePairs.Count; i++)
        {
            if (i >= emails.Length)
            {
                break;
            }

            var pair = ExchangeContactsHelper.EmailAddressKeyToPurposePairs[i];
            var keyPart = pair.Key;
            var email = emails[i];
            // Only the address is kept; the display name is passed as null.
            exchangeContact.EmailAddresses[keyPart] = new EmailAddress(null, email.Email);
        }

        // This loop continues from where the first one stopped and sets every remaining key to
        // null, removing older values for those slots.
        for (; i < ExchangeContactsHelper.EmailAddressKeyToPurposePairs.Count; i++)
        {
            var pair = ExchangeContactsHelper.EmailAddressKeyToPurposePairs[i];
            var keyPart = pair.Key;
            exchangeContact.EmailAddresses[keyPart] = null;
        }
    }

    private void UpdateTelephones(Contact exchangeContact, OfficeSuite.Contacts.Storage.Entities.Contact contact)
    {
        var contactTelephones = contact.Telephones.ToArray();
        // This runs before the purpose map is built and before any phone number is written,
        // because it fills in missing purposes by checking which Exchange slots are still empty.
        AssignTelephonePurposeIfNeeded(contactTelephones, exchangeContact);

        // Telephones that still have no purpose are skipped; when several share a purpose, GroupBy
        // keeps the first one in list order.
        var phoneNumberMap = contact.Telephones
            .Where(x => x.Purpose != null)
            .GroupBy(x => x.Purpose)
            .ToDictionary(i => i.Key, gr => gr.First());

        foreach (var pair in ExchangeContactsHelper.PhoneNumberKeyToPurposeMap)
        {
            // Every known key is written on each update: a missing purpose or an empty number
            // clears that slot.
            if (!phoneNumberMap.TryGetValue(pair.Value, out var contactTelephone) || string.IsNullOrEmpty(contactTelephone.Telephone))
            {
                exchangeContact.PhoneNumbers[pair.Key] = null;
            }
            else
            {
                exchangeContact.PhoneNumbers[pair.Key] = contactTelephone.Telephone;
            }
        }
    }

    /// <summary>
    /// Normalises purposes in place in two passes. In the first pass, a purpose that is not a known
    /// key is compared, ignoring case, with the text before the first underscore of each known
    /// purpose: if the map held "X_1", a telephone with purpose "x" would become "X_1". Telephones
    /// with no purpose, or with one that matches nothing, are collected for the second pass.
    /// </summary>
    private void AssignTelephonePurposeIfNeeded(IReadOnlyList<ContactTelephone> telephones, Contact exchangeContact)
    {
        var noPurposeTelephones = new List<ContactTelephone>();

        for (var i = 0; i < telephones.Count; i++)
        {
            var telephone = telephones[i];

            if (!string.IsNullOrEmpty(telephone.Purpose))
            {
                if (!ExchangeContactsHelper.PurposeToPhoneNumberKeyMap.ContainsKey(telephone.Purpose))
                {
                    bool done = false;

                    foreach (var pair in ExchangeContactsHelper.PhoneNumberKeyToPurposeMap)
                    {
                        if (pair.Value.Split('_')[0].Equals(telephone.Purpose, StringComparison.OrdinalIgnoreCase))
                        {
                            telephone.Purpose = pair.Value;
                            done = true;
                            break;
                        }
                    }

                    if (!done)
                    {
                        noPurposeTelephones.Add(telephone);
                    }
                }
            }
            else
            {
                noPurposeTelephones.Add(telephone);
            }
        }

        // In the second pass, leftover telephones take, in map order, the purposes of keys whose
        // number is missing or empty on the Exchange contact as it currently stands. If there are
        // more leftovers than empty slots, the extras keep their previous purpose.
        if (noPurposeTelephones.Any())
        {
            foreach (var pair in ExchangeContactsHelper.PhoneNumberKeyToPurposeMap)
            {
                if (!exchangeContact.PhoneNumbers.TryGetValue(pair.Key, out var phoneNumber) || string.IsNullOrEmpty(phoneNumber))
                {
                    var telephoneWithoutPurpose = noPurposeTelephones.First();
                    telephoneWithoutPurpose.Purpose = pair.Value;
                    noPurposeTelephones.Remove(telephoneWithoutPurpose);
                    // Stopping as soon as the list is empty ensures First above is never called on
                    // an empty list.
                    if (!noPurposeTelephones.Any())
                    {
                        break;
                    }
                }
            }
        }
    }

    #region Addresses
    /// <summary>
    /// Uses the same positional scheme as e-mails over PhysicalAddressKeyToPurposePairs; keys
    /// beyond the last local address are set to null.
    /// </summary>
    private void UpdateAddresses(Contact exchangeContact, OfficeSuite.Contacts.Storage.Entities.Contact contact)
    {
        var contactAddresses = contact.Addresses.ToArray();

        var i = 0;
        for (; i < ExchangeContactsHelper.PhysicalAddressKeyToPurposePairs.Count; i++)
        {
            if (i >= contactAddresses.Length)
            {
                break;
            }

            var pair = ExchangeContactsHelper.PhysicalAddressKeyToPurposePairs[i];
            var key = pair.Key;

            var contactAddress = contactAddresses[i];
            // Each field turns an empty string into null, and the local County value is stored in
            // Exchange's State field.
            exchangeContact.PhysicalAddresses[key] = new PhysicalAddressEntry
            {
                Street = contactAddress.Street == string.Empty ? null : contactAddress.Street,
                City = contactAddress.City == string.Empty ? null : contactAddress.City,
                State = contactAddress.County == string.Empty ? null : contactAddress.County,
                CountryOrRegion = contactAddress.Country == string.Empty ? null : contactAddress.Country,
                PostalCode = contactAddress.Zip == string.Empty ? null : contactAddress.Zip
            };
        }

        for (; i < ExchangeContactsHelper.PhysicalAddressKeyToPurposePairs.Count; i++)
        {
            var pair = ExchangeContactsHelper.PhysicalAddressKeyToPurposePairs[i];
            var key = pair.Key;
            exchangeContact.PhysicalAddresses[key] = null;
        }
    }
    #endregion

    #region IM
    /// <summary>
    /// IM entries are positional like e-mails: the i-th messenger's Uin goes to the i-th IM key,
    /// and keys past the last messenger are cleared.
    /// </summary>
    private void UpdateInstantMessengers(Contact exchangeContact, OfficeSuite.Contacts.Storage.Entities.Contact contact)
    {
        var contactInstantMessengers = contact.InstantMessengers.ToArray();

        var i = 0;
        for (; i < ExchangeContactsHelper.ImAddressKeyToPurposePairs.Count; i++)
        {
            if (i >= contactInstantMessengers.Length)
            {
                break;
            }

            var pair = ExchangeContactsHelper.ImAddressKeyToPurposePairs[i];
            var key = pair.Key;

            var leadingIm = contactInstantMessengers[i];
            exchangeContact.ImAddresses[key] = leadingIm.Uin;
        }

        for (; i < ExchangeContactsHelper.ImAddressKeyToPurposePairs.Count; i++)
        {
            var pair = ExchangeContactsHelper.ImAddressKeyToPurposePairs[i];
            var key = pair.Key;
            exchangeContact.ImAddresses[key] = null;
        }
    }
    #endregion

    #region Urls
    /// <summary>
    /// Only the purposes "URL_1" and "URL_2" are used, compared case-sensitively. The first URL
    /// with each purpose goes to the personal home page property and to BusinessHomePage
    /// respectively; URLs with any other purpose are ignored.
    /// </summary>
    private void UpdateUrls(Contact exchangeContact, OfficeSuite.Contacts.Storage.Entities.Contact contact)
    {
        ContactUrl? homePage = null, businessHomePage = null;
        var contactUrls = contact.Urls.ToArray();

        foreach (var url in contactUrls)
        {
            if (homePage == null && url.Purpose == "URL_1")
            {
                homePage = url;
            }
            else if (businessHomePage == null && url.Purpose == "URL_2")
            {
                businessHomePage = url;
            }
        }

        // A missing personal home page removes the extended property, while a missing business
        // home page sets the built-in property to null.
        if (homePage != null)
        {
            exchangeContact.SetExtendedProperty(ExchangeHelper.PR_PERSONAL_HOME_PAGE, homePage.Url);
        }
        else
        {
            exchangeContact.RemoveExtendedProperty(ExchangeHelper.PR_PERSONAL_HOME_PAGE);
        }

        if (businessHomePage != null)
        {
            exchangeContact.BusinessHomePage = businessHomePage.Url;
        }
        else
        {
            exchangeContact.BusinessHomePage = null;
        }
    }
    #endregion
}
