/*
 * Provides the mail preferences entry on the File menu settings page. Its title and icon go to the
 * ActionItemViewModel base, and its ActionCommand opens the application settings window as a modal
 * dialog over the main window.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using OfficeSuite.Organizer.App.Windows;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using System;
using System.Windows.Input;
using OfficeSuite.Mail.Common.Interfaces.Services;
using MiraLor;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public class MailPreferencesViewModel : ActionItemViewModel
    {
        private readonly Func<ApplicationSettingsViewModel> applicationSettingsViewModelFactory;
        private IShortcutsSettingsWindowService shortcutsSettingsWindowService;

        /// <summary>
        /// The title formats the localized preferences template with the localized short mail
        /// application name. The icon comes from the description of SettingsImage.MailPreferences.
        /// </summary>
        public MailPreferencesViewModel(Func<ApplicationSettingsViewModel> applicationSettingsViewModelFactory, ILocalizationService localizationService, IShortcutsSettingsWindowService shortcutsSettingsWindowService)
            : base(string.Format(localizationService.Localize("FileMenuSettings_CurrentApp_Preferences"), localizationService.Localize("MailShortApplicationName")), SettingsImage.MailPreferences.GetDescription())
        {
            this.applicationSettingsViewModelFactory = applicationSettingsViewModelFactory;
            this.shortcutsSettingsWindowService = shortcutsSettingsWindowService;
            
            ActionCommand = new DelegateCommand(Shortcuts);
        }

        public override ICommand ActionCommand { get; set; }

        private void Shortcuts()
        {
            // Each invocation makes a new window and takes a new DataContext from the factory, so
            // nothing carries over between openings.
            ApplicationSettingsWindow applicationSettingsWindow = new ApplicationSettingsWindow();
            applicationSettingsWindow.DataContext = this.applicationSettingsViewModelFactory();
            foreach (var window in System.Windows.Application.Current.Windows)
            {
                // Every open MainWindow gets ShowFileMenu with Options and is set as the owner.
                // With several, the last one found owns the dialog; with none, the dialog has no
                // owner.
                if (window is MainWindow mainWindow)
                {

                    mainWindow.ShowFileMenu(false, StartFileMenuItems.Options);
                    applicationSettingsWindow.Owner = mainWindow;
                }
            }
            // Blocks until the settings window closes.
            applicationSettingsWindow.ShowDialog();
        }
    }
}
