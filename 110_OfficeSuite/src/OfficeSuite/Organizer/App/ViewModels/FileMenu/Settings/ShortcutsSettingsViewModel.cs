/*
 * Builds a file-menu settings entry whose label is localized and whose command opens the shortcuts
 * settings window through the injected window service.
 */
using OfficeSuite.Framework;
using MiraLor.Controls.FileMenuWindow;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using System.Windows.Input;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public class ShortcutsSettingsViewModel : ActionItemViewModel 
    {
        private IShortcutsSettingsWindowService shortcutsSettingsWindowService;


        public ShortcutsSettingsViewModel(ILocalizationService localizationService, IShortcutsSettingsWindowService shortcutsSettingsWindowService) : base(localizationService.Localize("OSM_ShortcutsButtonText"), SettingsImage.Shortcuts.GetDescription(), "ShortcutsItem")
        {
            this.shortcutsSettingsWindowService = shortcutsSettingsWindowService;
            // The DelegateCommand has no CanExecute delegate, so the entry is always enabled, and
            // each execution calls ShowWindow on the service.
            ActionCommand = new DelegateCommand(Shortcuts);
        }

        public override ICommand ActionCommand { get; set; }

        private void Shortcuts()
        {
            shortcutsSettingsWindowService.ShowWindow();
        }
    }
}
