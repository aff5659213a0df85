using System;
using System.IO;
using OfficeSuite.Organizer.Configuration;
using QuareFen.Configuration.LocalStorageSettings;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Configuration
{
    public class OrganizerSettingsTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-organizer-settings-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        [Fact]
        public void GeneralSettingsAreWrittenAndReadBackWithTheirDefaults()
        {
            using (var repository = new SettingsRepository(file, true, null))
            {
                IGeneralSettings defaults = repository.Read<IGeneralSettings>();
                Assert.True(defaults.PerformIsDefaultMailClientCheckOnStartup);
                Assert.False(defaults.ShowThreads);

                repository.Write(settings =>
                {
                    settings.ShowThreads = true;
                    settings.MailLayoutOptions = 3;
                });
            }

            using (var reopened = new SettingsRepository(file, true, null))
            {
                IGeneralSettings settings = reopened.Read<IGeneralSettings>();
                Assert.True(settings.ShowThreads);
                Assert.Equal(3, settings.MailLayoutOptions);
                Assert.True(settings.PromptForConfirmPermanentDeleteOfMessage);
            }
        }

        [Fact]
        public void AppConfigGivesTheDefaultOfAMissingKeyAndRefusesATypeWithoutDeserializer()
        {
            var config = new AppConfig();

            Assert.Equal(42, config.Get(new AppConfigKey<int> { Key = "Organizer.NoSuchKey", DefaultValue = 42 }));
            Assert.Equal(DayOfWeek.Friday, config.GetEnum(new AppConfigKey<DayOfWeek> { Key = "Organizer.NoSuchKey", DefaultValue = DayOfWeek.Friday }));
            Assert.Throws<InvalidOperationException>(() => config.Get(new AppConfigKey<double> { Key = "Organizer.NoSuchKey" }));
        }
    }
}
