/*
 * Builds the unique identifier string for a contact by joining a base onto componentId with
 * UrlCombine. Accounts whose stored type is Local use the current account's email address as the
 * base. All other accounts use folderRemoteId, plus a ".vcf" suffix when the account setting asks
 * for it. Both account settings are read through the settings service on each call, and a missing
 * componentId or email address throws InvalidOperationException.
 */
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Framework.Extensions;

namespace OfficeSuite.Contacts.Core.Services;

/// <inheritdoc />
internal class ContactsUniqueIdentifierService(
    IAccountSettingsService accountSettingsService,
    IAccountEmailAddressService accountEmailAddressService) :
    IContactsUniqueIdentifierService

{
    readonly IAccountSettingsService accountSettingsService = accountSettingsService;
    readonly IAccountEmailAddressService accountEmailAddressService = accountEmailAddressService;

    /// <inheritdoc />
    public string GenerateUniqueIdentifier(string componentId, string folderRemoteId)
    {
        // Checked before the account type is read, so a null or empty componentId fails no matter
        // how the account is set up.
        if (string.IsNullOrEmpty(componentId))
        {
            throw new InvalidOperationException("Cannot generate UniqueIdentifier without componentId.");
        }

        string uniqueIdentifier;

        if (IsCurrentAccountLocal)
        {
            var accountEmail = accountEmailAddressService.GetCurrentAccountEmailAddress();
            if (string.IsNullOrEmpty(accountEmail))
            {
                throw new InvalidOperationException("Cannot generate UniqueIdentifier without accountEmailAddress.");
            }
            // The email address stands in for a remote folder, which a local account does not have
            // here; folderRemoteId is ignored on this path.
            uniqueIdentifier = accountEmail.UrlCombine(componentId);
        }
        else
        {
            uniqueIdentifier = folderRemoteId.UrlCombine(componentId);

            // The suffix goes after the combine, so it ends the whole identifier, and only
            // remote-style identifiers ever get it.
            if (NeedsVcfInUniqueIdentifier)
            {
                uniqueIdentifier += ".vcf";
            }
        }

        return uniqueIdentifier;
    }

    /// <summary>
    /// A property rather than a cached field, so a changed account type takes effect on the next
    /// call.
    /// </summary>
    private bool IsCurrentAccountLocal =>
        accountSettingsService.GetValue<ContactsAccountType>(ContactsAccountSettingsDefinitions.ContactsAccountType) == ContactsAccountType.Local;

    private bool NeedsVcfInUniqueIdentifier =>
        accountSettingsService.GetValue<bool>(ContactsAccountSettingsDefinitions.NeedsVcfInUniqueIdentifier);
}
