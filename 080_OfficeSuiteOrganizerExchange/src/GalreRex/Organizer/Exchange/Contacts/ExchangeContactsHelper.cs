/*
 * Static lookup tables that turn Exchange Web Services contact dictionary keys for email, phone,
 * postal and instant-messaging entries into purpose strings such as "WORK_1", plus one reverse
 * table for phone numbers. Email, address and IM entries use ordered pair lists, which are
 * searched linearly and enumerated in their declared order. Phone numbers use dictionaries in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;

namespace GalreRex.Organizer.Exchange.Contacts
{
    internal static class ExchangeContactsHelper
    {
        public static readonly IReadOnlyList<KeyValuePair<EmailAddressKey, string>> EmailAddressKeyToPurposePairs =
            new List<KeyValuePair<EmailAddressKey, string>>
            {
                new KeyValuePair<EmailAddressKey, string>(EmailAddressKey.EmailAddress1, "EMAIL_1"),
                new KeyValuePair<EmailAddressKey, string>(EmailAddressKey.EmailAddress2, "EMAIL_2"),
                new KeyValuePair<EmailAddressKey, string>(EmailAddressKey.EmailAddress3, "EMAIL_3")
            };

        /// <summary>
        /// Each phone key has exactly one purpose. PrimaryPhone takes "OTHER_1" and OtherTelephone
        /// takes "OTHER_2", so they share the OTHER prefix with distinct indexes. Purposes must
        /// stay unique because the reverse map below is built from these values.
        /// </summary>
        public static readonly IReadOnlyDictionary<PhoneNumberKey, string> PhoneNumberKeyToPurposeMap =
            new Dictionary<PhoneNumberKey, string>
            {
                { PhoneNumberKey.MobilePhone, "CELL_1" },
                { PhoneNumberKey.BusinessPhone, "WORK_1" },
                { PhoneNumberKey.BusinessPhone2, "WORK_2" },
                { PhoneNumberKey.HomePhone, "HOME_1" },
                { PhoneNumberKey.HomePhone2, "HOME_2" },
                { PhoneNumberKey.AssistantPhone, "ASSISTANT_1" },
                { PhoneNumberKey.BusinessMobile, "CELLWORK_1" },
                { PhoneNumberKey.BusinessFax, "FAXWORK_1" },
                { PhoneNumberKey.Callback, "CALLBACK_1" },
                { PhoneNumberKey.CarPhone, "CAR_1" },
                { PhoneNumberKey.CompanyMainPhone, "COMPANY_1" },
                { PhoneNumberKey.HomeFax, "FAXHOME_1" },
                { PhoneNumberKey.IPPhone, "IPPHONE_1" },
                { PhoneNumberKey.Isdn, "ISDN_1" },
                { PhoneNumberKey.Mms, "MMS_1" },
                { PhoneNumberKey.Msn, "MSN_1" },
                { PhoneNumberKey.OtherFax, "FAXOTHER_1" },
                { PhoneNumberKey.OtherTelephone, "OTHER_2" },
                { PhoneNumberKey.Pager, "PAGER_1" },
                { PhoneNumberKey.PrimaryPhone, "OTHER_1" },
                { PhoneNumberKey.RadioPhone, "RADIO_1" },
                { PhoneNumberKey.Telex, "TELEX_1" },
                { PhoneNumberKey.TtyTddPhone, "TTYTDD_1" }
            };

        /// <summary>
        /// Static initializers run in textual order, so this field must stay below
        /// PhoneNumberKeyToPurposeMap or it would read null. ToDictionary throws on a duplicate
        /// purpose, which fails type initialization. Under OrdinalIgnoreCase, "work_1" and "WORK_1"
        /// would also collide. Lookups ignore case as well, so "cell_1" finds MobilePhone.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, PhoneNumberKey> PurposeToPhoneNumberKeyMap =
            PhoneNumberKeyToPurposeMap.ToDictionary(x=>x.Value, x=>x.Key, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Purposes such as "HOME_1" and "WORK_1" repeat strings from the phone table, so a purpose
        /// only has meaning together with the kind of entry it labels.
        /// </summary>
        public static readonly IReadOnlyList<KeyValuePair<PhysicalAddressKey, string>> PhysicalAddressKeyToPurposePairs =
            new List<KeyValuePair<PhysicalAddressKey, string>>
            {
                new KeyValuePair<PhysicalAddressKey, string>(PhysicalAddressKey.Home, "HOME_1"),
                new KeyValuePair<PhysicalAddressKey, string>(PhysicalAddressKey.Business, "WORK_1"),
                new KeyValuePair<PhysicalAddressKey, string>(PhysicalAddressKey.Other, "OTHER_1")
            };

        public static readonly IReadOnlyList<KeyValuePair<ImAddressKey, string>> ImAddressKeyToPurposePairs =
            new List<KeyValuePair<ImAddressKey, string>>
            {
                new KeyValuePair<ImAddressKey, string>(ImAddressKey.ImAddress1, "IM_1"),
                new KeyValuePair<ImAddressKey, string>(ImAddressKey.ImAddress2, "IM_2"),
                new KeyValuePair<ImAddressKey, string>(ImAddressKey.ImAddress3, "IM_3")
            };
    }
}
