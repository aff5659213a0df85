using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using ListItemId = OfficeSuite.Organizer.Core.Data.ListItemId;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The Organizer's application as its composition root joins it (071's core, 098's mail core, then 066's
    /// AddOrganizerShellApplicationServices): an account added to the application gets its own scope, its organizer
    /// account and the mail account that its settings name. The test adds what the program's own registrations give
    /// (settings, logger, storage, the main thread).
    /// </summary>
    [Collection("ServiceLocator")]
    public class OrganizerShellRegistrationTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(8, "5f0c2d1e-0000-4000-8000-000000000008");
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        /// <summary>
        /// The application's registrations as the composition root joins them, over the migrated application store.
        /// </summary>
        private (OfficeSuite.DependencyInjection.IServiceProvider Provider, IDisposable Container) Started(bool credentialsInMemory = true)
        {
            var scope = MailAccountRegistrationTests.ApplicationServices(fixture, mainThread, credentialsInMemory);
            // 073's registrations, which give each mail account the indexer of its kind (an IMAP account's MailAccountIndexer).
            OfficeSuite.Mail.Wpf.RegistrationExtensions.AddMailPresentationServices(scope.Services);
            // 004's and 078's, as 099's DependencyConfig adds them: their search result lists among them.
            OfficeSuite.Calendar.Wpf.RegistrationExtensions.AddCalendarPresentationServices(scope.Services);
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.AddOrganizerShellApplicationServices();

            // The application store as the program's start leaves it.
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            var container = scope.BuildContainer();
            return (container.ServiceProvider, container);
        }

        /// <summary>
        /// The application with the account added, its settings naming the IMAP server of the given dovecot, if any.
        /// </summary>
        private (OfficeSuite.DependencyInjection.IServiceProvider Provider, IDisposable Container, IMailApplication Application) AddedAccount(DovecotServer mail = null, AccountType kinds = AccountType.Mail, string contactsServer = null)
        {
            var (provider, container) = Started();
            var application = Added(provider, account, mail, kinds, contactsServer);
            return (provider, container, application);
        }

        /// <summary>
        /// The account, its stores, settings and logins written as the account wizard writes them, added to the
        /// application on the main thread.
        /// </summary>
        private IMailApplication Added(OfficeSuite.DependencyInjection.IServiceProvider provider, Account account, DovecotServer mail = null, AccountType kinds = AccountType.Mail, string contactsServer = null)
        {
            // The account's stores and settings as the account wizard writes them.
            Assert.All(provider.GetService<OfficeSuite.Organizer.Core.Interfaces.IStorageManager>().MigrateAccountStorage(account), r => Assert.True(r.IsSuccessful));
            using (var store = new AccountSettingsDbContext(new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                DataConnectionOptions.Blocking, fixture.Logger))
            {
                var settings = new AccountSettingsService(fixture.Logger, store);
                settings.SetValue(AccountSettingsDefinitions.AccountType, kinds);
                settings.SetValue(ContactsAccountSettingsDefinitions.ContactsAccountType, contactsServer == null ? ContactsAccountType.Local : ContactsAccountType.CardDav);
                settings.SetValue(ContactsAccountSettingsDefinitions.ContactsServerAddress, contactsServer ?? string.Empty);
                settings.SetValue(MailAccountSettingsDefinitions.MailAccountType, MailAccountType.Imap);
                settings.SetValue(MailAccountSettingsDefinitions.MailAddress, "ann@example.org");
                if (mail != null)
                    MailAccountRegistrationTests.ServerSettings(settings, mail);
            }

            var credentials = provider.GetService<Func<Account, IAccountCredentials>>()(account);
            credentials.SaveIncomingCredentials("ann", "secret");
            credentials.SaveOutgoingCredentials("ann", "secret");
            provider.GetService<Func<Account, OfficeSuite.Contacts.Core.Credentials.IContactsAccountCredentials>>()(account).SaveCredentials("ann", "secret");
            // The program makes its application and accounts on its main thread, which their dispatchers belong to.
            var adding = mainThread.Factory.StartNew(() =>
            {
                var made = provider.GetService<IMailApplication>();
                made.AddAccount(account);
                return made;
            });
            Assert.True(adding.Wait(TimeSpan.FromSeconds(60)));
            return adding.Result;
        }

        private sealed class ComposeWindows : OfficeSuite.Organizer.App.IComposeWindowLauncher
        {
            public System.Collections.Generic.List<(IMailAccount Account, MimeKit.MimeMessage Message)> Launched { get; } = new();

            public void LaunchComposeWindow(IMailAccount mailAccount, MimeKit.MimeMessage mimeMessage) => Launched.Add((mailAccount, mimeMessage));
        }

        private sealed class ErrorDialogs : OfficeSuite.Organizer.Wpf.Windows.Services.IErrorDialogService
        {
            public System.Collections.Generic.List<string> Shown { get; } = new();

            public Task ShowDialog(string errorTitle, string errorMessage)
            {
                Shown.Add(errorTitle);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// What is shared with the Organizer (099's activation handler): text and files open a compose window of the
        /// default account with them; a share with no format that it reads opens none, nor do files past the attachments'
        /// size limit, which are told as an error; a clicked toast is handed to the toast activator.
        /// </summary>
        [Fact]
        public void Text_and_files_shared_with_the_Organizer_open_a_compose_window_of_the_default_account()
        {
            var (provider, container, application) = AddedAccount();
            using var _ = container;
            string file = System.IO.Path.Combine(fixture.FileProvider.GetFolderFullPath(account), "notes.txt");
            System.IO.File.WriteAllText(file, "agenda");
            var windows = new ComposeWindows();
            var errors = new ErrorDialogs();
            var toasts = new OfficeSuite.Organizer.Wpf.DesktopNotifications.ToastActivator();
            var handler = new OfficeSuite.Organizer.App.Core.ActivatedEventArgsHandler(fixture.Logger, toasts, new global::QuareFen.Telemetry.NullTelemetry(), windows, application, errors);
            Microsoft.Windows.AppLifecycle.AppActivationArguments Shared(System.Collections.Generic.Dictionary<string, object> formats) =>
                new(Microsoft.Windows.AppLifecycle.ExtendedActivationKind.ShareTarget, new global::Windows.ApplicationModel.Activation.ShareTargetActivatedEventArgs(
                    new global::Windows.ApplicationModel.DataTransfer.ShareTarget.ShareOperation(new global::Windows.ApplicationModel.DataTransfer.DataPackageView(formats))));

            handler.Handle(Shared(new()
            {
                [global::Windows.ApplicationModel.DataTransfer.StandardDataFormats.Text] = "See the notes",
                [global::Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems] = new global::Windows.Storage.IStorageItem[] { global::Windows.Storage.StorageFile.GetFileFromPathAsync(file).AsTask().Result },
            })).Wait();
            var (launchedAccount, message) = Assert.Single(windows.Launched);
            Assert.Same(application.GetMailAccount(application.DefaultAccount), launchedAccount);
            Assert.Equal("See the notes", message.TextBody);
            Assert.Equal("notes.txt", Assert.Single(message.Attachments).ContentDisposition.FileName);
            Assert.False(string.IsNullOrEmpty(message.MessageId));

            handler.Handle(Shared(new())).Wait();
            Assert.Single(windows.Launched);

            // Files of 20 MiB together are past the attachments' limit: the error is shown and no window opens.
            string large = System.IO.Path.Combine(fixture.FileProvider.GetFolderFullPath(account), "large.bin");
            using (var stream = System.IO.File.Create(large))
                stream.SetLength(20L * 1024 * 1024);
            handler.Handle(Shared(new()
            {
                [global::Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems] = new global::Windows.Storage.IStorageItem[] { global::Windows.Storage.StorageFile.GetFileFromPathAsync(large).AsTask().Result },
            })).Wait();
            Assert.Single(windows.Launched);
            Assert.Equal(new[] { OfficeSuite.Localization.Resources.OfficeStrings.OSM_ErrorMapiAttachmentsSizeTitle }, errors.Shown);

            GalreRex.DesktopNotifications.ActivationEventArgs told = null;
            toasts.Activated += (sender, e) => told = e;
            handler.Handle(new(Microsoft.Windows.AppLifecycle.ExtendedActivationKind.ToastNotification,
                new global::Windows.ApplicationModel.Activation.ToastNotificationActivatedEventArgs("[{\"Key\":\"AccountId\",\"Value\":\"8\"}]"))).Wait();
            Assert.Equal("8", Assert.Single(told.Data).Value);
        }

        private sealed class NoCalendarHosts : OfficeSuite.Calendar.Core.Interfaces.ICalendarHostDataService
        {
            public System.Collections.Generic.IEnumerable<OfficeSuite.Calendar.Common.DataTransfer.CalendarHostData> GetHostDataMatches(string calendarHost) =>
                Enumerable.Empty<OfficeSuite.Calendar.Common.DataTransfer.CalendarHostData>();
        }

        /// <summary>
        /// The sign-in change of a mail account whose login was refused (099's ChangeLoginViewModel): it shows the login
        /// of the connection asked for; an empty user name is the error that it checks for, and nothing changes; a new
        /// login, for a host of no known calendar data, changes that connection's login only, and the dialog ends as done.
        /// </summary>
        [Fact]
        public void A_changed_login_is_stored_for_the_connection_asked_and_an_empty_user_name_changes_nothing()
        {
            var (provider, container, application) = AddedAccount();
            using var _ = container;
            var mailAccount = application.GetMailAccount(account);
            var dialog = new OfficeSuite.Organizer.App.ViewModels.ChangeLoginViewModel(new NoCalendarHosts(), null, fixture.Logger, application, null)
            {
                ConnectionType = OfficeSuite.Organizer.Common.Enums.ConnectionType.Inbound,
            };
            dialog.Account = mailAccount;
            Assert.Equal("ann", dialog.Username);
            Assert.Equal("IMAP", dialog.ConnectionTypeText);

            dialog.Username = string.Empty;
            dialog.Password = "changed";
            dialog.ChangeLoginCommand.Execute();
            Assert.True(dialog.HasErrors);
            Assert.Null(dialog.DialogResult);
            Assert.Equal("secret", mailAccount.IncomingPassword);

            dialog.Username = "ann.b";
            dialog.ChangeLoginCommand.Execute();
            Assert.True(dialog.DialogResult);
            Assert.Equal(("ann.b", "changed"), (mailAccount.IncomingUsername, mailAccount.IncomingPassword));
            Assert.Equal(("ann", "secret"), (mailAccount.OutgoingUsername, mailAccount.OutgoingPassword));
        }

        /// <summary>
        /// The program's first start (the application's RunAsync) over the credentials store that the registrations give,
        /// 047's CredentialsStore on Windows' credential manager (071's core registrations): it adds the temp account, and
        /// the mail, calendar and contacts credentials managers take that store. The other tests swap in a store in memory,
        /// as Mono has no advapi32 to save a login in.
        /// </summary>
        [Fact]
        public void The_first_start_adds_the_temp_account_over_the_programs_credentials_store()
        {
            var (provider, container) = Started(credentialsInMemory: false);
            using var _ = container;
            var application = mainThread.Factory.StartNew(() => provider.GetService<IMailApplication>()).Result;

            Assert.True(mainThread.Factory.StartNew(() => application.RunAsync()).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            Assert.NotNull(application.TempAccount);
            Assert.IsType<OfficeSuite.Credentials.CredentialsStore>(provider.GetService<OfficeSuite.Credentials.ICredentialsStore>());
            Assert.NotNull(provider.GetService<IMailCredentialsManager>());
            Assert.NotNull(provider.GetService<OfficeSuite.Calendar.Core.ServiceInterfaces.ICalendarCredentialsManager>());
            Assert.NotNull(provider.GetService<OfficeSuite.Contacts.Core.Interfaces.IContactsCredentialsManager>());
        }

        [Fact]
        public void An_account_added_to_the_application_lands_in_its_list_with_the_mail_account_its_settings_name()
        {
            var (provider, container, application) = AddedAccount();
            using var _ = container;

            Assert.Equal(new[] { account }, application.AllAccounts);
            Assert.Same(account, application.DefaultAccount);
            Assert.IsType<ImapMailAccount>(application.GetMailAccount(account));
            Assert.Equal("ann@example.org", application.GetMailAddress(account));
            Assert.Equal(account.Guid, provider.GetService<IApplicationSettingsService>().GetValue(ApplicationSettingsDefinitions.DefaultAccountGuid));
        }

        /// <summary>
        /// The account wizard's finish: the configuration that it makes of a manual setup, handed to the application,
        /// becomes a new account in its list, with the mail account of the kind and address that it names, and with the
        /// calendar and address book on the device that it names for a host with no servers for them, their folders made
        /// before the account's listeners hear of it (an IMAP account's mail root too, which its folder sync fills).
        /// </summary>
        [Theory]
        [InlineData(ServerType.Pop3, typeof(Pop3MailAccount))]
        [InlineData(ServerType.Imap, typeof(ImapMailAccount))]
        public void An_account_set_up_in_the_wizard_is_created_and_lands_in_the_application_list_with_its_mail_account(ServerType incoming, Type mailAccountType)
        {
            var (provider, container) = Started();
            using var _ = container;
            var wizard = OfficeSuite.Tests.Organizer.AccountWizardConfigurationTests.ManualSetup(incoming);
            var context = new OfficeSuite.Organizer.App.Wizard.Services.AccountConfigurationContextFactory(provider.GetService<ISignatureService>()).CreateAccountContext(wizard);

            // The program makes its application on its main thread, which the wizard finishes on.
            var application = mainThread.Factory.StartNew(() => provider.GetService<IMailApplication>()).Result;
            // The folder trees build the account's root nodes when it is added.
            var rootsWhenAdded = new System.Collections.Generic.List<object>();
            application.AccountAdded += (sender, e) => rootsWhenAdded.AddRange(new object[] { application.GetMailAccount(e.Account).Folders.RootFolder,
                application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(e.Account).Folders.GetRootFolder(), application.GetAccount<IContactsAccount>(e.Account).Folders.GetRootFolder() });
            var creating = mainThread.Factory.StartNew(() => application.CreateNewAccount(context)).Unwrap();
            Assert.True(creating.Wait(TimeSpan.FromSeconds(60)));
            var created = creating.Result;

            Assert.Equal(3, rootsWhenAdded.Count);
            Assert.All(rootsWhenAdded, Assert.NotNull);
            Assert.Equal(new[] { created }, application.AllAccounts);
            Assert.Same(created, application.DefaultAccount);
            Assert.IsType(mailAccountType, application.GetMailAccount(created));
            Assert.Equal("ann@example.org", application.GetMailAddress(created));
            Assert.Same(created, application.GetAccountByEmailAddress("ann@example.org"));
            // Its host has no calendar or contacts server: its calendar and address book are on the device, each with the
            // default folder that a new event, a new contact or an import goes to.
            Assert.True(application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(created).IsLocal);
            Assert.NotNull(application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(created).Folders.GetDefaultFolder());
            Assert.True(application.GetAccount<IContactsAccount>(created).IsLocal);
            Assert.NotNull(application.GetAccount<IContactsAccount>(created).Folders.GetDefaultFolder());
        }

        /// <summary>
        /// A new account's mail store crosses the calendar's introduction: the migration action that its result handler
        /// runs records when the account was created (by which an invitation delivered before it is told so).
        /// </summary>
        [Fact]
        public void An_account_created_in_the_wizard_records_its_creation_date()
        {
            var (provider, container) = Started();
            using var _ = container;
            var context = new OfficeSuite.Organizer.App.Wizard.Services.AccountConfigurationContextFactory(provider.GetService<ISignatureService>())
                .CreateAccountContext(OfficeSuite.Tests.Organizer.AccountWizardConfigurationTests.ManualSetup());
            var application = mainThread.Factory.StartNew(() => provider.GetService<IMailApplication>()).Result;
            var creating = mainThread.Factory.StartNew(() => application.CreateNewAccount(context)).Unwrap();
            Assert.True(creating.Wait(TimeSpan.FromSeconds(60)));

            var settings = provider.GetService<OfficeSuite.Organizer.Shell.Data.ServiceProviderMap<Account>>()[creating.Result].GetService<IAccountSettingsService>();
            Assert.True(settings.GetValue(MailAccountSettingsDefinitions.AccountCreatedDateUTC) > DateTime.UtcNow.AddDays(-1));
        }

        /// <summary>
        /// A reconfigured account (the account settings' and the Graph reconnect dialog's path): the new configuration
        /// is written into its settings, and the account is added again, over its own stores, with the mail account
        /// that it now names, and with the roots of the calendar and address book that it gains when its listeners hear
        /// of it. The local services (the indexers) of the mail account that it had stop, and those of its new ones run.
        /// </summary>
        [Fact]
        public void A_reconfigured_account_is_added_again_with_the_mail_account_its_new_configuration_names()
        {
            var (provider, container, application) = AddedAccount();
            using var _ = container;
            var context = new OfficeSuite.Organizer.App.Wizard.Services.AccountConfigurationContextFactory(provider.GetService<ISignatureService>())
                .CreateAccountContext(OfficeSuite.Tests.Organizer.AccountWizardConfigurationTests.ManualSetup());
            var previous = application.GetMailAccount(account);
            Assert.True(mainThread.Factory.StartNew(() => application.GetAccount(account).StartLocalServicesAsync()).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            Assert.True(previous.LocalServicesRunning);
            var rootsWhenAdded = new System.Collections.Generic.List<object>();
            application.AccountAdded += (sender, e) => rootsWhenAdded.AddRange(new object[] {
                application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(e.Account).Folders.GetRootFolder(), application.GetAccount<IContactsAccount>(e.Account).Folders.GetRootFolder() });

            var reconfiguring = mainThread.Factory.StartNew(() => application.ReconfigureAccount(account, context)).Unwrap();
            Assert.True(reconfiguring.Wait(TimeSpan.FromSeconds(60)));

            Assert.Equal(2, rootsWhenAdded.Count);
            Assert.All(rootsWhenAdded, Assert.NotNull);
            Assert.Equal(new[] { account }, application.AllAccounts);
            Assert.IsType<Pop3MailAccount>(application.GetMailAccount(account));
            Assert.False(previous.LocalServicesRunning);
            Assert.All(new IAccount[] { application.GetMailAccount(account), application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(account), application.GetAccount<IContactsAccount>(account) },
                part => Assert.True(part.LocalServicesRunning));
        }

        /// <summary>
        /// A CalDAV calendar configured for an account through its scope's configurator (as the account migration
        /// hands it to the application): the account's settings name its calendar beside its mail, with the server's
        /// kind and address, and the calendar's login is stored for the account.
        /// </summary>
        [Fact]
        public void A_caldav_calendar_configured_for_an_account_lands_in_its_settings_and_login()
        {
            var (provider, container, _) = AddedAccount();
            using var __ = container;
            var calendar = new OfficeSuite.Calendar.Core.CalendarAccountConfiguration
            {
                CalendarAccountType = OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav,
                Name = "ann@example.org",
                Username = "ann",
                Password = "cal-secret",
                CalendarServerAddress = "http://127.0.0.1:5232/ann/"
            };
            using (var configurator = provider.GetService<Func<Account, IOrganizerAccountConfigurator>>()(account))
                Assert.True(configurator.Configure(new AccountConfigurationContext(new System.Collections.Generic.List<OfficeSuite.Organizer.Core.Interfaces.IAccountConfiguration> { calendar })));

            var settings = provider.GetService<OfficeSuite.Organizer.Shell.Data.ServiceProviderMap<Account>>()[account].GetService<IAccountSettingsService>();
            Assert.Equal(AccountType.Mail | AccountType.Calendar, settings.GetValue(AccountSettingsDefinitions.AccountType));
            Assert.Equal(OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav,
                settings.GetValue<OfficeSuite.Calendar.Common.Enums.CalendarAccountType>(OfficeSuite.Calendar.Common.CalendarAccountSettingsDefinitions.CalendarAccountType));
            Assert.Equal("http://127.0.0.1:5232/ann/", settings.GetValue<string>(OfficeSuite.Calendar.Common.CalendarAccountSettingsDefinitions.CalendarServerAddress));

            var login = provider.GetService<Func<Account, OfficeSuite.Calendar.Core.ICalendarAccountCredentials>>()(account);
            Assert.Equal(("ann", "cal-secret"), (login.Username, login.Password));
        }

        /// <summary>
        /// The program's start (the application's RunAsync) adds the accounts that the application store holds: an
        /// account created through the wizard in one application scope is listed by the next, with its mail account.
        /// </summary>
        [Fact]
        public void An_account_created_in_one_application_scope_is_listed_by_the_next_after_its_start()
        {
            Account created;
            var (provider, container) = Started();
            using (container)
            {
                var wizard = OfficeSuite.Tests.Organizer.AccountWizardConfigurationTests.ManualSetup();
                var context = new OfficeSuite.Organizer.App.Wizard.Services.AccountConfigurationContextFactory(provider.GetService<ISignatureService>()).CreateAccountContext(wizard);
                var application = mainThread.Factory.StartNew(() => provider.GetService<IMailApplication>()).Result;
                var creating = mainThread.Factory.StartNew(() => application.CreateNewAccount(context)).Unwrap();
                Assert.True(creating.Wait(TimeSpan.FromSeconds(60)));
                created = creating.Result;
            }

            var (nextProvider, next) = Started();
            using var _ = next;
            var nextApplication = mainThread.Factory.StartNew(() => nextProvider.GetService<IMailApplication>()).Result;
            Assert.Empty(nextApplication.AllAccounts);
            Assert.True(mainThread.Factory.StartNew(() => nextApplication.RunAsync()).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            // Its start stores the temp account beside the created one.
            Assert.Equal(new[] { created }, nextApplication.UserAccounts);
            Assert.NotNull(nextApplication.TempAccount);
            Assert.Equal(created, nextApplication.DefaultAccount);
            Assert.IsType<Pop3MailAccount>(nextApplication.GetMailAccount(created));
            Assert.Equal("ann@example.org", nextApplication.GetMailAddress(created));
        }

        /// <summary>
        /// The senders trusted from an opened message (its security bar's command, over the security policy that 005's
        /// presentation registration names) are kept in the application store: the next message from them, their address
        /// in any case, loads its remote content, in the next application scope too; another sender's does not.
        /// </summary>
        [Fact]
        public void Senders_trusted_from_an_opened_message_load_the_remote_content_of_their_next_message_after_a_restart()
        {
            static OfficeSuite.Mail.Storage.Entities.MailMessageSummary From(string address) => new OfficeSuite.Mail.Storage.Entities.MailMessageSummary
            {
                Addresses = { new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.From, Address = address } },
            };

            var (provider, container) = Started();
            using (container)
            {
                var opened = new OfficeSuite.Mail.Wpf.ViewModels.MailMessageSecurityViewModel(From("ann@example.org"), fixture.Logger,
                    provider.GetService<OfficeSuite.Organizer.Wpf.Services.SecurityPolicy>());
                Assert.False(opened.CanDownloadRemoteContent);
                opened.AddTrustedSenderCommand.Execute();
            }

            var (nextProvider, next) = Started();
            using var _ = next;
            var policy = nextProvider.GetService<OfficeSuite.Organizer.Wpf.Services.SecurityPolicy>();
            Assert.True(new OfficeSuite.Mail.Wpf.ViewModels.MailMessageSecurityViewModel(From("Ann@Example.org"), fixture.Logger, policy).CanDownloadRemoteContent);
            Assert.False(new OfficeSuite.Mail.Wpf.ViewModels.MailMessageSecurityViewModel(From("eve@example.org"), fixture.Logger, policy).CanDownloadRemoteContent);
        }

        /// <summary>
        /// An account whose settings name contacts beside mail gets its contacts account in its scope (the local kind that
        /// its settings name): its local folder is made and is its default folder, and a contact created through it
        /// lands in the account's store with a new identifier.
        /// </summary>
        [Fact]
        public void An_account_with_contacts_gets_its_local_contacts_account_which_stores_a_created_contact()
        {
            var (_, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts);
            using var _ = container;
            var contacts = application.GetAccount<IContactsAccount>(account);
            Assert.IsType<LocalContactsAccount>(contacts);
            var folder = mainThread.Factory.StartNew(() =>
            {
                contacts.EnsureLocalFolders();
                return contacts.Folders.GetDefaultFolder();
            }).Result;
            Assert.Equal("Contacts", folder.Name);

            var contact = new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = folder.Id, FirstName = "Bob", LastName = "Smith" };
            Assert.True(mainThread.Factory.StartNew(() => contacts.Contacts.CreateContact(contact)).Result);

            var stored = Assert.Single(contacts.Contacts.GetByFolderId(folder.Id));
            Assert.Equal("Bob", stored.FirstName);
            Assert.False(string.IsNullOrEmpty(stored.ComponentIdentifier));
        }

        /// <summary>
        /// An address book deleted from the folder tree (078's folder view model asks the account's folders to delete it)
        /// takes its contacts with it: the folder no longer lists them.
        /// </summary>
        [Fact]
        public void A_deleted_address_book_no_longer_lists_its_contacts()
        {
            var (_, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts);
            using var _ = container;
            var contacts = application.GetAccount<IContactsAccount>(account);
            var folder = mainThread.Factory.StartNew(() =>
            {
                contacts.EnsureLocalFolders();
                var made = contacts.Folders.CreateNewFolderEntity("Club", contacts.Folders.GetDefaultFolder().Id);
                Assert.True(contacts.Contacts.CreateContact(new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = made.Id, FirstName = "Bob", LastName = "Smith" }));
                contacts.Folders.DeleteFolder(made.Id);
                return made;
            }).Result;

            Assert.Empty(contacts.Contacts.GetByFolderId(folder.Id));
        }

        /// <summary>
        /// The contacts list of a checked folder (078's folders list as the contacts list layout makes it through the
        /// container, the folder added as the layout adds it): the folder's contacts and groups side by side, sorted by
        /// display name, each row naming its contact (type 0) or group (type 1).
        /// </summary>
        [Fact]
        public void The_contacts_list_of_a_folder_shows_its_contacts_and_groups_sorted_by_name()
        {
            var (provider, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts);
            using var _ = container;
            var contacts = application.GetAccount<IContactsAccount>(account);
            var folder = mainThread.Factory.StartNew(() =>
            {
                contacts.EnsureLocalFolders();
                var made = contacts.Folders.GetDefaultFolder();
                foreach (var (first, last) in new[] { ("Carol", "White"), ("Alice", "Brown") })
                    Assert.True(contacts.Contacts.CreateContact(new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = made.Id, FirstName = first, LastName = last, DisplayName = first + " " + last }));
                contacts.Groups.Insert(new OfficeSuite.Contacts.Storage.Entities.Group { FolderId = made.Id, Name = "Bob's team" });
                return made;
            }).Result;
            var stored = contacts.Contacts.GetByFolderId(folder.Id).ToDictionary(c => c.FirstName, c => new OfficeSuite.Organizer.Core.Data.ListItemId(account, (int)c.Id));
            var group = new OfficeSuite.Organizer.Core.Data.ListItemId(account, (int)contacts.Groups.GetAll().Single().Id, 1);

            var making = mainThread.Factory.StartNew(() =>
            {
                var list = provider.GetService<Func<OfficeSuite.Framework.SortDirection, OfficeSuite.Organizer.Wpf.Enums.SortType, OfficeSuite.Contacts.Wpf.ViewModels.ContactsListViewModels.FoldersContactsListViewModel>>()(
                    OfficeSuite.Framework.SortDirection.Ascending, OfficeSuite.Organizer.Wpf.Enums.SortType.ContactName);
                var items = list.VirtualItemSourceFactory(OfficeSuite.Framework.SortDirection.Ascending, OfficeSuite.Organizer.Wpf.Enums.SortType.ContactName);
                list.AddFolder(new OfficeSuite.Contacts.Wpf.Core.ContactsFolder(account, folder.Id, false));
                return items;
            });
            Assert.True(making.Wait(TimeSpan.FromSeconds(60)));
            var view = making.Result.View;

            Assert.Equal(new[] { stored["Alice"], group, stored["Carol"] }, Enumerable.Range(0, view.Count).Select(i => view[i].ListItemId));
            mainThread.Factory.StartNew(making.Result.Dispose).Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// That the rows (level 2, an item's, below any group header) of the search result list that the shell loads for a
        /// search (the list view model that its registered factory makes of the search folder, with the layout's sort,
        /// and the list manager of its VirtualItemSourceFactory, made on the main thread as the layout makes them) are the
        /// given ones: the search is run again until they are, while the account's indexer works.
        /// </summary>
        private void Shows<TList>(OfficeSuite.DependencyInjection.IServiceProvider provider, OfficeSuite.Organizer.Wpf.Core.SearchFolder search,
            Func<TList, OfficeSuite.Organizer.Wpf.DataVirtualization.IVirtualCollectionViewManager> items, params ListItemId[] expected) where TList : IDisposable
        {
            ListItemId[] shown = null;
            SpinWait.SpinUntil(() =>
            {
                Thread.Sleep(200);
                var list = mainThread.Factory.StartNew(() => provider.GetService<Func<OfficeSuite.Organizer.Wpf.Core.SearchFolder, OfficeSuite.Framework.SortDirection,
                    OfficeSuite.Organizer.Wpf.Enums.SortType, TList>>()(search, search.SortDirection, search.SortType)).Result;
                var manager = mainThread.Factory.StartNew(() => items(list)).Result;
                var view = manager.View;
                shown = Enumerable.Range(0, view.Count).Select(i => view[i]).Where(r => r.Level == 2).Select(r => r.ListItemId).OrderBy(i => i.Id).ToArray();
                mainThread.Factory.StartNew(() => { manager.Dispose(); list.Dispose(); }).Wait(TimeSpan.FromSeconds(30));
                return shown.SequenceEqual(expected);
            }, TimeSpan.FromSeconds(30));
            Assert.Equal(expected, shown);
        }

        /// <summary>
        /// Contacts saved through the account's contacts service, while its local services run as the program's start
        /// starts them, are found by their last names and shown by the contacts search list, in the scope that the
        /// contacts search bar offers first (all folders): its store queues each for the indexer, which writes it into
        /// the account's full-text index; a second contact, saved after the first was found, too.
        /// </summary>
        [Fact]
        public void A_saved_contact_is_found_by_its_last_name_by_the_contacts_search()
        {
            var (provider, container) = Started();
            using var _ = container;
            var context = new OfficeSuite.Organizer.App.Wizard.Services.AccountConfigurationContextFactory(provider.GetService<ISignatureService>())
                .CreateAccountContext(OfficeSuite.Tests.Organizer.AccountWizardConfigurationTests.ManualSetup(ServerType.Imap));
            var application = mainThread.Factory.StartNew(() => provider.GetService<IMailApplication>()).Result;
            var contacts = application.GetAccount<IContactsAccount>(mainThread.Factory.StartNew(() => application.CreateNewAccount(context)).Unwrap().Result);
            var folder = contacts.Folders.GetDefaultFolder().Id;
            void Shown(string text, params ListItemId[] expected) => Shows<OfficeSuite.Contacts.Wpf.ViewModels.ContactsListViewModels.ContactsSearchResultsViewModel>(provider,
                new OfficeSuite.Organizer.Wpf.Core.SearchFolder(contacts.Account, text, SearchType.AllFolders, folder)
                    { SortType = OfficeSuite.Organizer.Wpf.Enums.SortType.ContactName, SortDirection = OfficeSuite.Framework.SortDirection.Ascending },
                list => list.VirtualItemSourceFactory(OfficeSuite.Framework.SortDirection.Ascending, OfficeSuite.Organizer.Wpf.Enums.SortType.ContactName), expected);

            foreach (var (first, last) in new[] { ("Bob", "Smith"), ("Carl", "Jones") })
            {
                var contact = new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = folder, FirstName = first, LastName = last };
                Assert.True(mainThread.Factory.StartNew(() => contacts.Contacts.CreateContact(contact)).Result);
                var saved = new ListItemId(contacts.Account, (int)contacts.Contacts.GetByFolderId(folder).Single(c => c.LastName == last).Id);
                Shown(last, saved);
            }
        }

        /// <summary>
        /// In one running session, an event created in the account's calendar and then renamed is found and shown by the
        /// calendar search list, in the scope that the calendar search bar offers for all accounts (everywhere), by its
        /// new title, and no longer by its old one; an event created after that is found by its title: each change of
        /// the store queues it for the indexer.
        /// </summary>
        [Fact]
        public void An_event_created_and_renamed_is_found_by_its_new_title_and_not_its_old_one()
        {
            var (provider, container) = Started();
            using var _ = container;
            var context = new OfficeSuite.Organizer.App.Wizard.Services.AccountConfigurationContextFactory(provider.GetService<ISignatureService>())
                .CreateAccountContext(OfficeSuite.Tests.Organizer.AccountWizardConfigurationTests.ManualSetup(ServerType.Imap));
            var application = mainThread.Factory.StartNew(() => provider.GetService<IMailApplication>()).Result;
            var calendar = application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(mainThread.Factory.StartNew(() => application.CreateNewAccount(context)).Unwrap().Result);
            var folder = calendar.Folders.GetDefaultFolder().Id;
            var start = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            ListItemId Created(string summary)
            {
                var made = new OfficeSuite.Calendar.Storage.Entities.CalendarEvent { Summary = summary, ComponentIdentifier = summary, FolderId = folder,
                    StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddHours(1).Ticks, EndDateTimeZoneId = "UTC" };
                Assert.True(mainThread.Factory.StartNew(() => calendar.Events.CreateEvent(new OfficeSuite.Calendar.Storage.Data.EventDataset(new[] { made }), false)).Result);
                return new ListItemId(calendar.Account, (int)calendar.Events.GetEventDataset(summary, folder).Root.Id);
            }
            void Shown(string text, params ListItemId[] expected) => Shows<OfficeSuite.Calendar.Wpf.ViewModels.CalendarSearchResultsViewModel>(provider,
                new OfficeSuite.Organizer.Wpf.Core.SearchFolder(calendar.Account, text, SearchType.Everywhere, folder) { SortType = OfficeSuite.Organizer.Wpf.Enums.SortType.StartDate },
                list => list.VirtualItemSourceFactory(OfficeSuite.Framework.SortDirection.Descending, OfficeSuite.Organizer.Wpf.Enums.SortType.StartDate), expected);

            var dentist = Created("Dentist");
            Shown("Dentist", dentist);

            var stored = calendar.Events.GetEventDataset("Dentist", folder);
            stored.Root.Summary = "Physiotherapy";
            Assert.True(mainThread.Factory.StartNew(() => calendar.Events.UpdateEvents(stored, OfficeSuite.Calendar.Core.Sync.Services.Data.Options.SendEmailOptions.DontSend)).Result);
            Shown("Physiotherapy", dentist);
            Shown("Dentist");

            var optician = Created("Optician");
            Shown("Optician", optician);
        }

        /// <summary>
        /// A group of the account's contacts as a recipient: found by its name (typed into To, or an invitee), given by its
        /// id (a new message on the group) and expanded to its members' addresses (the send's check and expansion).
        /// </summary>
        [Fact]
        public void A_contacts_group_is_found_by_its_name_and_id_and_gives_its_members_addresses()
        {
            var (_, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts);
            using var _ = container;
            var contacts = application.GetAccount<IContactsAccount>(account);
            var group = new OfficeSuite.Contacts.Storage.Entities.Group { Name = "Team" };
            mainThread.Factory.StartNew(() =>
            {
                contacts.EnsureLocalFolders();
                group.FolderId = contacts.Folders.GetDefaultFolder().Id;
                foreach (var (name, address) in new[] { ("Alice", "alice@example.org"), ("Bob", "bob@example.org") })
                    group.GroupContacts.Add(new OfficeSuite.Contacts.Storage.Entities.GroupContact { ContactDisplayName = name, ContactEmail = address });
                contacts.Groups.Insert(group);
            }).Wait();

            var found = Assert.Single(application.GetGroupsByName("Team"));
            Assert.Equal((account, group.Id), (found.Account, found.Id));
            Assert.Equal("Team", application.GetGroupById(account, group.Id).Name);
            Assert.Null(application.GetGroupById(account, group.Id + 1));
            Assert.Empty(application.GetGroupsByName("Tea"));
            Assert.Equal(new[] { "Alice <alice@example.org>", "Bob <bob@example.org>" },
                application.GetGroupEmailAddresses(account, group.Id).Select(a => $"{a.Name} <{a.Address}>").OrderBy(a => a));
        }

        /// <summary>
        /// File › Import of a vCard into an address book with the import page's default choice (099's SelectAddressBookPage,
        /// DoNotImportDuplicates), through the account's deserializer and contacts service as the page calls them: the
        /// card's contact is inserted once, and the same card imported again is not inserted a second time.
        /// </summary>
        [Fact]
        public void A_vcard_imported_without_duplicates_is_inserted_once_and_not_again()
        {
            var (_, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts);
            using var _ = container;
            var contacts = application.GetAccount<IContactsAccount>(account);
            var folder = mainThread.Factory.StartNew(() =>
            {
                contacts.EnsureLocalFolders();
                return contacts.Folders.GetDefaultFolder();
            }).Result;
            int Import()
            {
                var read = contacts.ContactsDeserializer.Deserialize("BEGIN:VCARD\r\nVERSION:3.0\r\nUID:ada-1\r\nFN:Ada Lovelace\r\nN:Lovelace;Ada;;;\r\nEMAIL:ada@example.org\r\nEND:VCARD\r\n").ToList();
                var toImport = contacts.Contacts.GetComponentIdsForImport(contacts.Contacts.GetComponentIds(folder.Id), read.Select(c => c.ComponentIdentifier), folder.Id, ImportOptions.DoNotImportDuplicates);
                Assert.True(Task.Run(() => contacts.Contacts.ImportContacts(read, folder.Id, ImportOptions.DoNotImportDuplicates, null, true)).Wait(TimeSpan.FromSeconds(30)));
                return toImport.Count;
            }

            Assert.Equal(1, Import());
            Assert.Equal("Ada", Assert.Single(contacts.Contacts.GetByFolderId(folder.Id)).FirstName);
            Assert.Equal(0, Import());
            Assert.Single(contacts.Contacts.GetByFolderId(folder.Id));
        }

        /// <summary>
        /// The recipients of a sent message join the sending account's contacts (the compose window's send asks it once
        /// the message is in the outbox): a new address once, in the default address book, a known one not again.
        /// </summary>
        [Fact]
        public void The_recipients_of_a_sent_message_that_no_contact_holds_join_the_accounts_contacts_once()
        {
            var (_, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts);
            using var _ = container;
            var contacts = application.GetAccount<IContactsAccount>(account);
            static OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress Address(MailMessageSummaryAddressTypes type, string address, string name = null)
                => new OfficeSuite.Mail.Storage.Entities.MailMessageSummaryAddress { Type = type, Address = address, Name = name };
            var message = new OfficeSuite.Mail.Storage.Entities.MailMessageSummary
            {
                Addresses =
                {
                    Address(MailMessageSummaryAddressTypes.From, "ann@example.org"), Address(MailMessageSummaryAddressTypes.To, "Bob@example.org"),
                    Address(MailMessageSummaryAddressTypes.To, "carol@example.org", "Carol"), Address(MailMessageSummaryAddressTypes.Cc, "carol@example.org"),
                },
            };
            var folder = mainThread.Factory.StartNew(() =>
            {
                contacts.EnsureLocalFolders();
                var made = contacts.Folders.GetDefaultFolder();
                var bob = new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = made.Id, FirstName = "Bob" };
                bob.Emails.Add(new OfficeSuite.Contacts.Storage.Entities.ContactEmail { Email = "bob@example.org" });
                Assert.True(contacts.Contacts.CreateContact(bob));
                application.GetMailAccount(account).MailMessages.SaveMessage(message);
                application.SaveMailAddressesToAddressBook(account, new[] { message.Id });
                return made;
            }).Result;

            Assert.Equal(new[] { "Bob", "Carol" }, contacts.Contacts.GetByFolderId(folder.Id).Select(c => c.DisplayName).OrderBy(n => n));
            Assert.Single(contacts.EmailContacts.Search("carol@example.org"));
        }

        private sealed class Localization : OfficeSuite.Organizer.Wpf.ServiceInterfaces.ILocalizationService
        {
            public string LanguageCode => "en";
            public DayOfWeek FirstDayOfWeek => DayOfWeek.Monday;
            public System.Globalization.CalendarWeekRule FirstWeekOfYear => System.Globalization.CalendarWeekRule.FirstDay;
            public System.Globalization.CultureInfo CultureInfo { get; } = new System.Globalization.CultureInfo("en-US");
            public string Localize(string key) => key;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        /// <summary>
        /// The account settings' IMAP/POP3/SMTP page (099's ImapPop3SmtpConnectionSettingsViewModel): the servers and
        /// logins changed on it and saved reach the account's stored settings and credentials; a page left unchanged
        /// writes nothing.
        /// </summary>
        [Fact]
        public void Connection_settings_saved_on_the_account_settings_page_reach_the_account_stored_settings()
        {
            var (provider, container, application) = AddedAccount();
            using var _ = container;
            OfficeSuite.Organizer.App.ViewModels.AccountSettings.ImapPop3SmtpConnectionSettingsViewModel Page() =>
                new(account, null, application, new Localization(), null, provider.GetService<OfficeSuite.Organizer.Common.Interfaces.IDispatcher>(),
                    provider.GetService<OfficeSuite.Framework.ILogger>(), null);
            var settings = provider.GetService<OfficeSuite.Organizer.Shell.Data.ServiceProviderMap<Account>>()[account].GetService<IAccountSettingsService>();

            var unchanged = Page();
            Assert.True(mainThread.Factory.StartNew(() => unchanged.LoadAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30)));
            Assert.False(unchanged.ServerSettingsHasChanges);
            Assert.True(mainThread.Factory.StartNew(() => unchanged.UpdateSourceAsync(null, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(string.Empty, settings.GetValue(MailAccountSettingsDefinitions.IncomingServerAddress));

            var page = Page();
            Assert.True(mainThread.Factory.StartNew(() => page.LoadAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal("ann", page.IncomingMailServer.Username);
            page.IncomingMailServer.ServerAddress = "127.0.0.1";
            page.IncomingMailServer.ServerPort = 1;
            page.IncomingMailServer.SecurityType = page.IncomingMailServer.SecurityTypes.First(t => t.EnumValue == MailSecureSocketOptions.SslTlsOnConnect);
            page.IncomingMailServer.Password = "new-secret";
            page.OutgoingMailServer.ServerAddress = "127.0.0.1";
            page.OutgoingMailServer.ServerPort = 2;
            page.OutgoingMailServer.SecurityType = page.OutgoingMailServer.SecurityTypes.First(t => t.EnumValue == MailSecureSocketOptions.StartTls);
            page.OutgoingMailServer.RequiresAuthentication = false;
            Assert.True(page.ServerSettingsHasChanges);
            Assert.True(mainThread.Factory.StartNew(() => page.UpdateSourceAsync(null, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30)));

            Assert.Equal("127.0.0.1", settings.GetValue(MailAccountSettingsDefinitions.IncomingServerAddress));
            Assert.Equal(1, settings.GetValue(MailAccountSettingsDefinitions.IncomingServerPort));
            Assert.Equal(MailSecureSocketOptions.SslTlsOnConnect, settings.GetValue(MailAccountSettingsDefinitions.IncomingSecureConnection));
            Assert.Equal(2, settings.GetValue(MailAccountSettingsDefinitions.OutgoingServerPort));
            Assert.False(settings.GetValue(MailAccountSettingsDefinitions.OutgoingRequiresAuthentication));
            var credentials = provider.GetService<Func<Account, IAccountCredentials>>()(account);
            Assert.Equal(("ann", "new-secret"), (credentials.IncomingUsername, credentials.IncomingPassword));
            // An outgoing server without authentication keeps no login.
            Assert.Equal((string.Empty, string.Empty), (credentials.OutgoingUsername, credentials.OutgoingPassword));
            mainThread.Factory.StartNew(() => application.GetMailAccount(account).GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// An account whose contacts are on a CardDAV server (radicale here) gets its CardDAV contacts account, whose
        /// spooler authenticates to the server when the account goes online: the account is then online.
        /// </summary>
        [Fact]
        public void An_account_with_carddav_contacts_connects_to_its_server_when_it_goes_online()
        {
            using var dav = new RadicaleServer();
            var (_, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts, contactsServer: dav.Url + "ann/");
            using var _ = container;
            var contacts = application.GetAccount<IContactsAccount>(account);
            Assert.IsType<OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CardDavContactsAccount>(contacts);
            var connected = new ManualResetEventSlim();
            contacts.NetworkStatusChanged += (sender, e) =>
            {
                if (contacts.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online)
                    connected.Set();
            };

            mainThread.Factory.StartNew(() => contacts.GoOnlineAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));

            Assert.True(connected.Wait(TimeSpan.FromSeconds(60)));
            mainThread.Factory.StartNew(() => contacts.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        private static readonly string AnnLogin = "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("ann:secret"));

        /// <summary>
        /// The account with its contacts on the given radicale, online, its folder tree synchronised after an address book
        /// "Friends" was made on the server for the user.
        /// </summary>
        private (OfficeSuite.DependencyInjection.IServiceProvider Provider, IDisposable Container, IContactsAccount Contacts) CardDavAccountWithFriends(RadicaleServer dav)
        {
            using (var http = new System.Net.Http.HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("ann:secret")));
                var mkcol = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("MKCOL"), dav.Url + "ann/friends/")
                {
                    Content = new System.Net.Http.StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><D:mkcol xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><D:set><D:prop>" +
                        "<D:resourcetype><D:collection/><C:addressbook/></D:resourcetype><D:displayname>Friends</D:displayname></D:prop></D:set></D:mkcol>", System.Text.Encoding.UTF8, "application/xml")
                };
                Assert.True(http.SendAsync(new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PROPFIND"), dav.Url + "ann/")).Result.StatusCode < System.Net.HttpStatusCode.BadRequest);
                Assert.Equal(System.Net.HttpStatusCode.Created, http.SendAsync(mkcol).Result.StatusCode);
            }

            var (provider, container, application) = AddedAccount(kinds: AccountType.Mail | AccountType.Contacts, contactsServer: dav.Url + "ann/");
            var contacts = application.GetAccount<IContactsAccount>(account);
            mainThread.Factory.StartNew(() => contacts.GoOnlineAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
            // The status is read where it is kept, on the main thread, until it is online: an event handler that reads it
            // after the change may find that the account's own sync has moved it on already.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                Thread.Sleep(50);
                return mainThread.Factory.StartNew(() => contacts.NetworkStatus).Result == OfficeSuite.Organizer.Common.NetworkStatus.Online;
            }, TimeSpan.FromSeconds(60)));

            contacts.EnsureLocalFolders();
            Assert.True(mainThread.Factory.StartNew(() => contacts.SyncFolderTreeAsync()).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            return (provider, container, contacts);
        }

        /// <summary>
        /// The CardDAV account's folder-tree sync brings the server's address books in: an address book made on the
        /// server for the user becomes a folder of the account under its root, named as the server names it.
        /// </summary>
        [Fact]
        public void A_carddav_address_book_on_the_server_becomes_a_folder_of_the_account_after_its_folder_tree_sync()
        {
            using var dav = new RadicaleServer();
            var (_, container, contacts) = CardDavAccountWithFriends(dav);
            using var _ = container;
            var folders = contacts.Folders.GetAllFolders();
            var root = Assert.Single(folders, f => f.ParentFolderId == null);
            var book = Assert.Single(folders, f => f.ParentFolderId == root.Id);
            Assert.Equal("Friends", book.Name);
            Assert.Equal("/ann/friends/", book.RemoteId);
            mainThread.Factory.StartNew(() => contacts.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A card put on the server by another client lands in the account's address book when the user opens it (the
        /// address book's server-to-client pass, which opening a folder queues).
        /// </summary>
        [Fact]
        public void A_card_on_the_server_lands_in_the_carddav_address_book_when_it_is_opened()
        {
            using var dav = new RadicaleServer();
            var (_, container, contacts) = CardDavAccountWithFriends(dav);
            using var _ = container;
            var book = Assert.Single(contacts.Folders.GetAllFolders(), f => f.Name == "Friends");
            using (var http = new System.Net.Http.HttpClient())
            {
                http.DefaultRequestHeaders.Add("Authorization", AnnLogin);
                var card = new System.Net.Http.StringContent("BEGIN:VCARD\r\nVERSION:3.0\r\nUID:carol-1\r\nFN:Carol Jones\r\nN:Jones;Carol;;;\r\nEMAIL:carol@example.org\r\nEND:VCARD\r\n",
                    System.Text.Encoding.UTF8, "text/vcard");
                Assert.Equal(System.Net.HttpStatusCode.Created, http.PutAsync(dav.Url + "ann/friends/carol-1.vcf", card).Result.StatusCode);
            }

            Assert.True(mainThread.Factory.StartNew(() => contacts.OpenFolder(book.Id)).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            OfficeSuite.Contacts.Storage.Entities.Contact carol = null;
            Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(100); carol = contacts.Contacts.GetByFolderId(book.Id).SingleOrDefault(); return carol != null; }, TimeSpan.FromSeconds(60)));
            Assert.Equal(("Carol", "Jones", "/ann/friends/carol-1.vcf"), (carol.FirstName, carol.LastName, carol.RemoteId));
            mainThread.Factory.StartNew(() => contacts.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A contact of the address book that has not reached the server yet (it has no remote id) stays, and does not stop
        /// the address book's server-to-client pass: a card put on the server by another client still lands beside it.
        /// </summary>
        [Fact]
        public void A_card_on_the_server_lands_beside_a_contact_not_yet_sent_when_the_carddav_address_book_is_opened()
        {
            using var dav = new RadicaleServer();
            var (provider, container, contacts) = CardDavAccountWithFriends(dav);
            using var _ = container;
            var book = Assert.Single(contacts.Folders.GetAllFolders(), f => f.Name == "Friends");
            var contactsServices = provider.GetService<OfficeSuite.Organizer.Shell.Data.ServiceProviderMap<Account>>()[account]
                .GetService<OfficeSuite.Organizer.Shell.Data.ServiceProviderMap<AccountType>>()[AccountType.Contacts];
            Assert.True(mainThread.Factory.StartNew(() => contactsServices.GetService<OfficeSuite.Contacts.Core.Sync.Services.ClientToServer.IClientContactsDataService>().Insert(
                new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = book.Id, ComponentIdentifier = "bob-uid", FirstName = "Bob", DisplayName = "Bob", Type = OfficeSuite.Contacts.VCardParser.Types.Kind.Contact })).Result);
            using (var http = new System.Net.Http.HttpClient())
            {
                http.DefaultRequestHeaders.Add("Authorization", AnnLogin);
                var card = new System.Net.Http.StringContent("BEGIN:VCARD\r\nVERSION:3.0\r\nUID:carol-1\r\nFN:Carol Jones\r\nN:Jones;Carol;;;\r\nEND:VCARD\r\n",
                    System.Text.Encoding.UTF8, "text/vcard");
                Assert.Equal(System.Net.HttpStatusCode.Created, http.PutAsync(dav.Url + "ann/friends/carol-1.vcf", card).Result.StatusCode);
            }

            Assert.True(mainThread.Factory.StartNew(() => contacts.OpenFolder(book.Id)).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(100); return contacts.Contacts.GetByFolderId(book.Id).Any(c => c.RemoteId == "/ann/friends/carol-1.vcf"); }, TimeSpan.FromSeconds(30)));
            Assert.Contains(contacts.Contacts.GetByFolderId(book.Id), c => c.FirstName == "Bob");
            mainThread.Factory.StartNew(() => contacts.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A contact made in the account's CardDAV address book reaches the server, and so does a change made to it once it
        /// is there (the account's client-to-server pass, which the contacts service queues after each change, sends it
        /// as a change of the server's card) and its deletion.
        /// </summary>
        [Fact]
        public void A_contact_made_changed_and_deleted_in_a_carddav_address_book_reaches_the_server()
        {
            using var dav = new RadicaleServer();
            var (_, container, contacts) = CardDavAccountWithFriends(dav);
            using var _ = container;
            var book = Assert.Single(contacts.Folders.GetAllFolders(), f => f.Name == "Friends");
            string Cards()
            {
                using var http = new System.Net.Http.HttpClient();
                http.DefaultRequestHeaders.Add("Authorization", AnnLogin);
                return http.GetStringAsync(dav.Url + "ann/friends/").Result;
            }

            var contact = new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = book.Id, FirstName = "Bob", LastName = "Smith" };
            Assert.True(mainThread.Factory.StartNew(() => contacts.Contacts.CreateContact(contact)).Result);
            Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(100); return Cards().Contains("Bob"); }, TimeSpan.FromSeconds(60)));
            OfficeSuite.Contacts.Storage.Entities.Contact sent = null;
            Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(100); sent = contacts.Contacts.GetByFolderId(book.Id).SingleOrDefault(); return sent?.RemoteId != null && sent.SyncFlag == SyncFlag.None; }, TimeSpan.FromSeconds(60)));

            sent.FirstName = "Robert";
            Assert.True(mainThread.Factory.StartNew(() => contacts.Contacts.UpdateContact(sent)).Result);
            Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(100); return Cards().Contains("N:Smith;Robert"); }, TimeSpan.FromSeconds(60)));
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Cards(), "BEGIN:VCARD"));

            // Deleted once the change is through, it goes from the server, then from the address book.
            Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(100); sent = contacts.Contacts.GetByFolderId(book.Id).Single(); return sent.SyncFlag == SyncFlag.None; }, TimeSpan.FromSeconds(60)));
            Assert.True(mainThread.Factory.StartNew(() => contacts.Contacts.DeleteContact(sent.Id)).Result);
            Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(100); return !Cards().Contains("BEGIN:VCARD") && !contacts.Contacts.GetByFolderId(book.Id).Any(); }, TimeSpan.FromSeconds(60)));
            mainThread.Factory.StartNew(() => contacts.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A synchronised inbox is told through the application (what the unseen-messages notifier and the status bar
        /// hear): the first sync has no previous date; the next one names only the message delivered since.
        /// </summary>
        [Fact]
        public void A_synchronised_inbox_is_told_through_the_application_with_its_unseen_count_and_new_messages()
        {
            using var mail = new DovecotServer();
            using var other = MailAccountRegistrationTests.Deliver(mail, "Minutes of Monday");
            var (_, container, application) = AddedAccount(mail);
            using var __ = container;
            var mailAccount = application.GetMailAccount(account);
            var heard = new System.Collections.Concurrent.BlockingCollection<MailAccountFolderSynchronizationCompletedEventArgs>();
            application.MailFolderSynchronizationCompleted += (sender, e) => heard.Add(e);
            MailAccountRegistrationTests.GoOnline(mainThread, mailAccount);

            MailAccountFolderSynchronizationCompletedEventArgs InboxSynchronised()
            {
                Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
                while (heard.TryTake(out var e, TimeSpan.FromSeconds(30)))
                    if (e.FolderId == mailAccount.Folders.InboxFolder?.Id)
                        return e;
                return null;
            }

            var first = InboxSynchronised();
            Assert.Same(account, first.Account);
            Assert.Null(first.OldSyncDate);
            Assert.Equal(1, first.UnseenMessagesCount);

            // The server dates a message to the second: the next one comes a second after the sync.
            Thread.Sleep(1100);
            other.Inbox.Append(new MailKit.AppendRequest(new MimeKit.MimeMessage(
                new[] { new MimeKit.MailboxAddress("Bob", "bob@example.org") }, new[] { new MimeKit.MailboxAddress("Ann", "ann@example.org") },
                "Budget for March", new MimeKit.TextPart("plain") { Text = "Attached." })));
            var next = InboxSynchronised();
            Assert.NotNull(next.OldSyncDate);
            Assert.Equal(2, next.UnseenMessagesCount);
            var newMessage = Assert.Single(next.NewMailMessageIds);
            Assert.Equal("Budget for March", mailAccount.MailMessageLoader.LoadAsync(newMessage).Result.Subject);
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The folder's mail list (073's data-virtualised list manager over the application's mail account), as the mail
        /// list view model creates it for a folder, loaded.
        /// </summary>
        private OfficeSuite.Mail.Wpf.DataVirtualization.MailMessagesVirtualCollectionViewManager MailList(OfficeSuite.DependencyInjection.IServiceProvider provider, IMailApplication application, ulong inbox)
        {
            var options = new OfficeSuite.Organizer.Wpf.Core.ListQueryOptions(null, OfficeSuite.Organizer.Wpf.Enums.FilterColumns.None, string.Empty, Array.Empty<OfficeSuite.Organizer.Wpf.Services.SearchQuery>(), null,
                SearchType.CurrentFolder, LogicalOperator.And, new[] { account }, new[] { new OfficeSuite.Organizer.Core.AccountFolder(account, inbox) });
            var sort = new OfficeSuite.Organizer.Wpf.DataVirtualization.Sort(new[]
            {
                new SortProperty(SortPropertyType.ReceivedDate, OfficeSuite.Framework.SortDirection.Descending),
                new SortProperty(SortPropertyType.UniqueId, OfficeSuite.Framework.SortDirection.Ascending)
            });
            // The list view model makes its list on the main thread, whose dispatcher the list's thread pool belongs to.
            var making = mainThread.Factory.StartNew(() => new OfficeSuite.Mail.Wpf.DataVirtualization.MailMessagesVirtualCollectionViewManager(provider.GetService<OfficeSuite.Framework.ILogger>(), application,
                provider.GetService<OfficeSuite.Organizer.Common.Interfaces.IDispatcher>(), OfficeSuite.Mail.Wpf.Core.TitleDisplayMode.Senders, provider.GetService<OfficeSuite.Organizer.Core.Threading.IThreadPoolDispatcher>(),
                options, sort, null, new OfficeSuite.Mail.Wpf.Core.MailMessageQueryBuilder(), new OfficeSuite.Mail.Wpf.Core.MailMessageQueryOptionsFilter(), DateTime.Today,
                provider.GetService<global::QuareFen.Telemetry.ITelemetry>()));
            Assert.True(making.Wait(TimeSpan.FromSeconds(60)));
            var list = making.Result;
            Assert.True(mainThread.Factory.StartNew(list.Initialize).Wait(TimeSpan.FromSeconds(60)));

            return list;
        }

        /// <summary>
        /// The mail list of the selected folder (073's data-virtualised list manager over the application's mail
        /// account, as the mail list view model creates it for a folder): the folder's messages, newest first, under
        /// the header of the date group that their delivery falls in.
        /// </summary>
        [Fact]
        public void The_mail_list_of_the_selected_folder_shows_its_messages_newest_first_under_their_date_group()
        {
            using var mail = new DovecotServer();
            using var other = MailAccountRegistrationTests.Deliver(mail, "Minutes of Monday");
            Thread.Sleep(1100);
            other.Inbox.Append(new MailKit.AppendRequest(new MimeKit.MimeMessage(
                new[] { new MimeKit.MailboxAddress("Bob", "bob@example.org") }, new[] { new MimeKit.MailboxAddress("Ann", "ann@example.org") },
                "Budget for March", new MimeKit.TextPart("plain") { Text = "Attached." })));
            var (provider, container, application) = AddedAccount(mail);
            using var __ = container;
            var mailAccount = application.GetMailAccount(account);
            var heard = new System.Collections.Concurrent.BlockingCollection<MailAccountFolderSynchronizationCompletedEventArgs>();
            application.MailFolderSynchronizationCompleted += (sender, e) => heard.Add(e);
            MailAccountRegistrationTests.GoOnline(mainThread, mailAccount);
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            var inbox = mailAccount.Folders.InboxFolder.Id;
            while (heard.TryTake(out var e, TimeSpan.FromSeconds(30)) && e.FolderId != inbox) { }

            var list = MailList(provider, application, inbox);

            Assert.Equal(2, list.Count);
            var view = ((OfficeSuite.Organizer.Wpf.DataVirtualization.IVirtualCollectionViewManager)list).View;
            var rows = Enumerable.Range(0, view.Count).Select(i => view[i]).ToList();
            Assert.Equal(3, rows.Count);
            Assert.Equal(0, rows[0].Level);
            Assert.Equal(OfficeSuite.Organizer.Wpf.DataVirtualization.Groups.DateGroupType.Today, Assert.IsType<OfficeSuite.Organizer.Wpf.DataVirtualization.Groups.DateGroup>(rows[0].Data).Type);
            var summaries = mailAccount.MailMessages.GetMailMessageSummariesData(rows.Skip(1).Select(r => (ulong)r.ListItemId.Id).ToList());
            Assert.Equal(new[] { "Budget for March", "Minutes of Monday" }, rows.Skip(1).Select(r => summaries[r.ListItemId].Subject));
            mainThread.Factory.StartNew(list.Dispose).Wait(TimeSpan.FromSeconds(30));
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The list commands that the folder's mail list view model makes on the list's selection: marking the
        /// selected message read reaches the mail store and the server; deleting it for good takes it off the list
        /// and marks it deleted in the store.
        /// </summary>
        [Fact]
        public void The_folder_lists_commands_mark_the_selected_message_read_and_delete_it_in_the_mail_store()
        {
            using var mail = new DovecotServer();
            using var other = MailAccountRegistrationTests.Deliver(mail, "Minutes of Monday");
            var (provider, container, application) = AddedAccount(mail);
            using var __ = container;
            var mailAccount = application.GetMailAccount(account);
            var heard = new System.Collections.Concurrent.BlockingCollection<MailAccountFolderSynchronizationCompletedEventArgs>();
            application.MailFolderSynchronizationCompleted += (sender, e) => heard.Add(e);
            MailAccountRegistrationTests.GoOnline(mainThread, mailAccount);
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            var inbox = mailAccount.Folders.InboxFolder.Id;
            while (heard.TryTake(out var e, TimeSpan.FromSeconds(30)) && e.FolderId != inbox) { }
            var list = MailList(provider, application, inbox);
            var view = ((OfficeSuite.Organizer.Wpf.DataVirtualization.IVirtualCollectionViewManager)list).View;
            var row = Enumerable.Range(0, view.Count).Select(i => view[i]).Single(r => r.Level == 2);

            var selection = new OfficeSuite.Organizer.Wpf.DataVirtualization.VirtualItemSelection();
            selection.Add(row);
            selection.SelectedItem = row;
            var folderList = mainThread.Factory.StartNew(() => new OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.FolderMailListViewModel2(OfficeSuite.Framework.SortDirection.Descending,
                OfficeSuite.Organizer.Wpf.Enums.SortType.DateReceived, (viewMode, titles, options, sort) => list, new OfficeSuite.Mail.Wpf.Core.MailFolder(account, inbox), application,
                provider.GetService<OfficeSuite.Framework.ILogger>(), new OfficeSuite.Organizer.Wpf.Core.ShowProgressInteractionRequest())).Result;
            folderList.InitializeCommands(list, selection);
            var messageId = (ulong)row.ListItemId.Id;

            mainThread.Factory.StartNew(() => folderList.MarkAsReadCommand.Execute(null)).Wait();
            var seen = false;
            for (var deadline = DateTime.UtcNow.AddSeconds(30); !seen && DateTime.UtcNow < deadline; Thread.Sleep(200))
            {
                other.Inbox.Open(MailKit.FolderAccess.ReadOnly);
                seen = other.Inbox.Fetch(0, -1, new MailKit.FetchRequest(MailKit.MessageSummaryItems.Flags)).Single().Flags.Value.HasFlag(MailKit.MessageFlags.Seen);
            }
            Assert.True(mailAccount.MailMessages.GetMessageSummary(messageId).CombinedFlags.HasFlag(MailMessageFlags.Seen));
            Assert.True(seen);

            mainThread.Factory.StartNew(() => folderList.DeletePernamentMailMessagesCommand.Execute(null)).Wait();
            for (var deadline = DateTime.UtcNow.AddSeconds(30); !mailAccount.MailMessages.GetMessageSummary(messageId).CombinedFlags.HasFlag(MailMessageFlags.Deleted) && DateTime.UtcNow < deadline; Thread.Sleep(200)) { }
            Assert.True(mailAccount.MailMessages.GetMessageSummary(messageId).CombinedFlags.HasFlag(MailMessageFlags.Deleted));
            Assert.Equal(0, list.Count);
            // The selection empties once the deletion has also reached the server.
            for (var deadline = DateTime.UtcNow.AddSeconds(30); selection.HasSelectedItems && DateTime.UtcNow < deadline; Thread.Sleep(200)) { }
            Assert.False(selection.HasSelectedItems);
            mainThread.Factory.StartNew(list.Dispose).Wait(TimeSpan.FromSeconds(30));
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The reading view's flag (073's MailMessageViewModel, whose toggle calls the account's ModifyFlags with the
        /// message; the view model itself stands on WPF's generic weak events, which Mono's WindowsBase lacks): the message
        /// is flagged in the mail store and on the server.
        /// </summary>
        [Fact]
        public void A_message_flagged_as_the_reading_view_flags_it_is_flagged_on_the_server()
        {
            using var mail = new DovecotServer();
            using var other = MailAccountRegistrationTests.Deliver(mail, "Minutes of Monday");
            var (_, container, application) = AddedAccount(mail);
            using var __ = container;
            var mailAccount = application.GetMailAccount(account);
            var heard = new System.Collections.Concurrent.BlockingCollection<MailAccountFolderSynchronizationCompletedEventArgs>();
            application.MailFolderSynchronizationCompleted += (sender, e) => heard.Add(e);
            MailAccountRegistrationTests.GoOnline(mainThread, mailAccount);
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            MailAccountFolderSynchronizationCompletedEventArgs inbox;
            while (heard.TryTake(out inbox, TimeSpan.FromSeconds(30)) && inbox.FolderId != mailAccount.Folders.InboxFolder?.Id) { }
            var message = mailAccount.MailMessages.GetMessageSummary(Assert.Single(inbox.NewMailMessageIds));

            Assert.True(mainThread.Factory.StartNew(() => mailAccount.ModifyFlags(new[] { message }, MailMessageFlags.Flagged, FlagOperation.Set)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            var flagged = false;
            for (var deadline = DateTime.UtcNow.AddSeconds(30); !flagged && DateTime.UtcNow < deadline; Thread.Sleep(200))
            {
                other.Inbox.Open(MailKit.FolderAccess.ReadOnly);
                flagged = other.Inbox.Fetch(0, -1, new MailKit.FetchRequest(MailKit.MessageSummaryItems.Flags)).Single().Flags.Value.HasFlag(MailKit.MessageFlags.Flagged);
            }
            Assert.True(mailAccount.MailMessages.GetMessageSummary(message.Id).CombinedFlags.HasFlag(MailMessageFlags.Flagged));
            Assert.True(flagged);
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// New mail that a sync of the inbox finds while the account idles online (outside its full synchronisation, as
        /// its check for changes syncs a folder through its remote service): each sync's unseen messages are told through
        /// the application as arrivals in idle to the inbox, after its previous sync, which the unseen-messages notificator
        /// batches into one toast (a WPF path: its weak events and dispatcher are not in Mono); the folder's notice names
        /// none of them, so none is told twice.
        /// </summary>
        [Fact]
        public void Unseen_messages_found_while_the_account_idles_online_are_told_through_the_application_as_arrivals_in_idle()
        {
            using var mail = new DovecotServer();
            using var other = MailAccountRegistrationTests.Deliver(mail, "Minutes of Monday");
            var (provider, container, application) = AddedAccount(mail);
            using var __ = container;
            var mailAccount = application.GetMailAccount(account);
            var heard = new System.Collections.Concurrent.BlockingCollection<MailAccountFolderSynchronizationCompletedEventArgs>();
            var unseen = new System.Collections.Concurrent.BlockingCollection<OfficeSuite.Mail.Core.Messages.AccountUnseenMessagesCreatedEventArgs>();
            application.MailFolderSynchronizationCompleted += (sender, e) => heard.Add(e);
            application.UnseenMessagesCreated += (sender, e) => unseen.Add(e);
            MailAccountRegistrationTests.GoOnline(mainThread, mailAccount);
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            var inbox = mailAccount.Folders.InboxFolder.Id;
            while (heard.TryTake(out var e, TimeSpan.FromSeconds(30)) && e.FolderId != inbox) { }
            var remote = provider.GetService<OfficeSuite.Organizer.Shell.Data.ServiceProviderMap<Account>>()[account]
                .GetService<OfficeSuite.Organizer.Shell.Data.ServiceProviderMap<AccountType>>()[AccountType.Mail].GetService<OfficeSuite.Mail.Core.ServiceInterfaces.IRemoteService>();

            foreach (var subject in new[] { "Budget for March", "Budget for April" })
            {
                // The server dates a message to the second: each comes a second after the sync before it.
                Thread.Sleep(1100);
                other.Inbox.Append(new MailKit.AppendRequest(new MimeKit.MimeMessage(
                    new[] { new MimeKit.MailboxAddress("Bob", "bob@example.org") }, new[] { new MimeKit.MailboxAddress("Ann", "ann@example.org") },
                    subject, new MimeKit.TextPart("plain") { Text = "Attached." })));
                Assert.True(remote.SyncFolderServerToClientAsync(inbox, OfficeSuite.Organizer.Core.Enums.ExecutionPriority.HighUI, CancellationToken.None).Wait(TimeSpan.FromSeconds(60)));
            }

            var told = new System.Collections.Generic.List<OfficeSuite.Mail.Core.Messages.AccountUnseenMessagesCreatedEventArgs>();
            while (told.SelectMany(e => e.Messages).Count() < 2 && unseen.TryTake(out var e, TimeSpan.FromSeconds(30)))
                told.Add(e);
            Assert.Equal(new[] { "Budget for March", "Budget for April" }, told.SelectMany(e => e.Messages).Select(m => m.Subject));
            Assert.All(told, e =>
            {
                Assert.Same(account, e.Account);
                Assert.True(e.InIdle);
                Assert.True(e.DestinationFolderAttributes.HasFlag(MailFolderAttributes.Inbox));
                Assert.NotNull(e.SyncDate);
            });
            Assert.DoesNotContain(heard.Where(e => e.FolderId == inbox), e => e.NewMailMessageIds.Any());
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }
    
        /// <summary>
        /// Send/Receive (the mail shell's SyncMail, on the application's SynchronizeAllAccounts) on an account that is
        /// already online: its synchronization runs, and the message delivered since the last one lands in its inbox.
        /// </summary>
        [Fact]
        public void Send_receive_synchronises_an_account_that_is_already_online()
        {
            using var mail = new DovecotServer();
            using var other = MailAccountRegistrationTests.Deliver(mail, "Minutes of Monday");
            var (_, container, application) = AddedAccount(mail);
            using var __ = container;
            var mailAccount = application.GetMailAccount(account);
            var heard = new System.Collections.Concurrent.BlockingCollection<MailAccountFolderSynchronizationCompletedEventArgs>();
            application.MailFolderSynchronizationCompleted += (sender, e) => heard.Add(e);
            MailAccountRegistrationTests.GoOnline(mainThread, mailAccount);
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            while (heard.TryTake(out _, TimeSpan.FromSeconds(2))) { }

            // The server dates a message to the second: the next one comes a second after the sync.
            Thread.Sleep(1100);
            other.Inbox.Append(new MailKit.AppendRequest(new MimeKit.MimeMessage(
                new[] { new MimeKit.MailboxAddress("Bob", "bob@example.org") }, new[] { new MimeKit.MailboxAddress("Ann", "ann@example.org") },
                "Budget for March", new MimeKit.TextPart("plain") { Text = "Attached." })));
            Assert.True(mainThread.Factory.StartNew(() => application.SynchronizeAllAccounts()).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            var inbox = mailAccount.Folders.InboxFolder.Id;
            MailAccountFolderSynchronizationCompletedEventArgs told = null;
            while (told == null && heard.TryTake(out var e, TimeSpan.FromSeconds(10)))
                if (e.FolderId == inbox && e.NewMailMessageIds.Any())
                    told = e;
            Assert.NotNull(told);
            Assert.Equal("Budget for March", mailAccount.MailMessageLoader.LoadAsync(Assert.Single(told.NewMailMessageIds)).Result.Subject);
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A free user's application goes online with the default account only; the user's other account stays offline.
        /// </summary>
        [Fact]
        public void A_free_user_with_two_accounts_goes_online_with_the_default_one_only()
        {
            using var mail = new DovecotServer();
            var (provider, container, application) = AddedAccount(mail);
            using var __ = container;
            var second = new Account(9, "5f0c2d1e-0000-4000-8000-000000000009");
            Added(provider, second, mail);
            Assert.Same(account, application.DefaultAccount);

            Assert.True(mainThread.Factory.StartNew(() => application.GoOnlineAsync()).Unwrap().Wait(TimeSpan.FromSeconds(60)));
            Assert.True(application.GetMailAccount(account).IsOnline);
            Assert.False(application.GetMailAccount(second).IsOnline);
            mainThread.Factory.StartNew(() => application.GoOfflineAsync(ApplicationOfflineReason.UserRequested)).Unwrap().Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// A multipart/alternative message (its text and its HTML) saved in an account, as an attached .eml is: its
        /// container is no attachment, and its bodies are its text and HTML.
        /// </summary>
        [Fact]
        public void A_multipart_alternative_message_has_no_attachment()
        {
            var (_, container, application) = AddedAccount();
            using var __ = container;
            var mailAccount = application.GetMailAccount(account);
            var message = new MimeKit.MimeMessage(new[] { new MimeKit.MailboxAddress("Bob", "bob@example.org") }, new[] { new MimeKit.MailboxAddress("Ann", "ann@example.org") },
                "Lunch", new MimeKit.MultipartAlternative { new MimeKit.TextPart("plain") { Text = "At noon." }, new MimeKit.TextPart("html") { Text = "<p>At noon.</p>" } });
            var stream = new System.IO.MemoryStream();
            message.WriteTo(stream);
            stream.Position = 0;

            var saved = mainThread.Factory.StartNew(() => mailAccount.MailMessages.SaveStreamAsSummary(stream)).Result;
            var loaded = mailAccount.MailMessageLoader.LoadAsync(saved.Id).Result;
            Assert.Empty(loaded.Attachments);
            Assert.Equal(new[] { "plain", "html" }, loaded.Bodies.Select(p => p.ContentMediaSubType));
        }
    }
}
