using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BrivoViaServer;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Controls.Dialogs;
using MiraLor.Help;
using OfficeSuite.Tests.BrivoVia;
using OfficeSuite.Tests.Synchronizer.Engine;
using QuareFen.Localization.Resources;
using QuareFen.Platform;
using QuareFen.Storage.SQLite.Migrations;
using QuareFen.Windows;
using Synchronizer.Core;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Threading;
using Synchronizer.FileSystem;
using SynchronizerApp.DIConfig;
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
    /// settings file): the container as the synchroniser's start builds it (DependencyConfig.Setup), its setup wizard's
    /// sign-in step, and the MainSyncFolder that the container makes for the signed-in user (as the wizard's folder step
    /// hands it on), started as the widget starts it, between a sync folder and the stand-in's own folder.
    /// </summary>
    [Collection(nameof(AccountServiceInstanceTests))]
    public class DriveStandInTests : IDisposable
    {
        private const string Email = "user@example.com";
        private const string Password = "secret";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-standin-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly Process standIn;
        private readonly IUnityContainer container = new UnityContainer();

        public DriveStandInTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
            // The push channel as App reads it where the tag manager's UsePubNub alone is set (the desktop edition's default,
            // Firebase, registers through Google's hosts).
            DependencyConfig.Setup(container, false, false, () => MessagingType.PubNub);
            // App's own registration after Setup: the program's identity to the analytics and the web links.
            container.RegisterInstance(new EldaNixIdentity("Synchronizer"));
            // The suite's file system facade, reading index nodes on Linux where it opens a Windows handle.
            container.RegisterInstance<IFileSystemFacade>(new UnixIndexFileSystemFacade());
            container.Resolve<IMigrationsExecutor>().Migrate();
            standIn = StartStandIn(out string url);
            // The program's App.config points the account service at the stand-in's usual address; this one has its own port.
            container.Resolve<AccountService>().ApiUrl = url;
        }

        private string Drive => Path.Combine(folder, "drive");

        public void Dispose()
        {
            AccountService.Instance.TryLogout().Wait();
            ServiceLocator.SetLocatorProvider(null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            standIn.Kill();
            standIn.WaitForExit();
            Directory.Delete(folder, true);
        }

        [Fact]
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
            // listener, whose subscribe reports it connected, a run starts at once.
            File.WriteAllText(Path.Combine(root, "local.txt"), "made here");
            File.WriteAllText(Path.Combine(Drive, "remote.txt"), "made on the drive");
            using MainSyncFolder syncFolder = container.Resolve<Func<ISyncUser, MainSyncFolder>>()(user);
            await OnSyncThread(syncFolder.Start);

            await WaitUntil(() => File.Exists(Path.Combine(Drive, "local.txt")) && File.Exists(Path.Combine(root, "remote.txt")));
            Assert.Equal("made here", File.ReadAllText(Path.Combine(Drive, "local.txt")));
            Assert.Equal("made on the drive", File.ReadAllText(Path.Combine(root, "remote.txt")));

            // A deletion on the drive comes down with the next run, which the sync folder's own deletion starts.
            File.Delete(Path.Combine(Drive, "remote.txt"));
            File.Delete(Path.Combine(root, "local.txt"));
            await WaitUntil(() => !File.Exists(Path.Combine(Drive, "local.txt")) && !File.Exists(Path.Combine(root, "remote.txt")));
            Assert.False(File.Exists(Path.Combine(Drive, "local.txt")));
            Assert.False(File.Exists(Path.Combine(root, "remote.txt")));
            await OnSyncThread(syncFolder.Stop);
        }

        // A copy of a synced file in the sync folder holds the same bytes, which the engine asks the drive to copy
        // (files-sync/copy-file) rather than upload.
        [Fact]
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

        [Fact]
        public async Task AWrongPasswordIsRefusedWithTheServicesError()
        {
            SetupDriveWizardViewModel wizard = await SignIn("wrong");

            var login = Assert.IsType<SelectLoginViewModel>(wizard.CurrentStep);
            Assert.Equal(SharedStrings.MSCEpasswordDoesNotMatch, login.ErrorMessage);
            Assert.False(AccountService.Instance.CurrentUser.IsLogged);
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

        /// <summary>
        /// The stand-in program (Mono runs it here) on its settings file: its user, a free port and its drive folder.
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
