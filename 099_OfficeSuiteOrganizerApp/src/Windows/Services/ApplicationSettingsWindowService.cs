/*
 * Opens the application settings dialog modally over a given parent. It creates the window and a
 * fresh view model, and switches the view model to the requested category before the dialog
 * appears. If the parent is the main window, it first resets that window's File menu. The call
 * then blocks until the dialog closes.
 */
using System;
using System.Windows;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    internal class ApplicationSettingsWindowService : IApplicationSettingsWindowService
    {
        private readonly Func<ApplicationSettingsViewModel> applicationSettingsViewModelFactory;

        public ApplicationSettingsWindowService(Func<ApplicationSettingsViewModel> applicationSettingsViewModelFactory)
        {
            this.applicationSettingsViewModelFactory = applicationSettingsViewModelFactory;
        }


        public void ShowWindow(ApplicationSettingsCategory settingsCategory, Window parent)
        {
            var window = new ApplicationSettingsWindow();

            var applicationSettingsViewModel = this.applicationSettingsViewModelFactory.Invoke();
            window.DataContext = applicationSettingsViewModel;
            applicationSettingsViewModel.ChangeCurrentSettingsCommand.Execute(settingsCategory);
            if (parent is MainWindow main)
            {
                // This is the same call MainWindow.Reinitialize makes. Parents of other types skip
                // it.
                main.ShowFileMenu(false, "Open", false, null);
            }

            // A null parent leaves the dialog without an owner.
            window.Owner = parent;
            window.ShowDialog();
        }
    }
}
