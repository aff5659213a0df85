/*
 * Turns on contacts for an existing mail account when its mail account store migrates across
 * settings.InitialContactsMigration. Execute first ORs the Contacts flag into the stored account
 * type. It then takes the host of the stored mail address and looks it up in the contacts host
 * data. An unknown host gets the OSCardDAV account type, and any known host gets CustomCardDAV. A
 * known host without OAuth also has its server address, capability flags and field limits copied
 * into account settings, and the incoming mail password is saved as the contacts password.
 */
using System;
using System.Linq;
using System.Net.Mail;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    internal class ContactsInitialMigrationActionHandler : IAccountStoreMigrationActionHandler
    {
        private readonly IGlobalSettings settings;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IContactsHostDataService contactsHostDataService;
        private readonly IContactsCredentialsManager contactsCredentialsManager;
        private readonly IMailCredentialsManager mailCredentialsManager;

        public ContactsInitialMigrationActionHandler(
            IGlobalSettings settings,
            IAccountSettingsService accountSettingsService,
            IContactsHostDataService contactsHostDataService,
            IContactsCredentialsManager contactsCredentialsManager,
            IMailCredentialsManager mailCredentialsManager)
        {
            this.settings = settings;
            this.accountSettingsService = accountSettingsService;
            this.contactsHostDataService = contactsHostDataService;
            this.contactsCredentialsManager = contactsCredentialsManager;
            this.mailCredentialsManager = mailCredentialsManager;
        }
        
        public bool CanExecute(MigrationResult migrationResult)
        {
            // OldVersion > 0 excludes migrations from version 0. If the threshold were 10, then 4
            // → 11 runs, while 10 → 11 does not.
            return migrationResult.IsSuccessful
                   && migrationResult.DatabaseType == DbContextType.MailAccountStore
                   && migrationResult.OldVersion > 0
                   && migrationResult.OldVersion < this.settings.InitialContactsMigration
                   && migrationResult.NewVersion >= this.settings.InitialContactsMigration;
        }
        public void Execute(MigrationResult migrationResult)
        {
            // Read the account type
            var accountType = this.accountSettingsService.GetValue(AccountSettingsDefinitions.AccountType);

            // Set AccountType to include contacts = 4
            accountType |= AccountType.Contacts;
            // The bitwise OR keeps any flags already present, and if Contacts is already set the
            // stored value is unchanged.
            accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, accountType);


            // Set the correct settings based on host
            var mailAddress = accountSettingsService.GetValue(MailAccountSettingsDefinitions.MailAddress);
            // The MailAddress constructor throws if the stored address is null, empty or not a
            // valid address. By then the account type above has already been written.
            var emailHost = new MailAddress(mailAddress).Host;
            // Only the first match is used. With no match, hostData stays null and the OSCardDAV
            // default below stays in force.
            var hostData = this.contactsHostDataService.GetHostDataMatches(emailHost).FirstOrDefault();
            
            // If the host is not recognized, we use default settings
            // This means that we just set OS CardDAV server for emails to login on
            var contactsAccountType = ContactsAccountType.OSCardDAV;
            
            // Where host is recognized, we use custom hosts and OAuth settings if needed
            if (hostData != null)
            {
                // Known hosts become CustomCardDAV whether or not they use OAuth. For OAuth hosts,
                // none of the server settings below are written here.
                contactsAccountType = ContactsAccountType.CustomCardDAV;
                if (!hostData.SupportsOAuth)
                {
                    // Handle host data that contains mail address placeholder
                    // Most domains do not need mail address placeholder to be replaced, but some do
                    var serverAddress = hostData.ContactsHost?.Contains("{0}") == true
                        ? string.Format(hostData.ContactsHost, mailAddress)
                        : hostData.ContactsHost;

                    // When ContactsHost contains {0}, string.Format puts the full mail address in
                    // its place. A host without {0} is stored as is, and a null ContactsHost
                    // stores null because the ?. test is not true.
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.ContactsServerAddress, serverAddress);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.NeedsPurposeForPhone, hostData.NeedsPurposeForPhone);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.NeedsPurposeForAddress, hostData.NeedsPurposeForAddress);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.SupportsFolderManipulation, hostData.SupportsFolderManipulation);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.ReadonlyFolders, hostData.ReadonlyFolders);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.CustomInstantMessengerExtension, hostData.CustomInstantMessengerExtension);
                    // Each of the three max counts falls back to the definition's DefaultValue
                    // when the host gives null, so a value is written either way.
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.MaxEmailsCount, hostData.MaxEmailsCount ?? ContactsAccountSettingsDefinitions.MaxEmailsCount.DefaultValue);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.MaxAddressesCount, hostData.MaxAddressesCount ?? ContactsAccountSettingsDefinitions.MaxAddressesCount.DefaultValue);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.MaxPhonesCount, hostData.MaxPhonesCount ?? ContactsAccountSettingsDefinitions.MaxPhonesCount.DefaultValue);
                    accountSettingsService.SetValue(
                        OfficeSuite.Contacts.Common.ContactsAccountSettingsDefinitions.NeedsVcfInUniqueIdentifier, hostData.NeedsVcfInUniqueIdentifier);
                }
            }

            // Set contacts settings based on host data
            accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.ContactsAccountType, contactsAccountType);
            // The display name is set to the full mail address for every host, including unknown
            // and OAuth ones.
            accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.ContactsDisplayName, mailAddress);

            // Save credentials for contacts if needed - so password is the same
            if (migrationResult.Account != null && hostData != null && !hostData.SupportsOAuth)
            {
                // Credentials are copied only for a known host without OAuth, and only when the
                // result carries an Account. Other cases store no contacts password here.
                var guid = migrationResult.Account.Guid;
                var mailCredentials = this.mailCredentialsManager.GetCredentials(guid, MailConnectionDirection.In);
                // The incoming-direction mail password is saved for contacts together with the
                // mail address, under the same account Guid.
                contactsCredentialsManager.SaveCredentials(guid, mailAddress, mailCredentials.Password);
            }
        }
    }
}
