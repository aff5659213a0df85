/*
 * Migrates mail accounts to server-backed calendar (CalDav) and contacts (CardDav) services by
 * building service configurations and passing them to the application's ReconfigureAccount.
 * TryMigrateMailAccounts wraps each account awaiting migration in a view model, keeps only hosts
 * with calendar data that do not use OAuth, and tests a basic login with the incoming mail
 * password. On success it calls ConfigureCalendarAccount and marks the account Migrated.
 * ConfigureCalendarAndContactsAccounts turns per-service success flags into configurations,
 * reverting a failed service to Local when the existing account is not local. The class keeps no
 * state beyond its injected dependencies.
 */
using MiraLor.Utils.Analytics;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Mail.Core;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core;
using TCalendarAccount = OfficeSuite.Calendar.Core.CalendarAccount;
using TCalendarAccountConfiguration = OfficeSuite.Calendar.Core.CalendarAccountConfiguration;

namespace OfficeSuite.Organizer.Wpf.Services
{
    public class AccountMigrationService : IAccountMigrationService
    {
        /// <summary>
        /// Supplies the accounts awaiting migration and existing per-service accounts, and applies
        /// every reconfiguration.
        /// </summary>
        private readonly IMailApplication application;
        /// <summary>
        /// Maps a core Account to the view model that carries its host data, email and migration
        /// state.
        /// </summary>
        private readonly Func<Account, OrganizerAccountViewModel> organizerAccountViewModelFactory;
        private readonly ICalendarConnectionTester calendarConnectionTester;
        private readonly IAnalyticsTracker analyticsTracker;

        public AccountMigrationService(IMailApplication application,
            Func<Account, OrganizerAccountViewModel> organizerAccountViewModelFactory,
            ICalendarConnectionTester calendarConnectionTester,
            IAnalyticsTracker analyticsTracker)
        {
            this.application = application;
            this.organizerAccountViewModelFactory = organizerAccountViewModelFactory;
            this.calendarConnectionTester = calendarConnectionTester;
            this.analyticsTracker = analyticsTracker;
        }

        public async Task TryMigrateMailAccounts()
        {
            // Select is deferred, so the factory runs once per account as the loop reaches it, and
            // each account is wrapped in exactly one view model.
            IEnumerable<OrganizerAccountViewModel> accounts = application.AccountsToMigrate.Select(organizerAccountViewModelFactory);
            foreach (OrganizerAccountViewModel account in accounts)
            {
                // Accounts without calendar host data, or whose host supports OAuth, cannot use
                // the basic-credential test, so they are skipped and keep their current state.
                if (account.HostData.CalendarHostData is null || account.HostData.SupportsOAuth)
                {
                    continue;
                }

                // Null when the view model has no mail account; the null password is still passed
                // to the connection test.
                string password = account.MailAccount?.IncomingPassword;
                // Accounts are tested and configured one at a time, since each call is awaited
                // before the next account is read.
                var result = await calendarConnectionTester.TestBasicConnection(
                    account.HostData.CalendarHostData.CalendarHost,
                    account.Email,
                    password);

                // A failed test is not an error; the account keeps its state and may be tried
                // again on a later call.
                if (!result.IsSuccessful)
                {
                    continue;
                }

                // The email address doubles as the username for the basic-auth calendar login.
                await ConfigureCalendarAccount(account,
                    account.HostData.CalendarHostData.CalendarHost,
                    account.HostData.CalendarHostData.SupportsFolderManipulation,
                    account.Email,
                    password);

                // Set only after reconfiguration finishes; if ReconfigureAccount throws, the loop
                // ends and the remaining accounts are left unprocessed.
                account.State = OrganizerAccountState.Migrated;
            }
        }

