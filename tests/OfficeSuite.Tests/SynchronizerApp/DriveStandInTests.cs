using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AutoUpdate.TagManager;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Controls.Dialogs;
using MiraLor.Help;
using MiraLor.SingleSign;
using MiraLor.TagManager.Providers;
using Newtonsoft.Json.Linq;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.GarnoVia.Fetch;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.BrivoVia;
using OfficeSuite.Tests.Synchronizer.Engine;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Platform;
using QuareFen.Storage.SQLite.Migrations;
using QuareFen.Windows;
using QuareFen.Windows.TagManager;
using Synchronizer.Core;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Threading;
using Synchronizer.FileSystem;
using SynchronizerApp.DIConfig;
using SynchronizerApp.TagManager;
using SynchronizerApp.Windows.Login.ViewModels;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.SynchronizerApp
{
    /// <summary>
    /// The synchroniser against the account service's stand-in, started as the README starts it (the program with its
    /// settings file and the tag manager's rules beside it), in a domain whose configuration points the programs' settings
    /// at it, as their App.config do (the account service, the PubNub stand-in's subscribe call, the updater's tag manager
    /// download): the updater's download of the rules, the container as the synchroniser's start builds it
    /// (DependencyConfig.Setup, its push channel read from the rules), its setup wizard's sign-in step, and the
    /// MainSyncFolder that the container makes for the signed-in user (as the wizard's folder step hands it on), started
    /// as the widget starts it, between a sync folder and the stand-in's own folder; a second start on the same data
    /// folder, and the drive's share calls.
    /// </summary>
    [Collection(nameof(AccountServiceInstanceTests))]
    public class DriveStandInTests : IDisposable
    {
        internal const string Email = "user@example.com";
        internal const string Password = "secret";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-standin-" + Guid.NewGuid().ToString("N"));
        private readonly Process standIn;
        private readonly string url;
        private readonly Synchroniser synchroniser;

        public DriveStandInTests()
        {
            Directory.CreateDirectory(folder);
            standIn = StartStandIn(out url);
            File.WriteAllText(Path.Combine(folder, "TelreZo.exe.config"), $"<configuration><appSettings><add key=\"BrivoViaApiUrl\" value=\"{url}\" /><add key=\"PubNubOrigin\" value=\"{url}\" />"
                + $"<add key=\"TagManagerUrl\" value=\"{url}tagmanager/\" /></appSettings></configuration>");
            synchroniser = StartSynchroniser();
        }

        public void Dispose()
        {
            synchroniser.Dispose();
            standIn.Kill();
            standIn.WaitForExit();
            // The push listener's subscription outlives the test (the first commit's PubNubListener never unsubscribes) and
            // logs its reconnection attempts into the data folder, so the folder is deleted again when a log was being written.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Directory.Delete(folder, true);
                    return;
                }
                catch (IOException) when (attempt < 20)
                {
                    Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void TheWizardSignsInTheStandInsUserAndTheSyncFolderAndTheDriveFollowEachOther() =>
            synchroniser.Run(nameof(Synchroniser.TheWizardSignsInTheStandInsUserAndTheSyncFolderAndTheDriveFollowEachOther));

        [Fact]
        public void ACopyOfASyncedFileReachesTheDriveAsACopy() => synchroniser.Run(nameof(Synchroniser.ACopyOfASyncedFileReachesTheDriveAsACopy));

        [Fact]
        public void AFolderAndAFileUploadedIntoItOnTheDriveComeDownWithNoLocalChange() =>
            synchroniser.Run(nameof(Synchroniser.AFolderAndAFileUploadedIntoItOnTheDriveComeDownWithNoLocalChange));

        [Fact]
        public void AWrongPasswordIsRefusedWithTheServicesError() => synchroniser.Run(nameof(Synchroniser.AWrongPasswordIsRefusedWithTheServicesError));

        // The synchroniser started again (in a domain of its own, as a new process) on the same data folder as the one that
        // the user signed in to.
        [Fact]
        public void ASignedInSynchroniserStartedAgainIsSignedInThroughItsStoredToken()
        {
            synchroniser.Run(nameof(Synchroniser.TheWizardSignsTheUserInAndStoresItsToken));
            using Synchroniser again = StartSynchroniser();
            again.Run(nameof(Synchroniser.TheStartSignsTheSavedUserInThroughItsStoredToken));
        }

        [Fact]
        public void AFileSharedAndThenUnsharedHasNoLink() => synchroniser.Run(nameof(Synchroniser.AFileSharedAndThenUnsharedHasNoLink));

        /// <summary>
        /// The synchroniser in a domain of its own, whose configuration points it at the stand-in.
        /// </summary>
        private Synchroniser StartSynchroniser()
        {
            // The domain stays loaded: Mono's AppDomain.Unload crashed the test process (UpdaterStartTests).
            AppDomain domain = AppDomain.CreateDomain("synchroniser", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.Combine(folder, "TelreZo.exe.config") });
            return (Synchroniser)domain.CreateInstanceAndUnwrap(typeof(Synchroniser).Assembly.FullName, typeof(Synchroniser).FullName,
                false, 0, null, new object[] { folder, url }, null, null);
        }

        /// <summary>
        /// The stand-in program (Mono runs it here) on its settings file (its user, a free port and its drive folder) and
        /// the rules file that it ships.
        /// </summary>
        private Process StartStandIn(out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            string settings = Path.Combine(folder, "BrivoViaServer.json");
            File.WriteAllText(settings, "{\"Url\":\"" + url + "\",\"Account\":\"account-1\",\"Email\":\"" + Email + "\",\"Password\":\"" + Password
                + "\",\"Name\":\"Example User\",\"Folder\":\"drive\",\"Quota\":1000000}");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TagManager.json"), Path.Combine(folder, "TagManager.json"));
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrivoViaServer.exe");
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var process = Process.Start(new ProcessStartInfo(windows ? program : "mono", (windows ? "" : "\"" + program + "\" ") + "\"" + settings + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // The program says where it listens once it does.
            process.StandardOutput.ReadLine();
            return process;
        }
    }

    /// <summary>
    /// The synchroniser in the test's domain (see DriveStandInTests), on a data folder of its own.
    /// </summary>
    public sealed class Synchroniser : MarshalByRefObject, IDisposable
    {
        private const string Email = DriveStandInTests.Email;
        private const string Password = DriveStandInTests.Password;
        private readonly string folder;
        private readonly string url;
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly IUnityContainer container = new UnityContainer();

        public Synchroniser(string folder, string url)
        {
            this.folder = folder;
            this.url = url;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
            // The updater's download of the tag manager's rules (089's, from its TagManagerUrl) into the suite's data folder.
            using (var updaterSettings = new ApplicationSettingsRepository(Path.Combine(folder, "application.db"), null))
            using (TagManagerFilePeriodicDownloader download = new TagManagerPeriodicDownloaderCreator("OS-Windows-Wpf", new AutoUpdateTagManagerSettingsStorage(updaterSettings)).Create())
            {
                download.Start(SyncMode.UpdateOnlyIfExpired);
                WaitUntil(() => File.Exists(TagManagerFiles.Under(PathConstants.OfficeSuiteDataDirectory).JsonFileName)).Wait();
            }

            // The push channel as App reads it from the edition's tag manager provider: the rules' PubNub (the desktop
            // edition's default, Firebase, registers through Google's hosts).
            DependencyConfig.Setup(container, false, false, () => container.Resolve<DraraTorTagManagerConfigProvider>().GetSynchronizerConfiguration() switch
            {
                { UsePubNub: true, UseFirebase: true } => MessagingType.Both,
                { UsePubNub: true } => MessagingType.PubNub,
                _ => MessagingType.Firebase,
            });
            // App's own registration after Setup: the program's identity to the analytics and the web links.
            container.RegisterInstance(new EldaNixIdentity("Synchronizer"));
            // The suite's file system facade, reading index nodes on Linux where it opens a Windows handle.
            container.RegisterInstance<IFileSystemFacade>(new UnixIndexFileSystemFacade());
            // The program's UI dispatcher (MainThreadDispatcher, on WPF's running Application), which Mono lacks: here what
            // it is handed runs at once, as the application mode's change after a sign-in.
            container.RegisterInstance<IDispatcher>(new ApplicationModeTests.InlineDispatcher());
            container.Resolve<IMigrationsExecutor>().Migrate();
        }

        private string Drive => Path.Combine(folder, "drive");

        public void Dispose()
        {
            AccountService.Instance.TryLogout().Wait();
            ServiceLocator.SetLocatorProvider(null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
        }

        /// <summary>
        /// Runs the named test here; its failure is handed back as its text (xunit's exceptions don't cross domains).
        /// </summary>
        public void Run(string test)
        {
            try
            {
                ((Task)GetType().GetMethod(test).Invoke(this, null)).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        public async Task TheWizardSignsInTheStandInsUserAndTheSyncFolderAndTheDriveFollowEachOther()
        {
            // The step signs the user in; under Mono it goes no further, at the WPF device-limit dialog that its sign-in names.
            await SignIn(Password);
            AccountService account = AccountService.Instance;
            Assert.True(account.CurrentUser.IsLogged);
            Assert.Equal("account-1", account.UserAccount);
            Assert.True(account.ApplicationMode.IsFree);

            string root = Path.Combine(folder, "TelreZo");
            Directory.CreateDirectory(root);
            var user = new SyncUser(account.UserAccount, account.UserToken, account.CurrentUser.Name, root + Path.DirectorySeparatorChar);

            // The widget's view model makes the folder's MainSyncFolder and starts it on the sync thread; with the PubNub
            // listener, connected once the stand-in answers its subscribe, a run starts at once.
            File.WriteAllText(Path.Combine(root, "local.txt"), "made here");
            File.WriteAllText(Path.Combine(Drive, "remote.txt"), "made on the drive");
            using MainSyncFolder syncFolder = container.Resolve<Func<ISyncUser, MainSyncFolder>>()(user);
            await OnSyncThread(syncFolder.Start);

            await WaitUntil(() => File.Exists(Path.Combine(Drive, "local.txt")) && File.Exists(Path.Combine(root, "remote.txt")));
            Assert.Equal("made here", File.ReadAllText(Path.Combine(Drive, "local.txt")));
            Assert.Equal("made on the drive", File.ReadAllText(Path.Combine(root, "remote.txt")));

            // A deletion on the drive comes down, and one in the sync folder goes up.
            File.Delete(Path.Combine(Drive, "remote.txt"));
            File.Delete(Path.Combine(root, "local.txt"));
            await WaitUntil(() => !File.Exists(Path.Combine(Drive, "local.txt")) && !File.Exists(Path.Combine(root, "remote.txt")));
            Assert.False(File.Exists(Path.Combine(Drive, "local.txt")));
            Assert.False(File.Exists(Path.Combine(root, "remote.txt")));
            await OnSyncThread(syncFolder.Stop);
        }

        // A copy of a synced file in the sync folder holds the same bytes, which the engine asks the drive to copy
        // (files-sync/copy-file) rather than upload.
        public async Task ACopyOfASyncedFileReachesTheDriveAsACopy()
        {
            await SignIn(Password);
            AccountService account = AccountService.Instance;
            string root = Path.Combine(folder, "TelreZo");
            Directory.CreateDirectory(root);
            var user = new SyncUser(account.UserAccount, account.UserToken, account.CurrentUser.Name, root + Path.DirectorySeparatorChar);
            File.WriteAllText(Path.Combine(root, "report.txt"), "synced first");
            using MainSyncFolder syncFolder = container.Resolve<Func<ISyncUser, MainSyncFolder>>()(user);
            await OnSyncThread(syncFolder.Start);
            await WaitUntil(() => File.Exists(Path.Combine(Drive, "report.txt")));

            File.Copy(Path.Combine(root, "report.txt"), Path.Combine(root, "report copy.txt"));
            await WaitUntil(() => File.Exists(Path.Combine(Drive, "report copy.txt")));

            Assert.Equal("synced first", File.ReadAllText(Path.Combine(Drive, "report copy.txt")));
            Assert.True(File.Exists(Path.Combine(Drive, "report.txt")));
            await OnSyncThread(syncFolder.Stop);
        }

        // Another device's new folder and upload into it through the service's calls: the drive publishes them, and the
        // PubNub listener's messages start the run that brings them down (the new folder read again, not taken as deleted).
        public async Task AFolderAndAFileUploadedIntoItOnTheDriveComeDownWithNoLocalChange()
        {
            await SignIn(Password);
            AccountService account = AccountService.Instance;
            string root = Path.Combine(folder, "TelreZo");
            Directory.CreateDirectory(root);
            var user = new SyncUser(account.UserAccount, account.UserToken, account.CurrentUser.Name, root + Path.DirectorySeparatorChar);
            using MainSyncFolder syncFolder = container.Resolve<Func<ISyncUser, MainSyncFolder>>()(user);
            int runs = 0;
            syncFolder.SyncFinished += (sender, e) => runs++;
            await OnSyncThread(syncFolder.Start);
            await WaitUntil(() => runs > 0);

            using (var client = new WebClient())
            {
                JToken Call(string command, string name, JObject request) => JObject.Parse((string)JObject.Parse(client.UploadString(url,
                    $"path=files-sync&command={command}&account={account.UserAccount}&tkn={account.UserToken}&{name}={WebUtility.UrlEncode(request.ToString())}"))["result"])["result"];
                JToken remote = Call("mkdir", "mkdir-request", new JObject { ["parent"] = null, ["name"] = "remote" });
                JToken stream = Call("stream-create", "stream-create-request", new JObject { ["parent"] = remote, ["name"] = "remote.txt" });
                client.UploadString((string)stream["url"], "made elsewhere");
                Call("stream-commit", "stream-commit-request", new JObject { ["id"] = stream["id"], ["revision"] = stream["revisionId"] });
            }

            await WaitUntil(() => File.Exists(Path.Combine(root, "remote", "remote.txt")));
            Assert.Equal("made elsewhere", File.ReadAllText(Path.Combine(root, "remote", "remote.txt")));
            await OnSyncThread(syncFolder.Stop);
        }

        public async Task AWrongPasswordIsRefusedWithTheServicesError()
        {
            SetupDriveWizardViewModel wizard = await SignIn("wrong");

            var login = Assert.IsType<SelectLoginViewModel>(wizard.CurrentStep);
            Assert.Equal(SharedStrings.MSCEpasswordDoesNotMatch, login.ErrorMessage);
            Assert.False(AccountService.Instance.CurrentUser.IsLogged);
        }

        // The wizard's sign-in stores the user's token for the next start.
        public async Task TheWizardSignsTheUserInAndStoresItsToken()
        {
            await SignIn(Password);
            using ISingleSignStore store = container.Resolve<ISingleSignStore>();
            await WaitUntil(() => store.Read() != null);
            Assert.Equal(AccountService.Instance.UserToken, store.Read()?.Token);
        }

        // The start (MainWindowViewModel.Init) signs in first through 104's SingleSign, with the token that the wizard's
        // sign-in stored (auth/sign-in-by-token).
        public async Task TheStartSignsTheSavedUserInThroughItsStoredToken()
        {
            Assert.False(AccountService.Instance.CurrentUser.IsLogged);
            using (SingleSign singleSign = container.Resolve<Func<SingleSign>>()())
                await singleSign.Manage();

            Assert.True(AccountService.Instance.CurrentUser.IsLogged);
            Assert.Equal("account-1", AccountService.Instance.UserAccount);
        }

        // The synchroniser's share calls (its file share's and Share dialog's): a shared file's record gives its link, and
        // once sharing is stopped (the access none), none.
        public async Task AFileSharedAndThenUnsharedHasNoLink()
        {
            await SignIn(Password);
            AccountService account = AccountService.Instance;
            File.WriteAllText(Path.Combine(Drive, "shared.txt"), "shared");
            var files = container.Resolve<IFiles>();
            FileResult file = (await container.Resolve<IFilesSync>().ListAll(account.UserAccount, account.UserToken, new ListOptions { Size = 100 }, default)).Result.Items
                .Single(f => f.Name == "shared.txt");
            var id = new FileId { Account = file.Account, Key = file.Key };

            string link = await files.SharePubliclyWithAccess(account.UserAccount, account.UserToken, id, ShareAccess.Read, default);
            FileDetails shared = await files.FileDetails(account.UserAccount, account.UserToken, file.Account, file.Key, default);
            Assert.True(shared.PubliclyShared);
            Assert.Equal(link, shared.ShareInformation.PublicShareLink);

            await files.SharePubliclyWithAccess(account.UserAccount, account.UserToken, id, ShareAccess.None, default);
            FileDetails unshared = await files.FileDetails(account.UserAccount, account.UserToken, file.Account, file.Key, default);
            Assert.False(unshared.PubliclyShared);
            Assert.Null(unshared.ShareInformation?.PublicShareLink);
        }

        /// <summary>
        /// The wizard's first step as the user goes through it: the address (the service knows it by its password), then
        /// the password.
        /// </summary>
        private async Task<SetupDriveWizardViewModel> SignIn(string password)
        {
            // Its help center (only its purchase-not-linked step's) stands on the suite's WPF dialog service, which Mono lacks.
            var wizard = container.Resolve<SetupDriveWizardViewModel>(new ParameterOverride("helpCenter", new InjectionParameter(typeof(HelpCenter), null)));
            var login = Assert.IsType<SelectLoginViewModel>(wizard.CurrentStep);
            login.Email = Email;
            login.ContinueCommand.Execute(new PasswordFeed(password));
            await WaitUntil(() => !login.IsBusy && login.HasCustomAccount);
            login.ContinueCommand.Execute(new PasswordFeed(password));
            await WaitUntil(() => !login.IsBusy && (!string.IsNullOrEmpty(login.ErrorMessage) || AccountService.Instance.CurrentUser.IsLogged));
            return wizard;
        }

        /// <summary>
        /// As the widget's view model runs the sync folder's Start and Stop: on the sync thread.
        /// </summary>
        private Task OnSyncThread(Action action) =>
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, container.Resolve<SingleThreadTaskScheduler>());

        private static async Task WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                await Task.Delay(50);
            }
        }

        private sealed class PasswordFeed : IPasswordFeed
        {
            private readonly string password;

            public PasswordFeed(string password) => this.password = password;

            public string GetPassword() => password;

            public void Clear() { }
        }
    }
}
