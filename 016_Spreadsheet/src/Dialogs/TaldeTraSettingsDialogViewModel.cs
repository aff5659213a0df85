/*
 * Backs the settings dialog by creating a fresh file-menu settings view model each time the dialog
 * opens and disposing of it when the dialog closes. Opening calls the factory, activates the
 * result and picks out its Sheets preferences page. The direction view model is made once in the
 * constructor and kept across openings.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using Spreadsheet.ViewModels.FileMenu.Settings;
using System;
using System.Linq;

namespace Spreadsheet.Dialogs
{
    public class TaldeTraSettingsDialogViewModel : DialogAware
    {
        #region Constructor

        /// <summary>
        /// Called on every open, so each opening gets its own settings view model.
        /// </summary>
        private readonly Func<FileMenuSettingsViewModel> settingsViewModelFactory;

        public TaldeTraSettingsDialogViewModel(
            Func<FileMenuSettingsViewModel> settingsViewModelFactory)
        {
            this.settingsViewModelFactory = settingsViewModelFactory;
            SettingsDirectionViewModel = new Spreadsheet.ViewModels.FileMenuSettingsDirectionViewModel();
        }
        #endregion

        #region Props
        private FileMenuSettingsViewModel settingsViewModel;
        public FileMenuSettingsViewModel SettingsViewModel
        {
            get { return settingsViewModel; }
            private set { SetProperty(ref settingsViewModel, value); }
        }

        private SheetsPreferencesViewModel sheetsPreferencesViewModel;

        public SheetsPreferencesViewModel SheetsPreferencesViewModel {
            get { return sheetsPreferencesViewModel; }
            private set { SetProperty(ref sheetsPreferencesViewModel, value); }
        }

        private Spreadsheet.ViewModels.FileMenuSettingsDirectionViewModel settingsDirectionViewModel;
        public Spreadsheet.ViewModels.FileMenuSettingsDirectionViewModel SettingsDirectionViewModel
        {
            get { return settingsDirectionViewModel; }
            private set { SetProperty(ref settingsDirectionViewModel, value); }
        }
        #endregion

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // The factory result has to derive from FileMenuSettingsViewModelBase, or the casts
            // here and in OnDialogClosed throw.
            SettingsViewModel = settingsViewModelFactory();
            ((FileMenuSettingsViewModelBase)SettingsViewModel).OnActivate();

            // The first SheetsPreferencesViewModel among Options, or null if Options is null or
            // holds none.
            SheetsPreferencesViewModel = ((FileMenuSettingsViewModelBase)SettingsViewModel).Options?.OfType<SheetsPreferencesViewModel>()?.FirstOrDefault();
        }

        public override void OnDialogClosed()
        {
            // The settings view model is disposed after the base call; if the dialog never opened,
            // SettingsViewModel is null, the cast passes the null through and Dispose is skipped.
            base.OnDialogClosed();
            ((FileMenuSettingsViewModelBase)SettingsViewModel)?.Dispose();
        }
    }
}