        /// <summary>
        /// Reconfigures the account with a single CalDav configuration, using username as both Name
        /// and Username and the account email as display name; oAuthResult stays null for basic
        /// logins.
        /// </summary>
        public async Task ConfigureCalendarAccount(OrganizerAccountViewModel account, string calendarHost,
            bool supportsFolderManipulation, string username, string password, OAuthResult oAuthResult = null)
        {
            // Awaited before analytics, so the tracking event is sent only after the account has
            // been reconfigured.
            await application.ReconfigureAccount(account.Account, new AccountConfigurationContext(new List<IAccountConfiguration>
                {
                    new TCalendarAccountConfiguration()
                    {
                        Name = username,
                        CalendarServerAddress = calendarHost,
                        CalendarServersSupportsFolderCreation = supportsFolderManipulation,
                        DisplayName = account.Email,
                        Username = username,
                        Password = password,
                        CalendarAccountType = OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav,
                        NeedsImportFromLocalAccount = true
                    }
                })
            { OAuthResult = oAuthResult });

            // Tracking runs only when mail host data exists and reports the mail host as the
            // domain; any exception it throws is caught, so tracking cannot fail the method.
            try
            {
                if (account.HostData.MailHostData is not null)
                {
                    analyticsTracker.TrackEvent("migration_wizard",
                        new Dictionary<string, object> {
                            { "action", "Connect Calendar Completed" },
                            { "mail_account_domain", account.HostData.MailHostData.MailHost },
                        });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds up to two configurations, one per service. For example, calendarSuccess true and
        /// contactsSuccess false with an existing non-local contacts account yields a CalDav and a
        /// Local contacts configuration, applied in one ReconfigureAccount call.
        /// </summary>
        public async Task ConfigureCalendarAndContactsAccounts(OrganizerAccountViewModel account,
                                                                string username,
                                                                string password,
                                                                OAuthResult oAuthResult,
                                                                bool calendarSuccess,
                                                                bool contactsSuccess)

        {
            var serviceConfigurations = new List<IAccountConfiguration>();
            // When calendarSuccess is true, account.HostData.CalendarHostData must be non-null,
            // because its host and folder flag are read directly.
            if (calendarSuccess)
            {
                serviceConfigurations.Add(new TCalendarAccountConfiguration()
                {
                    Name = account.Email, // do not change this otherwise the calendars in calendar page will be duplicated
                    CalendarServerAddress = account.HostData.CalendarHostData.CalendarHost,
                    CalendarServersSupportsFolderCreation = account.HostData.CalendarHostData.SupportsFolderManipulation,
                    DisplayName = account.Email,
                    Username = username,
                    Password = password,
                    CalendarAccountType = OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav,
                    NeedsImportFromLocalAccount = true
                });
            }
            else
            {
                // `?.IsLocal == false` holds only for an existing non-local account; a missing or
                // already-local calendar account adds nothing.
                ICalendarAccount calendarAccount = application.GetAccount<ICalendarAccount>(account.Account);
                if (calendarAccount?.IsLocal == false)
                {
                    serviceConfigurations.Add(new TCalendarAccountConfiguration()
                    {
                        Name = account.Email, // do not change this otherwise the calendars in calendar page will be duplicated
                        DisplayName = account.Email,
                        CalendarAccountType = OfficeSuite.Calendar.Common.Enums.CalendarAccountType.Local,
                        CalendarServersSupportsFolderCreation = true,
                        NeedsImportFromLocalAccount = false
                    });
                }
            }

            if (contactsSuccess)
            {
                // When contactsSuccess is true, ContactsHostData must be non-null; each of its
                // host limits and flags is copied onto the CardDav configuration.
                var contactsHostData = account.ContactsHostData;

                serviceConfigurations.Add(new ContactsAccountConfiguration()
                {
                    ContactsAccountType = Contacts.Common.ContactsAccountType.CardDav,
                    Username = username,
                    Password = password,
                    DisplayName = account.Email,
                    ContactsServerAddress = contactsHostData.ContactsHost,
                    SupportsFolderManipulation = contactsHostData.SupportsFolderManipulation,
                    NeedsPurposeForAddress = contactsHostData.NeedsPurposeForAddress,
                    NeedsPurposeForPhone = contactsHostData.NeedsPurposeForPhone,
                    CustomInstantMessengerExtension = contactsHostData.CustomInstantMessengerExtension,
                    ReadonlyFolders = contactsHostData.ReadonlyFolders,
                    MaxEmailsCount = contactsHostData.MaxEmailsCount,
                    MaxAddressesCount = contactsHostData.MaxAddressesCount,
                    MaxPhonesCount = contactsHostData.MaxPhonesCount,
                    NeedsVcfInUniqueIdentifier = contactsHostData.NeedsVcfInUniqueIdentifier
                });
            }
            else
            {
                // Same rule as for calendars: only an existing non-local contacts account is
                // reverted to a Local configuration.
                IContactsAccount contactsAccount = application.GetAccount<IContactsAccount>(account.Account);
                if (contactsAccount?.IsLocal == false)
                {
                    serviceConfigurations.Add(new ContactsAccountConfiguration()
                    {
                        ContactsAccountType = Contacts.Common.ContactsAccountType.Local,
                        DisplayName = account.Email,
                        SupportsFolderManipulation = true
                    });
                }
            }

            // If both services failed and neither had a non-local account, the list is empty and
            // no reconfiguration call is made.
            if (serviceConfigurations.Any())
            {
                var context = new AccountConfigurationContext(serviceConfigurations)
                {
                    OAuthResult = oAuthResult
                };

                await application.ReconfigureAccount(account.Account, context);
            }
        }
    }
}
