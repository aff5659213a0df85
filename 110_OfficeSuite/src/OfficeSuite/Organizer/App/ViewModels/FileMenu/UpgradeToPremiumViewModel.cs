/*
 * Feeds the premium-upgrade item of the Info page with the upgrade-button view model, the
 * current-user view model and a button caption.
 */
using MSApp;
using MiraLor.Controls.Shortcuts;
using MiraLor.Localization;
using MiraLor.ViewModels;
using MiraLor.ViewModels.PremiumFeatures;
using OfficeSuite.Localization;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.ViewModels.FileMenu;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public class UpgradeToPremiumViewModel : InfoPageItemViewModel
    {
        public UpgradeToPremiumViewModel(IUpgradeButtonViewModel upgradeButtonViewModel, CurrentUserViewModel currentUserViewModel)
        {
            UpgradeButtonVM = upgradeButtonViewModel;
            CurrentUserViewModel = currentUserViewModel;
            // The caption is chosen once, here: the trial text if IsTrialAvailable is true at
            // construction, otherwise the upgrade text. UpgradeMessage has no setter or
            // notification, so a later trial change does not update it.
            UpgradeMessage = UpgradeButtonVM.IsTrialAvailable ? LocalizersRegistry.Localize("StartTrialButton") : LocalizersRegistry.Localize("UpgradeButton");
        }

        public IUpgradeButtonViewModel UpgradeButtonVM { get; }

        public CurrentUserViewModel CurrentUserViewModel { get; }

        public string UpgradeMessage { get; }
    }
}
