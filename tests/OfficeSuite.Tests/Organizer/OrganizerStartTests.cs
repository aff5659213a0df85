using System;
using System.IO;
using System.Collections.Generic;
using OfficeSuite.Cef;
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class OrganizerStartTests
    {
        /// <summary>
        /// The Organizer's App sets the embedded browser up in its constructor, loads it before the mail
        /// application runs and unloads it on exit.
        /// </summary>
        [Fact]
        public void EmbeddedBrowser_LoadsOnlyAfterItsSetUp_WithItsCacheFolder_OncePerProcess()
        {
            string cache = Path.Combine(Path.GetTempPath(), "officesuite-cef-" + Guid.NewGuid().ToString("N"));
            try
            {
                CefLoader.Unload();
                Assert.Throws<ArgumentNullException>(() => CefLoader.Setup(null));

                CefLoader.Setup(new CefAppSettings { CachePath = cache, LogSeverity = LogSeverity.Disable });
                Assert.False(Directory.Exists(cache));

                CefLoader.EnsureInitialized();
                CefLoader.EnsureInitialized();
                Assert.True(CefLoader.IsInitialized);
                Assert.True(Directory.Exists(cache));
                Assert.Throws<InvalidOperationException>(() => CefLoader.Setup(new CefAppSettings { CachePath = cache }));

                CefLoader.Unload();
                Assert.False(CefLoader.IsInitialized);
                CefLoader.Setup(new CefAppSettings { CachePath = cache });
            }
            finally
            {
                CefLoader.Unload();
                if (Directory.Exists(cache))
                {
                    Directory.Delete(cache, true);
                }
            }
        }

        /// <summary>
        /// The App's constructor initializes its IUIApplication, whose ApplicationBootstrapper lays out the data, log, cache
        /// and account folders before the application factory runs; only the first start finds the temporary account's folder
        /// missing.
        /// </summary>
        [Fact]
        public void Initialize_CreatesTheFolderLayoutBeforeTheApplication_AndTellsTheFirstStartByItsTempAccountFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "officesuite-start-" + Guid.NewGuid().ToString("N"));
            var settings = new StorageFixture.FolderSettings(root);
            try
            {
                string[] folders =
                {
                    settings.DataDirectory, settings.ImapLogsDirectory, settings.Pop3LogsDirectory, settings.SmtpLogsDirectory,
                    settings.BrowserCacheDirectory, settings.AttachmentsCacheDirectory, settings.ResourcesCacheDirectory,
                    settings.LocalAccountFullPath, settings.TempAccountFullPath
                };
                int factoryCalls = 0;
                Func<IApplication> factory = () =>
                {
                    factoryCalls++;
                    Assert.All(folders, folder => Assert.True(Directory.Exists(folder), folder));
                    return null;
                };

                var firstStart = new ApplicationBootstrapper(factory, settings);
                firstStart.Initialize();
                Assert.Equal(1, factoryCalls);
                Assert.True(firstStart.TempDirectoryWasCreatedOnStartup);

                var secondStart = new ApplicationBootstrapper(factory, settings);
                secondStart.Initialize();
                Assert.Equal(2, factoryCalls);
                Assert.False(secondStart.TempDirectoryWasCreatedOnStartup);
            }
            finally
            {
                // The cache root is joined with a backslash, so off Windows it stands beside the data folder.
                foreach (string folder in new[] { root, settings.RootCacheDirectory })
                {
                    if (Directory.Exists(folder))
                    {
                        Directory.Delete(folder, true);
                    }
                }
            }
        }

        /// <summary>
        /// The main window shows the shell view model that the layout provider holds for the chosen layout: each layout's
        /// type is resolved once when the provider is built, a later registration of a layout replaces the earlier one,
        /// a layout whose shell cannot be resolved gives null and an unregistered layout is refused.
        /// </summary>
        [Fact]
        public void LayoutProvider_ResolvesEachRegisteredShellOnce_KeepsTheLastRegistration_AndRefusesAnUnregisteredLayout()
        {
            var asked = new List<Type>();
            var layouts = new MainLayoutViewModelCollection();
            layouts.RegisterLayoutViewModel<FirstShell>(MainLayoutType.Mail)
                .RegisterLayoutViewModel<SecondShell>(MainLayoutType.Mail)
                .RegisterLayoutViewModel<SecondShell>(MainLayoutType.Calendar);
            IMainLayoutViewModelProvider provider = layouts.BuildProvider(new RecordingServiceProvider(asked));

            Assert.Equal(new[] { typeof(SecondShell), typeof(SecondShell) }, asked);
            Assert.Null(provider.GetShellViewModel(MainLayoutType.Mail));
            Assert.Throws<ArgumentException>(() => provider.GetShellViewModel(MainLayoutType.Contacts));
        }

        /// <summary>
        /// The main window's command set (its WindowCommands resource, 005's MainWindowCommands): the folder tree's paste
        /// joins PasteMessages, which may run only once the tree can paste; the message list tells it of a copy through
        /// RaisePasteCommandCanExecuteChanged.
        /// </summary>
        [Fact]
        public void MainWindowCommands_PasteMessages_FollowsTheFolderTreesPaste_WhenTheListTellsOfACopy()
        {
            bool copied = false;
            var commands = new OfficeSuite.Organizer.Wpf.Core.MainWindowCommands();
            commands.PasteMessages.RegisterCommand(new Prism.Commands.DelegateCommand(() => { }, () => copied));
            int changes = 0;
            commands.PasteMessages.CanExecuteChanged += (s, e) => changes++;
            Assert.False(commands.PasteMessages.CanExecute(null));

            copied = true;
            commands.RaisePasteCommandCanExecuteChanged();

            Assert.Equal(1, changes);
            Assert.True(commands.PasteMessages.CanExecute(null));
            Assert.False(commands.Delete.CanExecute(null));
        }

        /// <summary>
        /// The main window's Print monitors its commands' activity (as the first commit sets it: the message list's
        /// print active, the reading pane's and the calendar's not): Ctrl+P prints once, through the list's, and a
        /// print that turns active takes part from then on, the window's Print told of it.
        /// </summary>
        [Fact]
        public void MainWindowCommands_Print_RunsOnlyItsActivePrints()
        {
            var printed = new List<string>();
            var commands = new OfficeSuite.Organizer.Wpf.Core.MainWindowCommands();
            var listPrint = new Prism.Commands.DelegateCommand(() => printed.Add("list")) { IsActive = true };
            var detailsPrint = new Prism.Commands.DelegateCommand(() => printed.Add("details"));
            var calendarPrint = new Prism.Commands.DelegateCommand(() => printed.Add("calendar"));
            commands.Print.RegisterCommand(listPrint);
            commands.Print.RegisterCommand(detailsPrint);
            commands.Print.RegisterCommand(calendarPrint);

            commands.Print.Execute(null);
            Assert.Equal(new[] { "list" }, printed);

            int changes = 0;
            commands.Print.CanExecuteChanged += (s, e) => changes++;
            listPrint.IsActive = false;
            Assert.False(commands.Print.CanExecute(null));
            calendarPrint.IsActive = true;
            printed.Clear();
            commands.Print.Execute(null);

            Assert.Equal(2, changes);
            Assert.Equal(new[] { "calendar" }, printed);
        }

        private sealed class RecordingServiceProvider(List<Type> asked) : IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                asked.Add(serviceType);
                return null;
            }
        }

        private abstract class FirstShell() : ShellViewModelBase(null, null, null, null, null, null, null);

        private abstract class SecondShell() : ShellViewModelBase(null, null, null, null, null, null, null);
    }
}
