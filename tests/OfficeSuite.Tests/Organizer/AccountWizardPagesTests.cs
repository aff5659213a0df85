using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.App;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Organizer.Shell;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// The account wizard as the Organizer's registrations make it (099's AddWizard with its pages' registrations, the
    /// known hosts of 071's MailHostsData resource, 107's OAuth providers), walked page by page as its window's buttons do,
    /// over the application that its composition root joins. The test adds what the program's own registrations give
    /// (settings, logger, storage, the main thread).
    /// </summary>
    [Collection("ServiceLocator")]
    public class AccountWizardPagesTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        private (OfficeSuite.DependencyInjection.IServiceProvider Provider, IDisposable Container) Started()
        {
            var scope = MailAccountRegistrationTests.ApplicationServices(fixture, mainThread);
            // 073's registrations, which give each mail account the indexer of its kind (an IMAP account's MailAccountIndexer).
            OfficeSuite.Mail.Wpf.RegistrationExtensions.AddMailPresentationServices(scope.Services);
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.AddOrganizerShellApplicationServices();
            scope.Services.AddOrganizerPresentationServices();
            // The program's main thread (005's dispatcher is WPF's, which Mono has not): a thread of the test's own; and the
            // user of the free tier (005's user manager asks the account service).
            scope.Services.AddSingleton<OfficeSuite.Organizer.Common.Interfaces.IDispatcher>(new MailAccountRegistrationTests.MainThreadDispatcher(mainThread));
            scope.Services.AddSingleton<OfficeSuite.Organizer.Common.Interfaces.IUserManager>(new MailAccountRegistrationTests.FreeUserManager());
            // 104's common registrations: the way back to the app from the browser's sign-in.
            scope.Services.AddTransient<global::QuareFen.Core.Contracts.Interfaces.IReturnToApp, MiraLor.BrivoVia.Upgrade.DraraTorBackToAppProtocolService>();
            scope.Services.AddTransient(_ => new Func<MiraLor.ApplicationID>(() => MiraLor.EldaNix.ApplicationID));
            scope.AddMailAutoConfigurationServices();
            // 099's AddOrganizerAppApplicationServices: the account wizard and the known hosts' provider.
            scope.AddWizard<AccountWizardPage, AccountWizardContext, AccountWizardPageFactoryMap, AccountWizardPageStrategy, AccountWizardMainViewModel>(
                wizardScope => wizardScope.Services.AddWizardScopeRegistrations());
            scope.Services.AddSingleton<OfficeSuite.Organizer.Wpf.Setup.IAccountHostDataProvider, OfficeSuite.Organizer.App.Setup.AccountHostDataProvider>();
            // The Organizer's settings file (099's RegisterApplicationSettingsDependencies), in the test's data folder.
            scope.Services.AddSingleton<OfficeSuite.Settings.IApplicationSettingsRepository>(new OfficeSuite.Settings.ApplicationSettingsRepository(System.IO.Path.Combine(fixture.Settings.DataDirectory, "mail-settings.dat"), null));
            // The UI language that the user chose (104's store reads Windows' registry, which Mono has not): English.
            scope.Services.AddSingleton<MiraLor.Localization.IUILanguageStore>(new English());
            // The analytics service's tracker (104's sends to GA4, an outside service): none is sent here.
            scope.Services.AddSingleton<MiraLor.Utils.Analytics.IAnalyticsTracker>(new Untracked());
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            var container = scope.BuildContainer();
            // The program's start runs the application (its stored accounts, the local and the temp one among them) on its
            // main thread before the wizard opens.
            Assert.True(mainThread.Factory.StartNew(() => container.ServiceProvider.GetService<IApplication>().RunAsync()).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            return (container.ServiceProvider, container);
        }

        private sealed class English : MiraLor.Localization.IUILanguageStore
        {
            public global::QuareFen.Wpf.DisplayLanguageDetails GetLanguage() => new global::QuareFen.Wpf.DisplayLanguageDetails("English", "en-US");

            public bool SetLanguage(global::QuareFen.Wpf.DisplayLanguageDetails language) => false;
        }

        private sealed class Untracked : MiraLor.Utils.Analytics.IAnalyticsTracker
        {
            public void TrackEvent(string name)
            {
            }

            public void TrackEvent(string name, System.Collections.Generic.Dictionary<string, object> parameters)
            {
            }
        }

        private AccountWizardMainViewModel Wizard(OfficeSuite.DependencyInjection.IServiceProvider provider)
            => mainThread.Factory.StartNew(() => provider.GetService<Func<AccountWizardMainViewModel>>()()).Result;

        /// <summary>
        /// Runs a page's Next button on the main thread and waits until the wizard shows the expected page.
        /// </summary>
        private void Next(AccountWizardMainViewModel wizard, Action<OfficeSuite.Framework.Wpf.Wizard.Services.WizardPage<AccountWizardPage, AccountWizardContext>> fill, AccountWizardPage expected)
        {
            mainThread.Factory.StartNew(() =>
            {
                var page = wizard.CurrentWizardPage;
                fill(page);
                ((OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base.AccountPageViewModel)page).NextCommand.Execute();
            }).Wait();
            WaitFor(() => wizard.CurrentWizardPageType == expected, $"the {expected} page, not {wizard.CurrentWizardPageType}");
        }

        private void WaitFor(Func<bool> condition, string what)
        {
            for (var deadline = DateTime.UtcNow.AddSeconds(60); !condition(); Thread.Sleep(100))
                Assert.True(DateTime.UtcNow < deadline, "Waited for " + what + "; logged: " + string.Join(" | ", fixture.Logger.Entries.ToArray()));
        }

        /// <summary>
        /// An address of a known host (Gmail, from the MailHostsData resource) signs in with OAuth: Next goes to the OAuth
        /// page, which opens Google's sign-in for the address; a sign-in that the user refuses leads back to the Welcome page.
        /// </summary>
        [Fact]
        public async Task An_address_of_a_known_host_goes_on_to_its_providers_sign_in()
        {
            var (provider, container) = Started();
            using var _ = container;
            var wizard = Wizard(provider);

            Next(wizard, page => ((WelcomePage)page).EmailAddress = "ann@gmail.com", AccountWizardPage.OAuthSetup);

            Assert.True(wizard.Context.IsKnownServer);
            Assert.Equal(ServerProviderType.Gmail, wizard.Context.ServerProviderType);
            Assert.Equal(("imap.gmail.com", 993, MailSecureSocketOptions.SslTlsOnConnect),
                (wizard.Context.MailSettings.IncomingSettings.ServerSettings.ServerAddress, wizard.Context.MailSettings.IncomingSettings.ServerSettings.ServerPort,
                 wizard.Context.MailSettings.IncomingSettings.ServerSettings.SocketOptions));
            // The OAuth page starts the sign-in after it shows; until then the service has no address (null, not a task).
            var oauth = provider.GetService<IOAuthService>();
            WaitFor(() => oauth.GetCurrentAuthorizationUrl() != null, "the sign-in to start");
            string url = await oauth.GetCurrentAuthorizationUrl();
            Assert.StartsWith("https://accounts.google.com/o/oauth2/v2/auth?", url);
            Assert.Contains("login_hint=ann%40gmail.com", url);

            string redirect = Uri.UnescapeDataString(url.Split('&').First(p => p.StartsWith("redirect_uri=")).Substring("redirect_uri=".Length));
            using (var browser = new HttpClient())
                await browser.GetStringAsync(redirect + "?error=access_denied");
            WaitFor(() => wizard.CurrentWizardPageType == AccountWizardPage.Welcome, "the Welcome page after the refused sign-in");
        }

        /// <summary>
        /// An address with no host is the mistake that the Welcome page tells of: Next stays on the page with the notice.
        /// </summary>
        [Fact]
        public void An_address_with_no_host_keeps_the_wizard_on_its_welcome_page_with_the_notice()
        {
            var (provider, container) = Started();
            using var _ = container;
            var wizard = Wizard(provider);
            var welcome = mainThread.Factory.StartNew(() => (WelcomePage)wizard.CurrentWizardPage).Result;

            mainThread.Factory.StartNew(() =>
            {
                welcome.EmailAddress = "ann@";
                welcome.NextCommand.Execute();
            }).Wait();

            Assert.Equal(AccountWizardPage.Welcome, wizard.CurrentWizardPageType);
            Assert.Equal(new[] { global::QuareFen.Localization.Resources.SharedStrings.InvalidEmail },
                welcome.GetErrors(nameof(WelcomePage.EmailAddress)).Cast<object>().Select(error => error.ToString()));
        }

        /// <summary>
        /// The manual setup against the local dovecot, as its pages' buttons run it: Welcome (set up manually), Other
        /// server, the name and password, the IMAP and SMTP servers that the page tests, then the finish page, which
        /// stores the account.
        /// </summary>
        private AccountWizardMainViewModel SetUpManually(OfficeSuite.DependencyInjection.IServiceProvider provider, DovecotServer mail)
        {
            var wizard = AtManualSetup(provider);
            Next(wizard, page =>
            {
                var manual = (ManualSetupPage)page;
                manual.IncomingServer.IncomingMail = manual.IncomingServer.MailTypes.First(type => type.EnumValue == MailAccountType.Imap);
                manual.IncomingServer.SecurityType = manual.IncomingServer.SecurityTypes.First(type => type.EnumValue == MailSecureSocketOptions.None);
                (manual.IncomingServer.ServerAddress, manual.IncomingServer.ServerPort, manual.IncomingServer.Username) = ("127.0.0.1", mail.ImapPort, "ann");
                manual.OutgoingServer.SecurityType = manual.OutgoingServer.SecurityTypes.First(type => type.EnumValue == MailSecureSocketOptions.None);
                (manual.OutgoingServer.ServerAddress, manual.OutgoingServer.ServerPort, manual.OutgoingServer.Username, manual.OutgoingServer.Password) = ("127.0.0.1", mail.SubmissionPort, "ann", "secret");
            }, AccountWizardPage.Finish);
            WaitFor(() => wizard.Account != null, "the stored account");
            return wizard;
        }

        /// <summary>
        /// The wizard on the manual setup page: Welcome (set up manually), Other server, the name and password.
        /// </summary>
        private AccountWizardMainViewModel AtManualSetup(OfficeSuite.DependencyInjection.IServiceProvider provider)
        {
            var wizard = Wizard(provider);
            Next(wizard, page =>
            {
                ((WelcomePage)page).EmailAddress = "ann@example.org";
                ((WelcomePage)page).ManualSetup = true;
            }, AccountWizardPage.ChooseKnownServer);
            mainThread.Factory.StartNew(() => ((ChooseKnownServerPage)wizard.CurrentWizardPage).ProviderSelectedCommand.Execute(ServerProviderType.Other)).Wait();
            WaitFor(() => wizard.CurrentWizardPageType == AccountWizardPage.AutomaticSetup, "the password page");
            Next(wizard, page =>
            {
                ((AutomaticSetupPage)page).DisplayName = "Ann";
                ((AutomaticSetupPage)page).Password = "secret";
            }, AccountWizardPage.ManualSetup);
            return wizard;
        }

        /// <summary>
        /// SSL/TLS on connect for the outgoing server brings SMTP's implicit-TLS port, 465.
        /// </summary>
        [Fact]
        public void The_manual_setup_gives_the_outgoing_server_on_connect_TLS_its_port()
        {
            var (provider, container) = Started();
            using var _ = container;
            var manual = (ManualSetupPage)AtManualSetup(provider).CurrentWizardPage;

            mainThread.Factory.StartNew(() => manual.OutgoingServer.SecurityType = manual.OutgoingServer.SecurityTypes.First(type => type.EnumValue == MailSecureSocketOptions.SslTlsOnConnect)).Wait();

            Assert.Equal(465, manual.OutgoingServer.ServerPort);
        }

        /// <summary>
        /// STARTTLS for the incoming IMAP server brings IMAP's plain port, 143, where STARTTLS is offered.
        /// </summary>
        [Fact]
        public void The_manual_setup_gives_the_incoming_server_STARTTLS_its_port()
        {
            var (provider, container) = Started();
            using var _ = container;
            var manual = (ManualSetupPage)AtManualSetup(provider).CurrentWizardPage;

            mainThread.Factory.StartNew(() => manual.IncomingServer.SecurityType = manual.IncomingServer.SecurityTypes.First(type => type.EnumValue == MailSecureSocketOptions.StartTls)).Wait();

            Assert.Equal(143, manual.IncomingServer.ServerPort);
        }

        /// <summary>
        /// The account set up manually is stored, and its mail account brings the server's folders.
        /// </summary>
        [Fact]
        public void A_manually_set_up_account_is_stored_with_its_mail_account_at_the_server()
        {
            using var mail = new DovecotServer();
            var (provider, container) = Started();
            using var _ = container;

            var wizard = SetUpManually(provider, mail);

            var application = provider.GetService<IApplication>();
            Assert.Equal(wizard.Account, application.GetAccountByEmailAddress("ann@example.org"));
            var mailAccount = application.GetAccount<IMailAccount>(wizard.Account);
            Assert.IsType<ImapMailAccount>(mailAccount);
            WaitFor(() => mailAccount.Folders.InboxFolder != null, "the server's inbox in the account's store");
        }

        /// <summary>
        /// The finish page's "Add calendar account" after the manual setup: the CalDAV server and login that the calendar
        /// page takes (the local radicale, tested there) lead back to Finish, which gives the account that calendar in place
        /// of the one on the device, with its root folder when the account's listeners hear of it again, and its folders
        /// synced from the server (the root is the user's calendar home there).
        /// </summary>
        [Fact]
        public void A_calendar_added_on_the_finish_page_becomes_the_accounts_caldav_calendar()
        {
            using var mail = new DovecotServer();
            using var dav = new RadicaleServer();
            var (provider, container) = Started();
            using var _ = container;
            var wizard = SetUpManually(provider, mail);
            var finish = (FinishPage)wizard.CurrentWizardPage;
            WaitFor(() => finish.CanGoToInbox, "the account's first finish");
            var application = provider.GetService<IApplication>();
            var heard = new System.Collections.Concurrent.ConcurrentQueue<(OfficeSuite.Calendar.Common.Enums.CalendarAccountType, object)>();
            application.AccountAdded += (sender, e) =>
            {
                var calendar = application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(e.Account);
                heard.Enqueue((calendar.CalendarAccountType, calendar.Folders.GetRootFolder()));
            };

            mainThread.Factory.StartNew(() => finish.AddCalendarAccountCommand.Execute()).Wait();
            WaitFor(() => wizard.CurrentWizardPageType == AccountWizardPage.CalendarCredentials, "the calendar page");
            Next(wizard, page =>
            {
                var calendarPage = (CalendarCredentialsPage)page;
                (calendarPage.ServerUrl, calendarPage.Username, calendarPage.Password) = (dav.Url + "ann/", "ann", "secret");
            }, AccountWizardPage.Finish);
            WaitFor(() => !heard.IsEmpty && !((FinishPage)wizard.CurrentWizardPage).IsLoading, "the account's calendar on the server");

            var (type, root) = Assert.Single(heard);
            Assert.Equal(OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav, type);
            Assert.NotNull(root);
            Assert.Equal(OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav, application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(wizard.Account).CalendarAccountType);
            Assert.Equal("/ann/", application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(wizard.Account).Folders.GetRootFolder().RemoteId);
        }

        /// <summary>
        /// A new mail of the account that the wizard set up, composed and sent as the compose window's Send does it
        /// (ComposeEmailViewModel's load, save and send, through the composition services that the mail core registers;
        /// the view model itself is WPF's, its constructor on WindowsBase's WeakEventManager, which Mono has not): the
        /// composition is saved as a draft of the account, moved to its outbox and sent, and reaches the server, which
        /// hands it on.
        /// </summary>
        [Fact]
        public void A_composed_mail_saved_and_sent_as_the_compose_windows_Send_does_reaches_the_server()
        {
            using var sink = new SmtpSink();
            using var mail = new DovecotServer(sink.Port);
            // The server's drafts and sent folders, as another client made them.
            using (var client = new MailKit.Net.Imap.ImapClient())
            {
                client.Connect("127.0.0.1", mail.ImapPort, MailKit.Security.SecureSocketOptions.None);
                client.Authenticate("ann", "secret");
                client.GetFolder(client.PersonalNamespaces[0]).Create("Drafts", true);
                client.GetFolder(client.PersonalNamespaces[0]).Create("Sent", true);
                client.Disconnect(true);
            }
            var (provider, container) = Started();
            using var _ = container;
            var account = SetUpManually(provider, mail).Account;
            var application = provider.GetService<IMailApplication>();
            var mailAccount = application.GetAccount<IMailAccount>(account);
            WaitFor(() => mailAccount.Folders.DraftsFolder != null, "the server's drafts folder in the account's store");

            Assert.True(mainThread.Factory.StartNew(async () =>
            {
                // LoadMessageAsync: the new message in the temp account's composition folder, its composition data.
                var newMessage = application.MailComposition.CreateNewMessage(account);
                var data = await application.MailComposition.GetMailCompositionDataAsync(newMessage, null, OfficeSuite.Mail.Core.Enums.MailComposeType.New);
                var composition = provider.GetService<Func<OfficeSuite.Organizer.Common.Data.AccountItem, OfficeSuite.Mail.Core.MailComposition.IMailMessageComposition>>()(newMessage);
                composition.MessageId = data.MessageId;
                composition.ComposeType = OfficeSuite.Mail.Core.Enums.MailComposeType.New;
                composition.References = data.References;
                composition.AddAddress(new MailMessageAddress(mailAccount.MailAddress, mailAccount.DisplayName), OfficeSuite.Mail.Common.Enums.MailMessageSummaryAddressTypes.From);
                // What the user typed: the recipient, the subject and the body.
                composition.InsertAddress(0, new MailMessageAddress("bob@example.org", "Bob"), OfficeSuite.Mail.Common.Enums.MailMessageSummaryAddressTypes.To);
                composition.Subject = "Lunch on Friday";
                composition.Body = "<p>See you at noon.</p>";

                // SendMessageAsync: the temp copy, then the account's draft, moved to the outbox and sent.
                var saved = composition.DeepCloneMailMessageComposition();
                Assert.True((await provider.GetService<Func<OfficeSuite.Organizer.Common.Data.AccountItem, OfficeSuite.Mail.Core.Services.ICompositionMailMessageService>>()(newMessage).SaveAsync(saved)).Successfull);
                var draft = (await provider.GetService<Func<OfficeSuite.Organizer.Common.Data.AccountItem, OfficeSuite.Organizer.Common.Data.Account, OfficeSuite.Mail.Core.Services.ICompositionMailMessageService>>()(newMessage, account).SaveAsync(saved)).AccountMessage;
                Assert.NotEqual(0UL, mailAccount.MailMessages.MoveToOutbox((ulong)draft.Id));
                await mailAccount.SendOutboxMessages();
            }).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            var received = sink.WaitForMessage(TimeSpan.FromSeconds(60));
            Assert.Contains("Subject: Lunch on Friday", received);
            Assert.Contains("bob@example.org", received);
            Assert.Contains("See you at noon.", received);
        }
    }
}
