using System;
using System.IO;
using MiraLor.Settings;
using OfficeSuite.Settings;
using Xunit;

namespace OfficeSuite.Tests.AppFramework
{
    /// <summary>
    /// The framework's settings, written through their generated extensions into the shared settings store.
    /// </summary>
    public class FrameworkSettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-shared-" + Guid.NewGuid().ToString("N"));

        public FrameworkSettingsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private SharedSettingsRepository Open() => new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);

        [Fact]
        public void UsageSettingsAreStoredAndReadBackByANewRepository()
        {
            using (var repository = Open())
            {
                repository.Write((IApplicationUsageSettings settings) =>
                {
                    settings.LastUsedModule = "Sheets";
                    settings.AppStartups = 3;
                });
            }

            using (var reopened = Open())
            {
                var settings = reopened.Read<IApplicationUsageSettings>();
                Assert.Equal("Sheets", settings.LastUsedModule);
                Assert.Equal(3, settings.AppStartups);
            }
        }

        [Fact]
        public void UnsetValueReadsAsItsDefault()
        {
            using (var repository = Open())
            {
                Assert.Null(repository.Read<IDefaultZoomSettings>().DefaultZoomLevel);

                repository.Write((IDefaultZoomSettings settings) => settings.DefaultZoomLevel = 150);

                Assert.Equal(150, repository.Read<IDefaultZoomSettings>().DefaultZoomLevel);
            }
        }
    }
}
