/*
 * Maps contact data between the WPF view models and the storage entities. CopyTo writes each
 * scalar field from the view model onto an existing Contact. It then rebuilds the email, phone and
 * address lists from the non-blank view model entries and marks the first of each with Preference
 * 1. Instant messenger and URL are kept as a single first entry through the private Update…From
 * helpers. The ToViewModel overloads convert entities back into view models.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

namespace OfficeSuite.Contacts.Wpf;

public static class ContactExtensions
{
    public static void CopyTo(this IContactViewModel viewModel, Contact entity)
    {
        // Folder is dereferenced directly, so it must be non-null before CopyTo is called.
        entity.FolderId = viewModel.Folder.FolderId;
        entity.Prefix = viewModel.Prefix;
        entity.FirstName = viewModel.FirstName;
        entity.MiddleName = viewModel.MiddleName;
        entity.LastName = viewModel.LastName;
        // DisplayName is taken as-is from the view model's FullName rather than built from the
        // name parts here.
        entity.DisplayName = viewModel.FullName;
        entity.Suffix = viewModel.Suffix;
        entity.Title = viewModel.JobTitle;
        entity.Organization = viewModel.Organization;
        entity.NickName = viewModel.NickName;
        entity.FileAs = viewModel.FileAs;
        entity.Birthday = viewModel.Birthday;
        entity.Comment = viewModel.Comment;

        #region Email

        // Old emails are discarded rather than merged, so the entity ends up holding exactly the
        // filtered view model entries in view model order.
        entity.Emails.Clear();

        // Deferred query, evaluated once by Any and again by Select, dropping null, empty or
        // whitespace addresses each time; e.g. entries "a@x", "  ", "b@x" yield two ContactEmail
        // objects with "a@x" first.
        var existingEmails = viewModel.Emails.Where(e => !string.IsNullOrWhiteSpace(e.Email));
        // Without this guard, First() below would throw on an empty list.
        if (existingEmails.Any())
        {
            entity.Emails.AddRange(
                existingEmails.Select(
                    e =>
                        new ContactEmail
                        {
                            Email = e.Email,
                            Purpose = e.Purpose,
                        }));

            // Set the primary email address
            // (system takes the first one as primary).
            entity.Emails.First().Preference = 1;
        }

        #endregion

        #region Phone

        // Same rebuild as emails: blank Telephone values are skipped and only the first kept
        // number is given Preference 1; the rest keep ContactTelephone's default.
        entity.Telephones.Clear();

        var existingPhones = viewModel.Phones.Where(e => !string.IsNullOrWhiteSpace(e.Telephone));
        if (existingPhones.Any())
        {
            entity.Telephones.AddRange(
                existingPhones.Select(
                    p =>
                        new ContactTelephone
                        {
                            Telephone = p.Telephone,
                            Purpose = p.Purpose,
                        }));

            // Set the primary telephone
            // (system takes the first one as primary).
            entity.Telephones.First().Preference = 1;
        }

        #endregion

        #region Address

        entity.Addresses.Clear();

        // The view model's IsNotEmpty decides which addresses survive; only those are converted
        // through ToEntity.
        var existingAddresses = viewModel.Addresses.Where(a => a.IsNotEmpty);
        if (existingAddresses.Any())
        {

            entity.Addresses.AddRange(
                existingAddresses.Select(a => a.ToEntity()));

            // Set the primary address
            // (system takes the first one as primary).
            entity.Addresses.First().Preference = 1;
        }

        #endregion

        #region IM

        // IM and URL are not cleared but synchronised in place on the first stored entry, so an
        // existing entity instance is reused when only its values change.
        entity.UpdateInstantMessengerFrom(viewModel.Im);

        #endregion

        #region URL

        entity.UpdateUrlFrom(viewModel.Url);

        #endregion
    }

    #region View model to Entity mappings

    #region Address

    /// <summary>
    /// Every address field goes to the view model constructor; unlike the IM and URL overloads
    /// there is no null check, so addressEntity must not be null.
    /// </summary>
    public static ContactAddressViewModel ToViewModel(this ContactAddress addressEntity)
    {
        var viewModel = new ContactAddressViewModel(addressEntity.Street,
                                                    addressEntity.City,
                                                    addressEntity.County,
                                                    addressEntity.Country,
                                                    addressEntity.Zip,
                                                    addressEntity.MailingName,
                                                    addressEntity.Purpose,
                                                    addressEntity.ExtendedAddress);

        return viewModel;
    }

    static ContactAddress ToEntity(this ContactAddressViewModel addressViewModel)
    {
        var addressEntity = new ContactAddress
        {
            Street = addressViewModel.Street,
            City = addressViewModel.City,
            County = addressViewModel.County,
            Country = addressViewModel.Country,
            Zip = addressViewModel.Zip,
            MailingName = addressViewModel.MailingName,
            Purpose = addressViewModel.Purpose,
            ExtendedAddress = addressViewModel.ExtendedAddress,
        };

        return addressEntity;
    }

    #endregion

    #region Instant Messenger

    public static ContactInstantMessengerViewModel ToViewModel(this ContactInstantMessenger imEntity)
    {
        // A null entity yields a view model from the parameterless constructor instead of
        // throwing.
        return imEntity is null
                   ? new ContactInstantMessengerViewModel()
                   : new ContactInstantMessengerViewModel(imEntity.Uin, imEntity.Purpose, imEntity.DisplayName);
    }

    static void UpdateInstantMessengerFrom(this Contact entity, ContactInstantMessengerViewModel imViewModel)
    {
        // A blank Uin means no messenger: only the first stored entry is removed, and the method
        // returns before anything else is changed.
        if (string.IsNullOrWhiteSpace(imViewModel.Uin))
        {
            var imEntity = entity.InstantMessengers.FirstOrDefault();
            if (imEntity is not null)
            {
                entity.InstantMessengers.Remove(imEntity);
            }

            return;
        }

        // For a non-blank Uin, the first entry is reused or a new one is added, then all three
        // fields are overwritten; entries after the first are neither read nor changed.
        var existingImEntity = entity.InstantMessengers.FirstOrDefault();
        if (existingImEntity is null)
        {
            existingImEntity = new ContactInstantMessenger();
            entity.InstantMessengers.Add(existingImEntity);
        }

        existingImEntity.Uin = imViewModel.Uin;
        existingImEntity.Purpose = imViewModel.Purpose;
        existingImEntity.DisplayName = imViewModel.DisplayName;
    }

    #endregion

    #region Url

    public static ContactUrlViewModel ToViewModel(this ContactUrl urlEntity)
    {
        // A null entity maps to an empty ContactUrlViewModel.
        return urlEntity is null
                   ? new ContactUrlViewModel()
                   : new ContactUrlViewModel(urlEntity.Url, urlEntity.Purpose);
    }

    static void UpdateUrlFrom(this Contact entity, ContactUrlViewModel urlViewModel)
    {
        // Mirrors UpdateInstantMessengerFrom: a blank Url removes the first stored URL; otherwise
        // the first URL is updated or created, copying only Url and Purpose.
        if (string.IsNullOrWhiteSpace(urlViewModel.Url))
        {
            var urlEntity = entity.Urls.FirstOrDefault();
            if (urlEntity is not null)
            {
                entity.Urls.Remove(urlEntity);
            }

            return;
        }

        var existingUrlEntity = entity.Urls.FirstOrDefault();
        if (existingUrlEntity is null)
        {
            existingUrlEntity = new ContactUrl();
            entity.Urls.Add(existingUrlEntity);
        }

        existingUrlEntity.Url = urlViewModel.Url;
        existingUrlEntity.Purpose = urlViewModel.Purpose;
    }

    #endregion

    #endregion
}
