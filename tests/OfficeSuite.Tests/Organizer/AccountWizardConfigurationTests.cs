using System;
using System.Linq;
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
    /// forwards starting with the application store's default signature.
    /// </summary>
    public class AccountWizardConfigurationTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();

        public void Dispose() => fixture.Dispose();

        /// <summary>
        /// What the manual setup pages leave in the wizard's context for a POP3 account.
        /// </summary>
        internal static AccountWizardContext ManualSetup()
        {
            var context = new AccountWizardContext { ManualSetup = true };
            context.MailPersonalData.EmailAddress = "ann@example.org";
            context.MailPersonalData.DisplayName = "Ann";
            context.MailPersonalData.Credentials = new MailCredentialsPair(new MailCredentials("ann", "in-secret"), new MailCredentials("ann@example.org", "out-secret"));
            context.MailSettings = new MailConnectionSettingsPair(
                new MailConnectionSettings(new MailServerSettings(ServerType.Pop3, "pop.example.org", 995, MailSecureSocketOptions.SslTlsOnConnect), true, false, Enumerable.Empty<string>(), true),
                new MailConnectionSettings(new MailServerSettings(ServerType.Smtp, "smtp.example.org", 587, MailSecureSocketOptions.StartTls), true, false, Enumerable.Empty<string>(), false));
            return context;
        }

        [Fact]
        public void A_manually_set_up_account_becomes_its_mail_configuration_with_the_default_signature()
        {
            Assert.All(new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(),
                result => Assert.True(result.IsSuccessful));
            using var store = new AppStoreDbContext(new DataSource(fixture.FileProvider.GetApplicationStoreFileName(), "main"), DataConnectionOptions.Blocking, fixture.Logger);
            var signature = new Signature { Name = "Default", Type = SignatureFlags.SystemDefault, Content = "<p>Sent</p>" };
            store.Signatures.Insert(new[] { signature });

            var context = ManualSetup();
            context.ExcludedCertificatesSession.Add("AB12");

            var made = new AccountConfigurationContextFactory(new SignatureService(store)).CreateAccountContext(context);

            Assert.Equal(AccountType.Mail, made.AccountType);
            Assert.Equal("Ann", made.DisplayName);
            var mail = Assert.IsType<MailAccountConfiguration>(Assert.Single(made.AccountConfigurations));
            Assert.Equal(MailAccountType.Pop3, mail.MailAccountType);
            Assert.Same(context.MailSettings, mail.MailSettings);
            Assert.Equal("ann@example.org", mail.MailAddress);
            Assert.Equal(("ann", "in-secret", true), (mail.IncomingUsername, mail.IncomingPassword, mail.IncomingRequiresAuthentication));
            Assert.Equal(("ann@example.org", "out-secret", false), (mail.OutgoingUsername, mail.OutgoingPassword, mail.OutgoingRequiresAuthentication));
            Assert.Equal(new[] { "AB12" }, mail.ExcludedCertificatesSession);
            Assert.False(mail.NoCredentials);
            Assert.NotEqual(0UL, signature.Id);
            Assert.Equal(new[] { signature.Id, signature.Id, signature.Id }, new[] { mail.NewMailSignatureId, mail.ReplySignatureId, mail.ForwardSignatureId });
        }
    }
}
