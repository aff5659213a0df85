using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiraLor.Settings;
using QuareFen.Core.Contracts.Interfaces;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Configuration
{
    /// <summary>
    /// The settings proxy core, through 104's OfficeSuiteSettings store and its generated proxies.
    /// </summary>
    public class JsonSettingsTests : IDisposable
    {
        private readonly string fileName = Path.Combine(Path.GetTempPath(), "officesuite-settings-" + Guid.NewGuid().ToString("N"), "settings.json");
        private readonly RecordingLogger logger = new RecordingLogger();

        public void Dispose()
        {
            if (Directory.Exists(Path.GetDirectoryName(fileName)))
            {
                Directory.Delete(Path.GetDirectoryName(fileName), true);
            }
        }

        private OfficeSuiteSettings Store() => new OfficeSuiteSettings(logger, fileName);

        [Fact]
        public void DefaultsStandUntilAValueIsSetAndASetValueIsReadByANewStoreOverTheSameFile()
        {
            IOfficeSuiteSettings settings = Store().ReadOnly;
            Assert.Equal(HardwareAccelerationSetting.Auto, settings.GeneralOfficeSettings.IsHardwareAccelerationEnabled);
            Assert.True(settings.GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles);
            Assert.Equal(0, settings.MigrateVersion);

            Store().Open(s =>
            {
                s.GeneralOfficeSettings.IsHardwareAccelerationEnabled = HardwareAccelerationSetting.Disabled;
                s.MigrateVersion = 1;
            });

            IOfficeSuiteSettings reread = Store().ReadOnly;
            Assert.Equal(HardwareAccelerationSetting.Disabled, reread.GeneralOfficeSettings.IsHardwareAccelerationEnabled);
            Assert.True(reread.GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles);
            Assert.Equal(1, reread.MigrateVersion);

            Store().OpenAsync(s => s.MigrateVersion = 2).Wait();
            Assert.Equal(2, Store().ReadOnly.MigrateVersion);
        }

        [Fact]
        public void AChangeRaisesPropertyChangedOnceAndTheSameValueAgainRaisesNothing()
        {
            IOldGeneralOfficeSettings general = Store().ReadOnly.GeneralOfficeSettings;
            var changed = new List<string>();
            general.PropertyChanged += (sender, e) =>
            {
                Assert.Same(general, sender);
                changed.Add(e.PropertyName);
            };

            general.ReceiveNotificationForDownloadedFiles = false;
            general.ReceiveNotificationForDownloadedFiles = false;
            general.ReceiveNotificationForDownloadedFiles = true;

            Assert.Equal(new[] { "ReceiveNotificationForDownloadedFiles", "ReceiveNotificationForDownloadedFiles" }, changed);
        }

        [Fact]
        public void ItemsMadeByTheFactoryAndChangedAfterTheyAreAddedAreKept()
        {
            Store().Open((factory, s) =>
            {
                var item = factory.Create<IInAppTrialAvailabilitySettings>();
                s.TrialSettings.InAppsTrialAvailabilities.Add(item);
                item.InApp = "premium";
                item.IsTrialAvailable = true;
                s.Collaboration.FileIdsWithEnabledAutoSave.Add("file-1");
                s.Collaboration.FileIdsWithEnabledAutoSave.Add("file-2");
                s.Collaboration.FileIdsWithEnabledAutoSave.Remove("file-1");
            });

            IOfficeSuiteSettings reread = Store().ReadOnly;
            var read = Assert.Single(reread.TrialSettings.InAppsTrialAvailabilities);
            Assert.Equal("premium", read.InApp);
            Assert.True(read.IsTrialAvailable);
            Assert.Equal(new[] { "file-2" }, reread.Collaboration.FileIdsWithEnabledAutoSave.ToArray());
        }

        [Fact]
        public void AStoredValueOfTheWrongTypeOrAnUnreadableFileReadsAsTheDefault()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, "{ \"MigrateVersion\": \"two\", \"GeneralOfficeSettings\": { \"ReceiveNotificationForDownloadedFiles\": [ 1 ] }, "
                + "\"Collaboration\": [ 8080 ], \"TrialSettings\": { \"InAppsTrialAvailabilities\": { \"InApp\": \"premium\" } } }");

            IOfficeSuiteSettings settings = Store().ReadOnly;
            Assert.Equal(0, settings.MigrateVersion);
            Assert.True(settings.GeneralOfficeSettings.ReceiveNotificationForDownloadedFiles);
            Assert.Contains(logger.Entries, entry => entry.Level == LogLevel.Warning && entry.Message.Contains("MigrateVersion"));
            Assert.Equal(0, settings.Collaboration.ProxyPort);
            Assert.Empty(settings.TrialSettings.InAppsTrialAvailabilities);

            File.WriteAllText(fileName, "{ not json");
            Assert.Equal(HardwareAccelerationSetting.Auto, Store().ReadOnly.GeneralOfficeSettings.IsHardwareAccelerationEnabled);
            Assert.Contains(logger.Entries, entry => entry.Level == LogLevel.Error);
        }
    }
}
