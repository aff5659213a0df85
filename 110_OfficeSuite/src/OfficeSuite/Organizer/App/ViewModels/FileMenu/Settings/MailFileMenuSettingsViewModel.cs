/*
 * Builds the entries of the mail File menu's settings page in a fixed order: update options when
 * enabled, then general suite preferences, then mail preferences.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Utils.UWP;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using Prism.Events;
using System.Collections.ObjectModel;
using System.Windows;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public class MailFileMenuSettingsViewModel : FileMenuSettingsViewModel
    {
        private readonly ILocalizationService localizationService;
        private readonly MailUpdateOptionsViewModel updateOptionsViewModel;
        private readonly OfficeSuitePreferencesViewModel officeSuitePreferencesViewModel;
        private readonly MailPreferencesViewModel mailPreferencesViewModel;
        private readonly SeparatorViewModel separatorViewModel;

        /// <summary>
        /// The flag passed to the base is the negation of IsRunningAsUwp, so it is true on a
        /// desktop install and false under UWP.
        /// </summary>
        public MailFileMenuSettingsViewModel(ILocalizationService localizationService,
            MailUpdateOptionsViewModel updateOptionsViewModel, 
            OfficeSuitePreferencesViewModel officeSuitePreferencesViewModel, 
            MailPreferencesViewModel mailPreferencesViewModel, 
            SeparatorViewModel separatorViewModel,
            IUwpIdentifier uwpIdentifier)
            : base(!uwpIdentifier.IsRunningAsUwp()) // In Mail, on UWP we don't display the "Update options" menu
        {
            this.localizationService = localizationService;
            this.updateOptionsViewModel = updateOptionsViewModel;
            this.officeSuitePreferencesViewModel = officeSuitePreferencesViewModel;
            this.mailPreferencesViewModel = mailPreferencesViewModel;
            this.separatorViewModel = separatorViewModel;
        }

        /// <summary>
        /// Each call returns a new collection. When EnableUpdateOptions is false it holds two
        /// entries; when it is true, three, with update options first.
        /// </summary>
        protected override ObservableCollection<SettingsViewModelBase> GenerateOptions()
        {
            var result = new ObservableCollection<SettingsViewModelBase>();

            if (EnableUpdateOptions)
            {
                result.Add(updateOptionsViewModel);
            }

            result.Add(officeSuitePreferencesViewModel);
            result.Add(mailPreferencesViewModel);

            return result;
        }
    }
}
