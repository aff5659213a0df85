/*
 * Hosts the application settings dialog. It builds three categories (general, mail and calendar),
 * each holding a factory for its page view model, and tracks which one is current. Changing the
 * current category, through the property or through ChangeCurrentSettingsCommand, activates the
 * new page and deactivates the old one in a task that is not awaited. Saving validates every page
 * whose view model has been created and stops at the first failure. Only if all of them pass does
 * it write each page back through UpdateSourceAsync and raise CloseInteraction. Cancel raises
 * CloseInteraction without saving.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using QuareFen.Presentation.Settings;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings
{
    public class ApplicationSettingsViewModel : BindableBase
    {
        readonly ILogger logger;
        private SettingsCategoryDefinition<ApplicationSettingsCategory> currentSettingsCategory;
        private ObservableCollection<SettingsCategoryDefinition<ApplicationSettingsCategory>> categories;

        public ApplicationSettingsViewModel(ILogger logger,
            Func<GeneralSettingsViewModel> generalSettingsViewModelFactory, Func<MailSettingsViewModel> mailSettingsViewModelFactory, Func<CalendarSettingsViewModel> calendarSettingsViewModelFactory)
        {
            // The order here is the order of the list, and the first entry becomes the initial
            // CurrentSettingsCategory at the end of the constructor.
            Categories = new ObservableCollection<SettingsCategoryDefinition<ApplicationSettingsCategory>>
            {
                new SettingsCategoryDefinition<ApplicationSettingsCategory>(
                    ApplicationSettingsCategory.General,
                    generalSettingsViewModelFactory),

                new SettingsCategoryDefinition<ApplicationSettingsCategory>(
                    ApplicationSettingsCategory.Mail,
                    mailSettingsViewModelFactory),

                new SettingsCategoryDefinition<ApplicationSettingsCategory>(
                    ApplicationSettingsCategory.Calendar,
                    calendarSettingsViewModelFactory)
            };


            SaveChangesCommand = new DelegateCommand(OnSaveChangesExecuted);
            // Cancel raises the close request without validating or writing anything, and Forget
            // sends errors from that async raise to the logger.
            CancelCommand = new DelegateCommand(() => CloseInteraction.RaiseAsync().Forget(logger), () => true);
            ChangeCurrentSettingsCommand = new DelegateCommand<ApplicationSettingsCategory?>(OnChangeCurrentSettingsExecuted);

            // Assigned before CurrentSettingsCategory is set, because that setter passes
            // this.logger to Forget for the activation task.
            this.logger = logger;
            CurrentSettingsCategory = Categories.FirstOrDefault();
        }

        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        public SettingsCategoryDefinition<ApplicationSettingsCategory> CurrentSettingsCategory
        {
            get => currentSettingsCategory;
            set
            {
                var old = currentSettingsCategory;
                // SetProperty returns false when the same category is set again, so selecting the
                // current page again does not rerun activation.
                if (SetProperty(ref currentSettingsCategory, value))
                {
                    ActivateDeactivateSettingsCategoryAsync(old, currentSettingsCategory, CancellationToken.None).Forget(logger);
                }
            }
        }

        async Task ActivateDeactivateSettingsCategoryAsync(SettingsCategoryDefinition<ApplicationSettingsCategory>? old, SettingsCategoryDefinition<ApplicationSettingsCategory> _new, CancellationToken cancellationToken)
        {
            // On the first selection old is null, so only activation does work. Activation of the
            // new page and deactivation of the old one run concurrently, in no set order.
            var deactivateTask = old?.DeactivateAsync(cancellationToken) ?? Task.CompletedTask;
            var tasks = new[] { _new.ActivateAsync(cancellationToken), deactivateTask };
            await Task.WhenAll(tasks);
        }

        public ObservableCollection<SettingsCategoryDefinition<ApplicationSettingsCategory>> Categories
        {
            get => categories;
            set
            {
                SetProperty(ref categories, value);
            }
        }

        public ICommand SaveChangesCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand ChangeCurrentSettingsCommand { get; }

        private void OnSaveChangesExecuted()
        {
            SaveChangesAsync().Forget(logger);
        }

        private bool isValid;

        public bool IsValid
        {
            get => isValid;
            set
            {
                SetProperty(ref isValid, value);
            }
        }

        async Task SaveChangesAsync()
        {
            // Starts false, so if no page view model has been created yet, nothing is written and
            // the dialog stays open.
            bool isValid = false;
            foreach (var category in categories)
            {
                if (category.IsViewModelCreated)
                {
                    isValid = await category.ViewModel.ValidateAsync(CancellationToken.None);
                    if (!isValid)
                    {
                        // The first page that fails stops the loop, and later pages are not
                        // validated.
                        break;
                    }
                }
            }

            // Stored through the property so that a change raises a notification for the view.
            IsValid = isValid;

            if (IsValid)
            {
                foreach (var category in categories)
                {
                    if (category.IsViewModelCreated)
                    {
                        // Only pages whose view model exists are written, and null is passed as
                        // their context.
                        await category.ViewModel.UpdateSourceAsync(null, CancellationToken.None);
                    }
                }
            }

            if (IsValid)
            {
                await CloseInteraction?.RaiseAsync();
            }
        }

        private void OnChangeCurrentSettingsExecuted(ApplicationSettingsCategory? settingsCategory)
        {
            // A null argument is ignored.
            if (settingsCategory != null)
            {
                foreach (var category in categories)
                {
                    // The first category with a matching Name is selected. A value that matches no
                    // category leaves the current category unchanged.
                    if (category.Name == settingsCategory.Value)
                    {
                        CurrentSettingsCategory = category;
                        break;
                    }
                }
            }
        }
    }
}
