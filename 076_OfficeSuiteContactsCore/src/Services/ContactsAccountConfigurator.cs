/*
 * Writes a contacts account's configuration into the account settings service and, unless the
 * configuration says no credentials are needed, stores a username and password through the
 * credentials store. The general account type and the contacts-specific keys all go through the
 * same settings service. The credentials step reads the access token already held in settings, so
 * an OAuth token must be stored before Configure runs for the password to be dropped.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Credentials;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Services;

public class ContactsAccountConfigurator : IAccountConfigurator
{
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IContactsAccountCredentials accountCredentials;

    public ContactsAccountConfigurator(IAccountSettingsService accountSettingsService,
        IContactsAccountCredentials accountCredentials)
    {
        this.accountSettingsService = accountSettingsService;
        this.accountCredentials = accountCredentials;
    }

    public bool Configure(IAccountConfiguration config)
    {
        // The cast throws InvalidCastException for any other IAccountConfiguration type, and a
        // null config fails on the first member access below.
        var contactsConfig = (ContactsAccountConfiguration)config;

        var accountType = accountSettingsService.GetValue(AccountSettingsDefinitions.AccountType);
        // Bitwise OR keeps the flags the account already has and adds Contacts, so repeating the
        // call leaves the value unchanged.
        accountType |= AccountType.Contacts;

        accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, accountType);

        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.ContactsAccountType,
            contactsConfig.ContactsAccountType);

        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.ContactsDisplayName,
            contactsConfig.DisplayName ?? string.Empty);

        // A '{0}' placeholder in the address is filled with the display name. For example, a path
        // ending '/books/{0}/' with name 'work' becomes '/books/work/', and a null name fills it
        // with an empty string.
        var updatedServerAddress =
            contactsConfig.ContactsServerAddress?.Contains("{0}") == true
            ? string.Format(contactsConfig.ContactsServerAddress, contactsConfig.DisplayName)
            : contactsConfig.ContactsServerAddress;

        accountSettingsService.SetValue(
            ContactsAccountSettingsDefinitions.ContactsServerAddress,
            updatedServerAddress);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.NeedsPurposeForPhone,
            contactsConfig.NeedsPurposeForPhone);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.NeedsPurposeForAddress,
            contactsConfig.NeedsPurposeForAddress);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.SupportsFolderManipulation,
            contactsConfig.SupportsFolderManipulation);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.ReadonlyFolders,
            contactsConfig.ReadonlyFolders);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.CustomInstantMessengerExtension,
            contactsConfig.CustomInstantMessengerExtension);
        // A missing limit falls back to the setting's declared default rather than being stored as
        // null.
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.MaxEmailsCount,
            contactsConfig.MaxEmailsCount ?? ContactsAccountSettingsDefinitions.MaxEmailsCount.DefaultValue);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.MaxAddressesCount,
            contactsConfig.MaxAddressesCount ?? ContactsAccountSettingsDefinitions.MaxAddressesCount.DefaultValue);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.MaxPhonesCount,
            contactsConfig.MaxPhonesCount ?? ContactsAccountSettingsDefinitions.MaxPhonesCount.DefaultValue);
        accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.NeedsVcfInUniqueIdentifier,
            contactsConfig.NeedsVcfInUniqueIdentifier);

        if (!contactsConfig.NoCredentials)
        {
            var isOAuth = !string.IsNullOrEmpty(accountSettingsService.GetValue(AccountSettingsDefinitions.AccessToken));
            var usernameToSave = contactsConfig.Username ?? string.Empty;
            // When an access token is present, the account is treated as OAuth and an empty
            // password is saved, while the username is still stored.
            var passwordToSave = isOAuth ? string.Empty : (contactsConfig.Password ?? string.Empty);

            accountCredentials.SaveCredentials(
                incomingUsername: usernameToSave,
                incomingPassword: passwordToSave);
        }

        // Returns true on every path that completes; failures surface only as exceptions.
        return true;
    }
}
