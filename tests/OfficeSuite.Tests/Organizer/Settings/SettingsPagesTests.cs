using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Settings;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Translation;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Presentation.Settings;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Settings
{
    public class SettingsPagesTests : IDisposable
    {
        private class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
        {
            public ApplicationSettingsRepository(string fileName) : base(fileName, true, null) { }
        }

        private sealed class Localization : ILocalizationService
        {
            public string LanguageCode => "en";
            public DayOfWeek FirstDayOfWeek => DayOfWeek.Wednesday;
            public CalendarWeekRule FirstWeekOfYear => CalendarWeekRule.FirstDay;
            public CultureInfo CultureInfo { get; } = new CultureInfo("en-US") { DateTimeFormat = { FirstDayOfWeek = DayOfWeek.Wednesday } };
            public string Localize(string key) => key;
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        private sealed class TranslationLanguages : ITranslationLanguagesService
        {
            public event EventHandler DefaultLanguageChanged { add { } remove { } }
            public event EventHandler SelectedLanguagesChanged { add { } remove { } }
            public event EventHandler LanguagesUpdated { add { } remove { } }
            public IEnumerable<Language> SupportedLanguages { get; } = new[] { new Language("de", "German"), new Language("en", "English") };
            public IEnumerable<Language> SelectedLanguages => SupportedLanguages;
            public Language DefaultLanguage { get; set; } = new Language("en", "English");
            public Task LoadSupportedLanguagesIfNeededAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public void UpdateSelectedLanguages(IEnumerable<Language> languagesToSet) { }
        }

        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-organizer-settings-pages-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly ApplicationSettingsRepository repository;

        public SettingsPagesTests()
        {
            repository = new ApplicationSettingsRepository(file);
        }

        public void Dispose()
        {
            repository.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        private SettingsCategoryDefinition<ApplicationSettingsCategory> CalendarCategory() =>
            new SettingsCategoryDefinition<ApplicationSettingsCategory>(ApplicationSettingsCategory.Calendar,
                () => new CalendarSettingsViewModel(repository, new Localization(), new TestLogger()));

        [Fact]
        public async Task AChangedCalendarSettingIsSavedWhenThePageIsWrittenBack()
        {
            var category = CalendarCategory();
            Assert.False(category.IsViewModelCreated);
            // The window's page follows ViewModel, which the first activation announces once the page is loaded.
            string announced = null;
            category.PropertyChanged += (sender, e) => announced = e.PropertyName;

            await category.ActivateAsync(CancellationToken.None);
            Assert.Equal(nameof(category.ViewModel), announced);
            var page = (CalendarSettingsViewModel)category.ViewModel;
            // An unset first day of the week shows the culture's.
            Assert.Equal((int)DayOfWeek.Wednesday, page.FirstDayOfWeek);
            Assert.Equal(TimeSpan.FromHours(8), page.StartTime);

            page.StartTime = TimeSpan.FromHours(9.5);
            Assert.True(await page.ValidateAsync(CancellationToken.None));
            await page.UpdateSourceAsync(null, CancellationToken.None);

            ICalendarSettings stored = repository.Read<ICalendarSettings>();
            Assert.Equal(TimeSpan.FromHours(9.5).Ticks, stored.WorkTimeStartTicks);
            // Only the changed value is written: the shown first day of the week is not stored.
            Assert.Equal(-1, stored.FirstDayOfWeek);
        }

        [Fact]
        public async Task AChangedMailDelayIsWrittenToTheMailSettings()
        {
            var page = new MailSettingsViewModel(repository, new TranslationLanguages());
            await page.LoadAsync(CancellationToken.None);

            page.WaitBeforeSetUnseen = 7;
            await page.UpdateSourceAsync(null, CancellationToken.None);

            Assert.Equal(7, repository.Read<IMailSettings>().WaitBeforeSetUnseenDelay);
        }

        [Fact]
        public async Task AValueChangedBackToItsStartIsNotWritten()
        {
            var category = CalendarCategory();
            await category.ActivateAsync(CancellationToken.None);
            var page = (CalendarSettingsViewModel)category.ViewModel;

            page.EndTime = TimeSpan.FromHours(20);
            repository.Write<ICalendarSettings>(s => s.WorkTimeEndTicks = TimeSpan.FromHours(18).Ticks);
            page.EndTime = TimeSpan.FromHours(17);
            await page.UpdateSourceAsync(null, CancellationToken.None);

            Assert.Equal(TimeSpan.FromHours(18).Ticks, repository.Read<ICalendarSettings>().WorkTimeEndTicks);
        }
    }
}
