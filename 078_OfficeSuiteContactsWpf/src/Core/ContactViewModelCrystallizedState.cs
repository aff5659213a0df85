/*
 * Takes a value snapshot of a contact view model, so that two snapshots can later be compared for
 * edits without holding the view model itself. The constructor copies each text field with null
 * turned into an empty string and keeps the birthday as it is. It also builds nested snapshots for
 * the instant messenger and URL entries, and lists of snapshots for emails, phones and addresses.
 * HasChanges then walks the same fields in order and stops at the first difference. It hands
 * nested entries to their own HasChanges and the lists to IsDifferentFrom with a per-item
 * comparer.
 */
namespace OfficeSuite.Contacts.Wpf.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

    /// <summary>
    /// Crystallized state that can be used to compare objects quickly without knowing what's inside view model and does not have to be the same instance in order for the diff-check to be able to work.
    /// NOTE: We have created separate classes for collection items although they basically contain the same <see cref="object">strings</see> as groups because we might need to change it (and introduce a new property for example), then being coupled would causing the change to be implemented in both group and contact.
    /// </summary>
    internal class ContactViewModelCrystallizedState
    {
        /// <summary>
        /// Null and empty text are treated alike, so a FirstName of null in one snapshot and "" in
        /// another compare equal. A null view model, or a null Im or Url on it, makes this
        /// constructor throw.
        /// </summary>
        public ContactViewModelCrystallizedState(IContactViewModel contactViewModel)
        {
            Prefix = contactViewModel.Prefix ?? string.Empty;
            FirstName = contactViewModel.FirstName ?? string.Empty;
            MiddleName = contactViewModel.MiddleName ?? string.Empty;
            LastName = contactViewModel.LastName ?? string.Empty;
            Suffix = contactViewModel.Suffix ?? string.Empty;
            JobTitle = contactViewModel.JobTitle ?? string.Empty;
            Organization = contactViewModel.Organization ?? string.Empty;
            NickName = contactViewModel.NickName ?? string.Empty;
            FileAs = contactViewModel.FileAs ?? string.Empty;
            Comment = contactViewModel.Comment ?? string.Empty;
            // Birthday keeps null as its own value, so null against a set date counts as a change,
            // while null against null does not.
            Birthday = contactViewModel.Birthday;

            // Im and Url are single entries rather than lists, so each gets one nested snapshot
            // that is compared field by field.
            Im = new ContactImViewModelCrystallizedState(contactViewModel.Im);
            Url = new ContactUrlViewModelCrystallizedState(contactViewModel.Url);
            // ToList builds the snapshot lists at once, in the view model's order, so later edits
            // to the view model's collections leave this snapshot unchanged.
            Emails = contactViewModel.Emails.Select(email => new ContactEmailViewModelCrystallizedState(email)).ToList();
            Phones = contactViewModel.Phones.Select(phone => new ContactPhoneViewModelCrystallizedState(phone)).ToList();
            Addresses = contactViewModel.Addresses.Select(address => new ContactAddressViewModelCrystallizedState(address)).ToList();
        }

        /// <summary>
        /// These are private, yet HasChanges can still read them on another instance, because C#
        /// private access is per type.
        /// </summary>
        private string Prefix { get; }

        private string FirstName { get; }

        private string MiddleName { get; }

        private string LastName { get; }

        private string Suffix { get; }

        private string JobTitle { get; }

        private string Organization { get; }

        private string NickName { get; }

        private string FileAs { get; }

        private string Comment { get; }

        private DateTime? Birthday { get; }

        private ContactImViewModelCrystallizedState Im { get; }

        private ContactUrlViewModelCrystallizedState Url { get; }

        private IReadOnlyList<ContactEmailViewModelCrystallizedState> Emails { get; }

        private IReadOnlyList<ContactPhoneViewModelCrystallizedState> Phones { get; }

        private IReadOnlyList<ContactAddressViewModelCrystallizedState> Addresses { get; }

        /// <returns>True if any of the entries are different in any way.</returns>
        public bool HasChanges(ContactViewModelCrystallizedState other)
        {
            // Strings are compared by ordinal value, so case matters: "Anna" against "anna" is a
            // change. The other snapshot must not be null. Its nested Im and Url are always set,
            // because the constructor always creates them.
            return this.Prefix != other.Prefix
                   || this.FirstName != other.FirstName
                   || this.MiddleName != other.MiddleName
                   || this.LastName != other.LastName
                   || this.Suffix != other.Suffix
                   || this.JobTitle != other.JobTitle
                   || this.Organization != other.Organization
                   || this.NickName != other.NickName
                   || this.FileAs != other.FileAs
                   || this.Comment != other.Comment
                   || this.Birthday != other.Birthday
                   || this.Im.HasChanges(other.Im)
                   || this.Url.HasChanges(other.Url)
                   || this.Emails.IsDifferentFrom(other.Emails, (left, right) => left.HasChanges(right))
                   || this.Phones.IsDifferentFrom(other.Phones, (left, right) => left.HasChanges(right))
                   || this.Addresses.IsDifferentFrom(other.Addresses, (left, right) => left.HasChanges(right));
        }

        /// <summary>
        /// Instant messenger entry snapshot. Purpose and DisplayName count as well as Uin, so
        /// changing only the display name reports a change.
        /// </summary>
        private class ContactImViewModelCrystallizedState
        {
            public ContactImViewModelCrystallizedState(ContactInstantMessengerViewModel im)
            {
                Uin = im.Uin ?? string.Empty;
                Purpose = im.Purpose ?? string.Empty;
                DisplayName = im.DisplayName ?? string.Empty;
            }

            public string Uin { get; }

            public string Purpose { get; }

            public string DisplayName { get; }

            /// <summary>
            /// Returns true at the first differing field; equal snapshots need all three
            /// comparisons.
            /// </summary>
            public bool HasChanges(ContactImViewModelCrystallizedState other)
            {
                return Uin != other.Uin
                       || Purpose != other.Purpose
                       || DisplayName != other.DisplayName;
            }
        }

        /// <summary>
        /// URL entry snapshot, compared on the address text and its purpose.
        /// </summary>
        private class ContactUrlViewModelCrystallizedState
        {
            public ContactUrlViewModelCrystallizedState(ContactUrlViewModel url)
            {
                Url = url.Url ?? string.Empty;
                Purpose = url.Purpose ?? string.Empty;
            }

            public string Url { get; }

            public string Purpose { get; }

            public bool HasChanges(ContactUrlViewModelCrystallizedState other)
            {
                return this.Url != other.Url || this.Purpose != other.Purpose;
            }
        }

        /// <summary>
        /// The email and phone entry snapshots below follow the same pattern: a value and a
        /// purpose, with null stored as empty.
        /// </summary>
        private class ContactEmailViewModelCrystallizedState
        {
            public ContactEmailViewModelCrystallizedState(ContactEmailViewModel email)
            {
                Email = email.Email ?? string.Empty;
                Purpose = email.Purpose ?? string.Empty;
            }

            public string Email { get; }

            public string Purpose { get; }

            /// <summary>
            /// The same email text with a different purpose still counts as a change.
            /// </summary>
            public bool HasChanges(ContactEmailViewModelCrystallizedState other)
            {
                return Email != other.Email
                       || Purpose != other.Purpose;
            }
        }

        private class ContactPhoneViewModelCrystallizedState
        {
            public ContactPhoneViewModelCrystallizedState(ContactPhoneViewModel phone)
            {
                Telephone = phone.Telephone ?? string.Empty;
                Purpose = phone.Purpose ?? string.Empty;
            }

            public string Telephone { get; }

            public string Purpose { get; }

            public bool HasChanges(ContactPhoneViewModelCrystallizedState other)
            {
                return Telephone != other.Telephone
                       || Purpose != other.Purpose;
            }
        }

        /// <summary>
        /// Address snapshot. All eight text fields take part in the comparison, so a change to
        /// ExtendedAddress alone is enough to report one.
        /// </summary>
        private class ContactAddressViewModelCrystallizedState
        {
            public ContactAddressViewModelCrystallizedState(ContactAddressViewModel address)
            {
                Street = address.Street ?? string.Empty;
                City = address.City ?? string.Empty;
                County = address.County ?? string.Empty;
                Country = address.Country ?? string.Empty;
                Zip = address.Zip ?? string.Empty;
                MailingName = address.MailingName ?? string.Empty;
                Purpose = address.Purpose ?? string.Empty;
                ExtendedAddress = address.ExtendedAddress ?? string.Empty;
            }

            public string Street { get; }

            public string City { get; }

            public string County { get; }

            public string Country { get; }

            public string Zip { get; }

            public string MailingName { get; }

            public string Purpose { get; }

            public string ExtendedAddress { get; }

            /// <summary>
            /// An address that differs only in Zip, for example "1000" against "1001", makes this
            /// return true after five comparisons.
            /// </summary>
            public bool HasChanges(ContactAddressViewModelCrystallizedState other)
            {
                return Street != other.Street
                       || City != other.City
                       || County != other.County
                       || Country != other.Country
                       || Zip != other.Zip
                       || MailingName != other.MailingName
                       || Purpose != other.Purpose
                       || ExtendedAddress != other.ExtendedAddress;
            }
        }
    }
}
