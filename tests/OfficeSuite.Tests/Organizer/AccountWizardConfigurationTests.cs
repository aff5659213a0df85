using System;
using System.Linq;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// The account wizard's end (AccountWizardMainViewModel.FinishAsync): what the setup pages left in the wizard's
    /// context becomes the configuration that the application creates the account from, its new mail, replies and
    /// forwards starting with the application store's default signature, with a calendar and an address book on the device
    /// where the host has no server for them.
    /// </summary>
    public class AccountWizardConfigurationTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();

        public void Dispose() => fixture.Dispose();

        /// <summary>
        /// What the manual setup pages leave in the wizard's context for a POP3 (or, given, an IMAP) account.
        /// </summary>
        internal static AccountWizardContext ManualSetup(ServerType incoming = ServerType.Pop3)
        {
            var context = new AccountWizardContext { ManualSetup = true };
            context.MailPersonalData.EmailAddress = "ann@example.org";
            context.MailPersonalData.DisplayName = "Ann";
            context.MailPersonalData.Credentials = new MailCredentialsPair(new MailCredentials("ann", "in-secret"), new MailCredentials("ann@example.org", "out-secret"));
            context.MailSettings = new MailConnectionSettingsPair(
                new MailConnectionSettings(new MailServerSettings(incoming, "pop.example.org", 995, MailSecureSocketOptions.SslTlsOnConnect), true, false, Enumerable.Empty<string>(), true),
                new MailConnectionSettings(new MailServerSettings(ServerType.Smtp, "smtp.example.org", 587, MailSecureSocketOptions.StartTls), true, false, Enumerable.Empty<string>(), false));
            return context;
        }

        [Fact]
        public void A_manually_set_up_account_becomes_its_mail_configuration_with_the_default_signature_and_a_calendar_and_address_book_on_the_device()
        {
            Assert.All(new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(),
                result => Assert.True(result.IsSuccessful));
            using var store = new AppStoreDbContext(new DataSource(fixture.FileProvider.GetApplicationStoreFileName(), "main"), DataConnectionOptions.Blocking, fixture.Logger);
            var signature = new Signature { Name = "Default", Type = SignatureFlags.SystemDefault, Content = "<p>Sent</p>" };
            store.Signatures.Insert(new[] { signature });

            var context = ManualSetup();
            context.ExcludedCertificatesSession.Add("AB12");

            var made = new AccountConfigurationContextFactory(new SignatureService(store)).CreateAccountContext(context);

            Assert.Equal(AccountType.Mail | AccountType.Calendar | AccountType.Contacts, made.AccountType);
            Assert.Equal("Ann", made.DisplayName);
            Assert.Equal(3, made.AccountConfigurations.Count);
            var mail = Assert.IsType<MailAccountConfiguration>(made.AccountConfigurations[0]);
            Assert.Equal(MailAccountType.Pop3, mail.MailAccountType);
            Assert.Same(context.MailSettings, mail.MailSettings);
            Assert.Equal("ann@example.org", mail.MailAddress);
            Assert.Equal(("ann", "in-secret", true), (mail.IncomingUsername, mail.IncomingPassword, mail.IncomingRequiresAuthentication));
            Assert.Equal(("ann@example.org", "out-secret", false), (mail.OutgoingUsername, mail.OutgoingPassword, mail.OutgoingRequiresAuthentication));
            Assert.Equal(new[] { "AB12" }, mail.ExcludedCertificatesSession);
            Assert.False(mail.NoCredentials);
            Assert.NotEqual(0UL, signature.Id);
            Assert.Equal(new[] { signature.Id, signature.Id, signature.Id }, new[] { mail.NewMailSignatureId, mail.ReplySignatureId, mail.ForwardSignatureId });

            // The host has no calendar or contacts server: both are kept on the device, named by the address, their folders made freely.
            var calendar = Assert.IsType<OfficeSuite.Calendar.Core.CalendarAccountConfiguration>(made.AccountConfigurations[1]);
            Assert.Equal((CalendarAccountType.Local, "ann@example.org", "ann@example.org", true),
                (calendar.CalendarAccountType, calendar.Name, calendar.DisplayName, calendar.CalendarServersSupportsFolderCreation));
            var contacts = Assert.IsType<OfficeSuite.Contacts.Core.ContactsAccountConfiguration>(made.AccountConfigurations[2]);
            Assert.Equal((ContactsAccountType.Local, "ann@example.org", true), (contacts.ContactsAccountType, contacts.DisplayName, contacts.SupportsFolderManipulation));
        }
    }
}
