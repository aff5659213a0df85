using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Wpf.Services
{
    public class AccountRecipientFilter : IAccountRecipientFilter
    {
        /// <summary>
        /// Treats entries with the same recipient address and the same display name as equal. This
        /// is used to match a contact to a mail-derived entry; the hash mixes both fields with a
        /// factor of 397.
        /// </summary>
        class Comparer : IEqualityComparer<AccountRecipient>
        {
            public bool Equals(AccountRecipient x, AccountRecipient y)
            {
                return x.GetRecipientAddress().Equals(y.GetRecipientAddress()) &&
                       x.DisplayName.Equals(y.DisplayName);
            }

            public int GetHashCode(AccountRecipient obj)
            {
                unchecked
                {
                    return ((obj.GetRecipientAddress() != null ? obj.GetRecipientAddress().GetHashCode() : 0) * 397) ^
                           (obj.DisplayName != null ? obj.DisplayName.GetHashCode() : 0);
                }
            }
        }

        /// <summary>
        /// Picks, in the list's order (longest display name first), a contact with both first and
        /// last name whose display name is not its address. If there is none, it falls back to the
        /// first contact with a full name.
        /// </summary>
        private bool TryGetContactWithFirstAndLastName(List<AccountRecipient> sortedContacts, out AccountRecipient contactWithFirstAndLastName)
        {
            contactWithFirstAndLastName = null;

            // First try to pick the contact: 1- having first and last name in the set 2- the display text should be different than its mail address
            IEnumerable<AccountRecipient> contactsWithFirstAndLastName = sortedContacts.Where(c => !String.IsNullOrEmpty(c.FirstName) && !String.IsNullOrEmpty(c.LastName));
            contactWithFirstAndLastName = contactsWithFirstAndLastName.FirstOrDefault(c => c.DisplayName != c.GetRecipientAddress());
            if (contactWithFirstAndLastName == null)
            {
                // If there isn't a contact with first and last name select any contact who has first and last name
                contactWithFirstAndLastName = contactsWithFirstAndLastName.FirstOrDefault();
            }
            return contactWithFirstAndLastName != null;
        }

        private AccountRecipient FilterContactByFields(List<AccountRecipient> contacts)
        {
            AccountRecipient selectedContact = null;
            // Ordered by display name length, longest first. The sort is stable, so contacts whose
            // names have equal length keep their order from the list and none is dropped. For
            // example, "Ann Lee" and "Bob Ray" (both 7 characters) both stay.
            List<AccountRecipient> sortedContacts = contacts.OrderByDescending(c => c.DisplayName.Length).ToList();

            if (!TryGetContactWithFirstAndLastName(sortedContacts, out selectedContact))
            {
                // Select the first contact with display text is different than its mail address. Otherwise select the first one
                selectedContact = sortedContacts.FirstOrDefault(c => c.DisplayName != c.GetRecipientAddress());
                if (selectedContact == null)
                {
                    // The set is non-empty whenever the list is, so First cannot throw here for a
                    // non-empty input.
                    selectedContact = sortedContacts.First();
                }
            }

            return selectedContact;
        }

        /// <summary>
        /// Priority: contacts that also appear as mail entries, then any contacts, then mail
        /// entries alone. With several candidates, the longest informative display name wins.
        /// </summary>
        public AccountRecipient FilterGroup(IGrouping<string, AccountRecipient> group)
        {
            // this filtering is done in order to prevent suggestion duplicates

            AccountRecipient result = null;
            Comparer comparer = new Comparer();

            var accountRecipients = group.ToList();
            var mailAddresses = accountRecipients.Where(r => r.Source == RecipientSource.Mail).ToList();
            var contacts = accountRecipients.Where(r => r.Source == RecipientSource.Contacts).ToList();
            // These are contacts with the same address and display name as a mail-derived entry.
            var mailContacts = contacts.Where(c => mailAddresses.Contains(c, comparer)).ToList();
            bool haveMultipleMailContacts = mailContacts.Count > 1;
            bool haveOneMailContact = mailContacts.Count == 1;
            bool haveMultipleContacts = contacts.Count > 1;
            bool haveOneContact = contacts.Count == 1;

            if (haveMultipleMailContacts)
            {
                result = FilterContactByFields(mailContacts);
            }
            else if (haveOneMailContact)
            {
                result = mailContacts.First();
            }
            else if (haveMultipleContacts)
            {
                result = FilterContactByFields(contacts);
            }
            else if (haveOneContact)
            {
                result = contacts.First();
            }
            else
            {
                // Reached only when the group has no contacts. The group must then hold at least
                // one Mail entry, or First throws.
                List<AccountRecipient> sortedAccountRecipientToSelect = mailAddresses.OrderByDescending(m => m.DisplayName.Length).ToList();
                // Select the first contact with display text is different than its mail address. Otherwise select the first one
                result = sortedAccountRecipientToSelect.FirstOrDefault(s => s.DisplayName != s.GetRecipientAddress());
                if (result == null)
                {
                    result = sortedAccountRecipientToSelect.First();
                }
            }

            return result;
        }
    }
}
