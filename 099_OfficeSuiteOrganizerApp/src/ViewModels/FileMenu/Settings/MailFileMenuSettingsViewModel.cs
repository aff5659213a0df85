/*
 * Settings page for the mail app's file menu, listing the general preferences first and the mail
 * preferences second. The constructor rewires the general entry's button to make that entry the
 * selected option.
 */
using System.Collections.ObjectModel;
using QuareFen.Windows;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings;

public class MailFileMenuSettingsViewModel : FileMenuSettingsViewModelBase
{
	private readonly OfficeSuitePreferencesViewModel officeSuitePreferencesViewModel;
	private readonly MailPreferencesViewModel mailPreferencesViewModel;

	public MailFileMenuSettingsViewModel(
		OfficeSuitePreferencesViewModel officeSuitePreferencesViewModel,
		MailPreferencesViewModel mailPreferencesViewModel,
		IDeploymentContext deploymentContext)
		: base(false)
	{
		this.officeSuitePreferencesViewModel = officeSuitePreferencesViewModel;
		this.mailPreferencesViewModel = mailPreferencesViewModel;
		// The general preferences' button shows their page.
		officeSuitePreferencesViewModel.ActionCommand = new Prism.Commands.DelegateCommand(() => SelectedOption = officeSuitePreferencesViewModel);
	}

	/// <summary>
	/// Builds a new collection on each call, but always with the same two injected instances in
	/// this order.
	/// </summary>
	protected override ObservableCollection<SettingsViewModelBase> GenerateOptions()
	{
		return
		[
			this.officeSuitePreferencesViewModel,
			this.mailPreferencesViewModel
		];
	}
}
