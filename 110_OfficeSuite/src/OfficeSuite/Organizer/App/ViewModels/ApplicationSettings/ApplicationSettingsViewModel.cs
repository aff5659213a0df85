/*
 * Shows one settings page at a time, chosen from a list of category view models (general, then
 * mail), and saves all pages in one pass. The constructor fills the list and selects the first
 * entry. The save command does not await `SaveChangesAsync`; it hands the task to `Forget` with
 * the logger. `SaveChangesAsync` opens the organizer JSON settings and lets each category write
 * its edited values into the settings object passed to the callback.
 */
using QuareFen.Configuration;
using QuareFen.Presentation.Settings;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings
{
    public class ApplicationSettingsViewModel : BindableBase
    {
        private object currentSettingsViewModel;
        private ObservableCollection<object> categories;

        private readonly ILogger logger;
        private readonly IJsonSettings<IOrganizerSettings> organizedSettings;

        public ApplicationSettingsViewModel(
            ILogger logger,
            GeneralSettingsViewModel generalSettings,
            MailSettingsViewModel mailSettings,
            IJsonSettings<IOrganizerSettings> organizedSettings)
        {
            Categories = new ObservableCollection<object>
            {
                generalSettings,
                mailSettings,
            };

            // The general page is shown first. `First()` throws `InvalidOperationException` if the
            // list is ever built empty.
            CurrentSettingsViewModel = Categories.First();
            SaveChangesCommand = new DelegateCommand(OnSaveChangesExecuted);
            this.logger = logger;
            this.organizedSettings = organizedSettings;
        }

        public object CurrentSettingsViewModel
        {
            get => currentSettingsViewModel;
            set => SetProperty(ref currentSettingsViewModel, value);
        }

        public ObservableCollection<object> Categories
        {
            get => categories;
            set => SetProperty(ref categories, value);
        }

        public ICommand SaveChangesCommand { get; }

        private void OnSaveChangesExecuted()
        {
            SaveChangesAsync().Forget(logger);
        }

        private async Task SaveChangesAsync()
        {
            await organizedSettings.OpenAsync(settings =>
            {
                // Reads the backing field, so a list assigned later through `Categories` is the
                // one that gets saved. Entries that do not implement `ISettingsCategory` are
                // skipped and write nothing.
                foreach (var settingsCategory in categories.OfType<ISettingsCategory>())
                {
                    settingsCategory.UpdateSource(settings);
                }
            });
        }
    }
}
