/*
 * Turns a stored contact into vCard text. The constructor copies the entity's fields onto the
 * inherited VCard properties and applies account settings that decide default purposes and how
 * instant messengers are written. It then serializes itself into Content. All of this happens
 * once, inside the constructor, so Content reflects the object only as it stood at the end of
 * construction.
 */
using System;
using System.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Contacts.VCardParser.Models;
using OfficeSuite.Contacts.VCardParser.Serializer;
using OfficeSuite.Contacts.VCardParser.Types;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Core.Adapters
{
    internal class ContactToVCardAdapter : VCard
    {
        #region Public Properties

        /// <summary>
        /// Serialized vCard text, fixed at construction; later changes to the inherited properties
        /// do not update it.
        /// </summary>
        public string Content { get; }

        #endregion

        #region Constructors

        public ContactToVCardAdapter(Contact contact, IAccountSettingsService accountSettings)
        {
            UniqueIdentifier = contact.ComponentIdentifier;
            Kind = contact.Type;
            Classification = contact.Class;
            FirstName = contact.FirstName;
            MiddleName = contact.MiddleName;
            LastName = contact.LastName;
            FormattedName = contact.DisplayName;
            Gender = contact.Gender;
            NickName = contact.NickName;
            Organization = contact.Organization;
            Prefix = contact.Prefix;
            Suffix = contact.Suffix;
            Title = contact.Title;
            OrganizationalUnit = contact.Department;
            Birthday = contact.Birthday;
            Note = contact.Comment;

            TimeZoneString = contact.TimeZone;
            Categories = new SerializableCollection<string>(contact.Categories).ToList();
            FbUrl = contact.FbUrl;

            if (contact.Image != null)
            {
                Photo = new Photo(contact.Image.IsEmbedded, contact.Image.Extension, contact.Image.Content);
            }

            Emails = contact.Emails.Select(e => new Email { EmailAddress = e.Email, Type = e.Purpose })
                .ToList();

            Urls = contact.Urls.Select(u => u.Url).ToList();
            bool needsAddressPurpose = accountSettings.GetValue<bool>(ContactsAccountSettingsDefinitions.NeedsPurposeForAddress);
            // When the account requires a purpose, a blank or whitespace address purpose becomes
            // WORK: Purpose "  " yields WORK while "HOME" stays HOME. With the setting off, a
            // blank purpose passes through unchanged. Storage names differ from vCard names: Zip
            // fills PostalCode, County fills Region, City fills Locality and MailingName fills
            // PoBox.
            Addresses = contact.Addresses.Select(a => new Address
            {
                Country = a.Country,
                Street = a.Street,
                PostalCode = a.Zip,
                Region = a.County,
                Locality = a.City,
                PoBox = a.MailingName,
                Type = needsAddressPurpose && string.IsNullOrWhiteSpace(a.Purpose) ? "WORK" : a.Purpose,
                ExtendedAddress = a.ExtendedAddress
            })
            .ToList();

            bool needsPhonePurpose = accountSettings.GetValue<bool>(ContactsAccountSettingsDefinitions.NeedsPurposeForPhone);
            // Telephones get the same WORK default, but under a separate account setting.
            Telephones = contact.Telephones.Select(t => new Telephone { Number = t.Telephone, Type = needsPhonePurpose && string.IsNullOrWhiteSpace(t.Purpose) ? "WORK" : t.Purpose })
                        .ToList();

            var customExts = new System.Collections.Generic.List<CustomExtension>();

            if (contact.InstantMessengers.Any())
            {
                string customIm = accountSettings.GetValue<string>(ContactsAccountSettingsDefinitions.CustomInstantMessengerExtension);
                // A configured extension key takes precedence over IMPP: only the first
                // messenger's Uin is written, under that key, and any others are dropped. Without
                // a key, every messenger becomes an Impp with its Uin URI-escaped.
                if (!string.IsNullOrWhiteSpace(customIm))
                {
                    customExts.Add(new CustomExtension { Key = customIm, Values = new[] { contact.InstantMessengers.First().Uin } });
                }
                else
                {
                    Impps = contact.InstantMessengers.Select(m => new Impp { Address = Uri.EscapeUriString(m.Uin), Type = m.Purpose }).ToList();
                }
            }

            // CustomExtensions is assigned only when something was added; otherwise the base class
            // value is left untouched.
            if (customExts.Any())
            {
                CustomExtensions = customExts;
            }
            RawCustomExtensions = contact.CustomExtensions.Select(x => x.CustomExtension).ToList();

            // Version must be set before Serialize runs, because serialization reads the object's
            // current state.
            Version = VCardVersion.V3;
            Content = VCardSerializer.Serialize(this);
        }

        #endregion Constructors
    }
}
