using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.AppMode;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Banners;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Utils.Analytics;
using PdfSettingsPage = PDFCommon.ViewModels.FileMenu.Settings.PdfFileMenuSettingsViewModel;
using PdfPreferencesViewModel = PDFCommon.ViewModels.FileMenu.Settings.PdfPreferencesViewModel;
using QuareFen.BrivoVia;
using MiraLor.Models;
using MiraLor.Utils.SharedSettings;
using OfficeSuite.Settings;
using PDFCommon.Bookmarks;
using PDFCommon.Settings;
using PDFCommon.Settings.Migrations;
using PDFCommon.TimeStampServers;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using QuareFen.Configuration.LocalStorageSettings;
using Unity;
using Unity.ServiceLocation;
using Xunit;
using SignatureValidationTime = global::PDF.SignatureValidationTime;

namespace OfficeSuite.Tests.PDF
{
    // The PDF settings are reached through the process-wide ServiceLocator: these tests share its collection.
    [Collection(nameof(ServiceLocator))]
    public class PdfSettingsTests : IDisposable
    {
        private class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
        {
            public ApplicationSettingsRepository(string fileName) : base(fileName, true, null) { }
        }

        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-pdf-settings-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly ApplicationSettingsRepository repository;

        public PdfSettingsTests()
        {
            repository = new ApplicationSettingsRepository(file);
            var container = new UnityContainer();
            container.RegisterInstance<IApplicationSettingsRepository>(repository);
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
        }

        public void Dispose()
        {
            repository.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        [Fact]
        public void FileMenuPdfSettingsStartFromTheirDefaultsAndAreStored()
        {
            var settings = new PdfFileMenuSettingsViewModel();
            Assert.True(settings.UseLogicalPageNumbers);
            Assert.True(settings.VerifySignaturesOnDocumentOpen);
            Assert.Equal(SignatureValidationTime.Signing, settings.SignaturesValidationTime);

            settings.UseLogicalPageNumbers = false;
            settings.SignaturesValidationTime = SignatureValidationTime.Current;

            Assert.False(new PdfFileMenuSettingsViewModel().UseLogicalPageNumbers);
            Assert.Equal(SignatureValidationTime.Current, new PdfFileMenuSettingsViewModel().SignaturesValidationTime);
            Assert.True(settings.PerformRevocationChecks);
        }

        [Fact]
        public void ThePdfSettingsPageListsTheGeneralPreferencesTheUpdateOptionsWhenOfferedAndThePdfPreferences()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IApplicationSettingsRepository>(repository);
            // The page's sections read none of these while the page is built.
            foreach (Type service in new[] { typeof(IApplicationModeViewModel), typeof(IBrivoViaService), typeof(ISharedSettingsRepository), typeof(INavigationAnalyticsTracker) })
            {
                container.RegisterFactory(service, _ => null);
            }
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));

            var withUpdates = new PdfSettingsPage(enableUpdateOptions: true, enableReceiveNotificationsOption: false);
            withUpdates.PreviewActivate(new SubMenuItemParameters { SelectedOption = 1 });
            Assert.Collection(withUpdates.Options,
                o => Assert.IsType<OfficeSuitePreferencesViewModel>(o),
                o => Assert.IsType<UpdateOptionsViewModel>(o),
                o => Assert.IsType<PdfPreferencesViewModel>(o));
            Assert.IsType<UpdateOptionsViewModel>(withUpdates.SelectedOption);

