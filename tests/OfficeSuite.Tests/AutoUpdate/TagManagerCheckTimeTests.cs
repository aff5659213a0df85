using System;
using System.IO;
using AutoUpdate.TagManager;
using OfficeSuite.Settings;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    /// <summary>
    /// The updater's tag-manager download (089's AutoUpdateApplication hands the periodic downloader an
    /// AutoUpdateTagManagerSettingsStorage): when it last checked, kept in the application settings in UTC.
    /// </summary>
    public class TagManagerCheckTimeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tm-check-" + Guid.NewGuid().ToString("N"));

        public TagManagerCheckTimeTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void NeverChecked_ReadsTheEarliestTime_ACheckIsStoredInUtcAndReadBack()
        {
            string file = Path.Combine(folder, "application.db");
            using (var repository = new ApplicationSettingsRepository(file, null))
            {
                var storage = new AutoUpdateTagManagerSettingsStorage(repository);
                Assert.Equal(DateTime.MinValue, storage.GetLastCheckTime());

                DateTime before = DateTime.UtcNow;
                storage.SetLastCheckTime();
                DateTime after = DateTime.UtcNow;

                DateTime stored = storage.GetLastCheckTime();
                Assert.InRange(stored, before, after);
            }

            using (var reopened = new ApplicationSettingsRepository(file, null))
            {
                Assert.NotEqual(DateTime.MinValue, new AutoUpdateTagManagerSettingsStorage(reopened).GetLastCheckTime());
            }
        }
    }
}
