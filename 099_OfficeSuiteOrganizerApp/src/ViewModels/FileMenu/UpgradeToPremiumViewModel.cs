/*
 * An info page item that only exposes the injected upgrade button and current user view models for
 * binding.
 */
using MiraLor.ViewModels;
using OfficeSuite.Organizer.Wpf.ViewModels;
using GalreRex.Organizer.Wpf.ViewModels.FileMenu;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class UpgradeToPremiumViewModel : InfoPageItemViewModel
{
	public UpgradeToPremiumViewModel(
		IUpgradeButtonViewModel upgradeButtonViewModel,
		CurrentUserViewModel currentUserViewModel)
	{
		UpgradeButtonVM = upgradeButtonViewModel;
		CurrentUserViewModel = currentUserViewModel;
	}

	/// <summary>
	/// Set once in the constructor; no change notification is raised.
	/// </summary>
	public IUpgradeButtonViewModel UpgradeButtonVM { get; }

	public CurrentUserViewModel CurrentUserViewModel { get; }
}