            var withoutUpdates = new PdfSettingsPage(enableUpdateOptions: false, enableReceiveNotificationsOption: false);
            withoutUpdates.PreviewActivate(new SubMenuItemParameters { SelectedOption = 5 });
            Assert.Equal(new[] { typeof(OfficeSuitePreferencesViewModel), typeof(PdfPreferencesViewModel) }, withoutUpdates.Options.Select(o => o.GetType()));
            Assert.IsType<OfficeSuitePreferencesViewModel>(withoutUpdates.SelectedOption);
        }

        [Fact]
        public void TimeStampServersAreStoredAsOneListWithItsDefault()
        {
            var settings = new TimeStampServersSettings();
            Assert.Empty(settings.Servers);
            Assert.Null(settings.DefaultServer);

            settings.Servers = new[]
            {
                new TimeStampServer { Name = "First", URL = "http://127.0.0.1:8080/tsa" },
                new TimeStampServer { Name = "Second", URL = "http://127.0.0.1:8081/tsa", IsDefault = true, RequiresLogon = true },
            };

            var stored = new TimeStampServersSettings();
            Assert.Equal(new[] { "First", "Second" }, stored.Servers.Select(s => s.Name));
            Assert.Equal("http://127.0.0.1:8081/tsa", stored.DefaultServer.URL);
            Assert.True(stored.DefaultServer.RequiresLogon);
        }

        [Fact]
        public void BookmarkWebLinkHistoryIsEmptyAtFirstAndKeepsItsOrder()
        {
            Assert.Empty(BookmarksSettings.URIHistoryList);

            BookmarksSettings.URIHistoryList = new[] { "https://b.example/", "https://a.example/" };

            Assert.Equal(new[] { "https://b.example/", "https://a.example/" }, BookmarksSettings.URIHistoryList);
        }

        [Fact]
        public void WinBackDisplaySettingsAreWrittenAsDefaultsOnFirstReadAndKeptApart()
        {
            Assert.Null(repository.Read<IPdfExtraWinBackSettings>().DialogSettings);

            PdfExtraWinBackDisplaySettings dialog = WinBackSettingsHelper.DialogSettings;
            Assert.Equal(int.MaxValue, dialog.DisplayDay);
            Assert.Equal(0, dialog.DisplayCount);
            Assert.False(string.IsNullOrWhiteSpace(repository.Read<IPdfExtraWinBackSettings>().DialogSettings));

            WinBackSettingsHelper.BanderolSettings = new PdfExtraWinBackDisplaySettings { DisplayDay = 5, DisplayCount = 2, DisplayCountPerDay = 1 };
            PdfExtraWinBackDisplaySettings banderol = WinBackSettingsHelper.BanderolSettings;
            Assert.Equal(5, banderol.DisplayDay);
            Assert.Equal(2, banderol.DisplayCount);
            Assert.Equal(1, banderol.DisplayCountPerDay);
            Assert.Equal(int.MaxValue, WinBackSettingsHelper.DialogSettings.DisplayDay);
        }

        // The PDF programs' tip of the day (the editor's post-load step claims it; the second settings migration
        // carries the old count over into the same settings group).
        [Fact]
        public void TipsOfTheDayAreClaimedOneADelayApartAndStopAfterTheLast()
        {
            var tips = new TipOfTheDayDialogSettings(repository);
            var start = new DateTime(2026, 3, 1, 9, 0, 0, DateTimeKind.Utc);

            Assert.True(tips.TryClaimNextTip(start, 60, out int first));
            Assert.Equal(1, first);
            Assert.Equal(start, new TipOfTheDayDialogSettings(repository).LastTimeDisplayed);

            Assert.False(tips.TryClaimNextTip(start.AddMinutes(59), 60, out int tooSoon));
            Assert.Equal(0, tooSoon);
            Assert.True(tips.TryGetNextTip(start.AddMinutes(60), 60, out int peeked));
            Assert.Equal(2, peeked);
            Assert.Equal(1, tips.TipNumber);

            MiraLor.Settings.ITipOfTheDayDialogSettingsExtensions.Write(repository, settings => settings.TipNumber = TipOfTheDayDialogSettings.MaxTipNumber);
            Assert.True(tips.TryClaimNextTip(start.AddDays(1), 60, out int last));
            Assert.Equal(TipOfTheDayDialogSettings.MaxTipNumber + 1, last);
            Assert.False(tips.TryClaimNextTip(start.AddDays(2), 60, out _));
        }

        // The time-stamp servers' step goes through 104's JSON context, which also lists a WPF type (the window
        // placement's WindowState): under Mono, which has no WPF, that context can't load, so the step isn't followed here.
        private dynamic OldSettings() => new SharedSettings(Path.Combine(Path.GetTempPath(), "officesuite-pdf-old-" + Guid.NewGuid().ToString("N") + ".dat"));

        [Fact]
        public void TheFirstMigrationCarriesTheOldPdfSettingsOverAndAMissingFlagBecomesItsDefault()
        {
            dynamic old = OldSettings();
            old.PDF.IsUseLogicalPageNumbers = false;
            old.PDF.SignaturesValidationTime = SignatureValidationTime.Current;
            old.PDF.Bookmarks.URIHistoryList = new List<string> { "https://a.example/" };
            old.WIA.LastUsedScanner = "Scanner 1";
            old.PdfExtraBanner.BannerClosedDateTime = new DateTime(2026, 1, 2);

            new PdfSettingsMigration_1 { DynamicSettings = old }.Execute(repository);

            Assert.False(SettingsHelper.UseLogicalPageNumbers);
            Assert.True(SettingsHelper.VerifySignaturesOnDocumentOpen);
            Assert.Equal(SignatureValidationTime.Current, SettingsHelper.SignaturesValidationTime);
            Assert.Equal(new[] { "https://a.example/" }, SettingsHelper.BookmarksUriHistoryList);
            Assert.Equal("Scanner 1", repository.Read<IApplicationSettings>().LastUsedScanner);
            Assert.Equal(new DateTime(2026, 1, 2), repository.Read<IBannerSettings>().BannerClosedDateTime);
        }

        [Fact]
        public void AStepThatFailsOnAnOldValueIsSkippedAndTheOthersStillRun()
        {
            dynamic old = OldSettings();
            old.PDF.Bookmarks.URIHistoryList = "not a list";
            old.PDF.IsCommentsViewExpanded = false;
            old.WIA.LastUsedScanner = "Scanner 1";

            new PdfSettingsMigration_1 { DynamicSettings = old }.Execute(repository);

            Assert.Null(repository.Read<IApplicationSettings>().BookmarksUriHistoryList);
            Assert.False(SettingsHelper.IsCommentsViewExpanded);
            Assert.Equal("Scanner 1", repository.Read<IApplicationSettings>().LastUsedScanner);
        }
    }
}
