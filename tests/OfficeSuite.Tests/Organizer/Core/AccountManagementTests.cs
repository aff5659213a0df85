using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.OAuth2;
using OfficeSuite.OAuth2.Providers;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Organizer.Storage;
using QuareFen.Telemetry;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Tests.Organizer.Core
{
    /// <summary>
    /// Account management: an account set up through the organizer's configurator, its settings kept in
    /// the account settings store on SQLite, its OAuth token refreshed at the provider, and its storage removed.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class AccountManagementTests : IDisposable
    {
        /// <summary>
        /// The mail part's configuration and configurator (098, not in the build yet), which the program hands
        /// to the organizer's configurator: they write the mail address and name of the account.
        /// </summary>
        public sealed class MailConfiguration : IAccountConfiguration
        {
            public AccountType AccountType => AccountType.Mail;

            public string Address { get; set; }

            public string Name { get; set; }
        }

        public sealed class MailConfigurator(IAccountSettingsService settings) : IAccountConfigurator
        {
            public bool Configure(IAccountConfiguration config)
            {
                var mail = (MailConfiguration)config;
                settings.SetValue(MailAccountSettingsDefinitions.MailAddress, mail.Address);
                settings.SetValue(MailAccountSettingsDefinitions.DisplayName, mail.Name);
                return true;
            }
        }

        public sealed class CalendarConfiguration : IAccountConfiguration
        {
            public AccountType AccountType => AccountType.Calendar;
        }

        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(2, "6a1f0c2e-3b4c-4d5e-8f70-000000000002");
        private LocalHttpServer tokenServer;
        private readonly List<IRegistrationContainer> containers = new List<IRegistrationContainer>();

        public void Dispose()
        {
            Stop();
            tokenServer?.Dispose();
            fixture.Dispose();
        }

        private void Stop()
        {
            containers.ForEach(container => container.Dispose());
            containers.Clear();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// The application scope with the parts' registrations, and the account's settings store and
        /// services as the shell registers them for an organizer account.
        /// </summary>
        private IServiceProvider Start(bool signInProvider = false)
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.AddOrganizerCoreApplicationServices();
            IServiceCollection services = scope.Services;
            services.AddSingleton<ILogger>(fixture.Logger);
            services.AddSingleton<IGlobalSettings>(fixture.Settings);
            services.AddSingleton<ITelemetry, NullTelemetry>();
            services.AddSingleton<IOAuthRedirectUrlProvider, OAuthRedirectUrlProvider>();
            services.AddOAuth2Services();
            services.AddApplicationOrganizerStorageServices();
            services.AddSingleton<IAccountSettingsDbContext>(sp => new AccountSettingsDbContext(
                new DataSource(sp.GetService<IStorageFileProvider>().GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                DataConnectionOptions.Blocking, sp.GetService<ILogger>()));
            services.AddSingleton<IAccountSettingsService, AccountSettingsService>();
            services.AddSingleton<IAccountEmailAddressService, AccountEmailAddressService>();
            services.AddSingleton<IAccessToken, AccessTokenSource>();
            services.AddSingleton<IOAuthAccessTokenProvider, OAuthAccessTokenProvider>();
            services.AddSingleton(sp => new Dictionary<AccountType, IAccountConfigurator>
            {
                [AccountType.Mail] = new MailConfigurator(sp.GetService<IAccountSettingsService>()),
            });

            var container = scope.BuildContainer();
            containers.Add(container);
            IServiceProvider provider = container.ServiceProvider;
            if (signInProvider)
            {
                tokenServer = new LocalHttpServer(request => request.Contains("refresh_token=rt-1")
                    ? (200, "{\"access_token\":\"at-2\",\"refresh_token\":\"rt-2\",\"expires_in\":3600}")
                    : (400, "{\"error\":\"invalid_grant\"}"));
                provider.GetService<IOAuthProviderService>().GetProvider(ServerProviderType.Microsoft365Graph).TokenEndpoint = tokenServer.Url + "token";
            }

            // The settings store is the first that the storage manager migrates for an account (the mail,
            // calendar and contacts stores follow with their parts).
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new AccountSettingsStoreMigrationService(account, provider.GetService<IDbConnectionProvider>(), fixture.Logger, fixture.FileProvider).MigrateToLatest(), result => Assert.True(result.IsSuccessful));
            return provider;
        }

        private static AccountConfigurationContext MailAccount(int expiresIn) =>
            new AccountConfigurationContext(new[] { new MailConfiguration { Address = "user@example.com", Name = "User Name" } })
            {
                DisplayName = "Work",
                OAuthResult = new OAuthResult(ServerProviderType.Microsoft365Graph) { Token = "at-1", RefreshToken = "rt-1", ExpiresIn = expiresIn },
            };

        [Fact]
        public void SetUp_StoresTheAccountsSettings_ReadBackFromItsStoreAfterARestart()
        {
            using (var configurator = Start().GetService<IOrganizerAccountConfigurator>())
            {
                Assert.True(configurator.Configure(MailAccount(3600)));
            }

            Stop();
            IServiceProvider provider = Start();
            var settings = provider.GetService<IAccountSettingsService>();
            var addresses = provider.GetService<IAccountEmailAddressService>();

            Assert.Equal(AccountType.Mail, settings.GetValue(AccountSettingsDefinitions.AccountType));
            Assert.Equal(("Work", true, ServerProviderType.Microsoft365Graph), (settings.GetValue(AccountSettingsDefinitions.DisplayName), settings.GetValue(AccountSettingsDefinitions.IsOAuth), settings.GetValue(AccountSettingsDefinitions.ServerProviderType)));
            Assert.Equal(("at-1", "rt-1", 3600), (settings.GetValue(AccountSettingsDefinitions.AccessToken), settings.GetValue(AccountSettingsDefinitions.RefreshToken), settings.GetValue(AccountSettingsDefinitions.TokenExpiresInSeconds)));
            Assert.InRange(settings.GetValue(AccountSettingsDefinitions.TokenExpires), DateTime.UtcNow.AddSeconds(3500), DateTime.UtcNow.AddSeconds(3600));
            // What the mail configurator wrote is what the account's address service reads.
            Assert.Equal(("user@example.com", "User Name"), (addresses.GetCurrentAccountEmailAddress(), addresses.GetCurrentAccountDisplayName()));
        }

        [Fact]
        public async Task ExpiredAccessToken_IsRefreshedAtTheProviderAndStored_ThenUsedUntilItExpires()
        {
            IServiceProvider provider = Start(signInProvider: true);
            provider.GetService<IOrganizerAccountConfigurator>().Configure(MailAccount(0));
            var settings = provider.GetService<IAccountSettingsService>();

            Assert.Equal("at-2", await provider.GetService<IAccessToken>().GetValueAsync());
            Assert.Equal("at-2", await provider.GetService<IAccessToken>().GetValueAsync());
            Assert.Equal("at-2", provider.GetService<IOAuthAccessTokenProvider>().GetAccessToken());

            Assert.Contains("grant_type=refresh_token", Assert.Single(tokenServer.Requests));
            Assert.Equal(("at-2", "rt-2", 3600), (settings.GetValue(AccountSettingsDefinitions.AccessToken), settings.GetValue(AccountSettingsDefinitions.RefreshToken), settings.GetValue(AccountSettingsDefinitions.TokenExpiresInSeconds)));
            Assert.InRange(settings.GetValue(AccountSettingsDefinitions.TokenExpires), DateTime.UtcNow.AddSeconds(3500), DateTime.UtcNow.AddSeconds(3600));
        }

        [Fact]
        public async Task AccessToken_ExpiryTooFarAheadIsRefreshed_ARefusedGrantLeavesAnEmptyTokenAndKeepsTheRefreshToken()
        {
            IServiceProvider provider = Start(signInProvider: true);
            provider.GetService<IOrganizerAccountConfigurator>().Configure(MailAccount(3600));
            var settings = provider.GetService<IAccountSettingsService>();

            // A clock set back: the stored expiry lies further ahead than the token's lifetime.
            settings.SetValue(AccountSettingsDefinitions.TokenExpires, DateTime.UtcNow.AddHours(3));
            Assert.Equal("at-2", await provider.GetService<IAccessToken>().GetValueAsync());

            settings.SetValue(AccountSettingsDefinitions.TokenExpires, DateTime.UtcNow);
            Assert.Equal(string.Empty, provider.GetService<IOAuthAccessTokenProvider>().GetAccessToken());
            Assert.Equal("rt-2", settings.GetValue(AccountSettingsDefinitions.RefreshToken));
            Assert.Equal(2, tokenServer.Requests.Count);

            // Without a refresh token there is nothing to renew, and no token is handed out.
            settings.SetValue(AccountSettingsDefinitions.RefreshToken, null);
            Assert.Equal(string.Empty, provider.GetService<IOAuthAccessTokenProvider>().GetAccessToken());
            Assert.Equal(2, tokenServer.Requests.Count);
        }

        [Fact]
        public void Configurator_NeedsAnAccountType_AddsTypesAsFlags_KeepsTokensWithoutSignIn_AndRefusesAnUnknownType()
        {
            IServiceProvider provider = Start();
            var configurator = provider.GetService<IOrganizerAccountConfigurator>();
            var settings = provider.GetService<IAccountSettingsService>();

            Assert.False(configurator.Configure(new AccountConfigurationContext(new IAccountConfiguration[0]) { DisplayName = "Nothing" }));
            Assert.Equal((AccountType.None, ""), (settings.GetValue(AccountSettingsDefinitions.AccountType), settings.GetValue(AccountSettingsDefinitions.DisplayName)));

            configurator.Configure(MailAccount(3600));
            var calendar = new CalendarConfiguration();
            Assert.Throws<KeyNotFoundException>(() => configurator.Configure(new AccountConfigurationContext(new IAccountConfiguration[] { calendar }) { DisplayName = "Home" }));

            Assert.Equal(AccountType.Mail | AccountType.Calendar, settings.GetValue(AccountSettingsDefinitions.AccountType));
            Assert.Equal(("Home", "at-1", true), (settings.GetValue(AccountSettingsDefinitions.DisplayName), settings.GetValue(AccountSettingsDefinitions.AccessToken), settings.GetValue(AccountSettingsDefinitions.IsOAuth)));
        }

        [Fact]
        public async Task RemovedAccount_LosesItsMailStoresAndThenItsWholeFolder()
        {
            IServiceProvider provider = Start();
            var storage = provider.GetService<IStorageManager>();
            var files = provider.GetService<IStorageFileProvider>();
            string[] mailStores = { files.GetAccountStoreFileName(account, DbContextType.MailAccountStore), files.GetAccountStoreFileName(account, DbContextType.MailAccountStore, "part_content"), files.GetAccountStoreFileName(account, DbContextType.MailAccountIndexStore) };
            Array.ForEach(mailStores, file => File.WriteAllText(file, ""));
            File.WriteAllText(mailStores[0] + "-wal", "");
            Stop();

            storage.DeleteAccountMailStorage(account);
            Assert.DoesNotContain(mailStores.Append(mailStores[0] + "-wal"), File.Exists);
            Assert.True(File.Exists(files.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore)));

            await storage.DeleteAccountStorageAsync(account);
            Assert.False(Directory.Exists(files.GetFolderFullPath(account)));
        }

        [Fact]
        public void ServerProvider_IsKnownByTheAddress_AndGivesItsDomain()
        {
            var service = new ServerProviderTypeService();

            Assert.Equal(
                new[] { ServerProviderType.Gmail, ServerProviderType.Icloud, ServerProviderType.Aol, ServerProviderType.OutlookHotmail, ServerProviderType.Microsoft365Exchange, ServerProviderType.Other },
                new[] { "a@gmail.com", "a@icloud.com", "a@aol.com", "a@hotmail.com", "a@contoso.office365.com", "a@example.com" }.Select(service.GetServerProviderType).ToArray());
            Assert.Equal(
                new[] { "outlook.com", "outlook.com", "office365.com", "gmail.com", null },
                new[] { ServerProviderType.OutlookHotmail, ServerProviderType.ExchangeOnline, ServerProviderType.Microsoft365Exchange, ServerProviderType.Gmail, ServerProviderType.Other }.Select(service.GetDomainByServerProviderType).ToArray());
        }

        [Fact]
        public void SearchSuggestions_FromTheRegistration_AreKeptInTheApplicationStore_NewestFirst()
        {
            IServiceProvider provider = Start();
            Assert.All(provider.GetService<IStorageManager>().MigrateApplicationStorage(), result => Assert.True(result.IsSuccessful));
            var suggestions = provider.GetService<ISearchSuggestionsService>();

            suggestions.AddSuggestion("invoice march");
            suggestions.AddSuggestion("Lunch");
            // A search typed again, in any case, moves to the newest place.
            suggestions.AddSuggestion("INVOICE March");

            Assert.Equal(new[] { "INVOICE March", "Lunch" }, suggestions.GetSuggestions(null).ToArray());
            Assert.Equal(new[] { "INVOICE March" }, suggestions.GetSuggestions("invoice").ToArray());
            Assert.True(provider.GetService<IAppStoreDbContext>().ApplicationSettings.TryFindByKey(ApplicationSettingsDefinitions.SearchSuggestions.Name, out string stored));
            Assert.Contains("Lunch", stored);
            Assert.DoesNotContain("invoice march", stored);
        }

        [Fact]
        public void DeletedSignature_UserOnesAreRemoved_TheSystemDefaultIsOnlyMarkedDeleted()
        {
            IServiceProvider provider = Start();
            Assert.All(provider.GetService<IStorageManager>().MigrateApplicationStorage(), result => Assert.True(result.IsSuccessful));
            var signatures = new SignatureService(provider.GetService<IAppStoreDbContext>());
            signatures.Insert(new Signature { Name = "Work", Type = SignatureFlags.UserDefined, Content = "<p>Regards</p>" });
            signatures.Insert(new Signature { Name = "Default", Type = SignatureFlags.SystemDefault, Content = "<p>Sent</p>" });

            foreach (var signature in signatures.GetAll().ToList())
            {
                signatures.Delete(signature.Id);
            }

            Signature kept = Assert.Single(signatures.GetAll());
            Assert.Equal(SignatureFlags.SystemDefault | SignatureFlags.Deleted, kept.Type);
            Assert.Equal("Default", signatures.GetSystemDefaultSignature()?.Name);
        }
    }

}
