/*
 * Drives a popup offering to migrate accounts, shown only while it has not been dismissed and the
 * migration service reports at least one valid account. The service's count-change event re-raises
 * both bound properties, and closing the popup hides it for good and detaches that handler.
 */
using System;
using MiraLor;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

public class AddCalendarPopupViewModel : BindableBase
{
	private readonly IAccountMigrationWindowService accountMigrationWindowService;

	/// <summary>
	/// Once set, this stays true for the life of this instance, because nothing resets it.
	/// </summary>
	private bool addCalendarPopupClosed;

	public AddCalendarPopupViewModel(IAccountMigrationWindowService accountMigrationWindowService)
	{
		this.accountMigrationWindowService = accountMigrationWindowService;
		this.accountMigrationWindowService.ValidAccountsCountChanged += AccountMigrationWindowService_ValidAccountsCountChanged;
		ShowMigrationWizardCommand = new DelegateCommand(OnShowMigrationWizard);
		CloseAddCalendarPopupCommand = new DelegateCommand(OnCloseAddCalendarPopup);
	}

	public DelegateCommand ShowMigrationWizardCommand { get; }

	public DelegateCommand CloseAddCalendarPopupCommand { get; }

	/// <summary>
	/// For example, a count of 2 shows the popup, while a count of 0 or an earlier close hides it.
	/// </summary>
	public bool ShowAddCalendarPopup => !addCalendarPopupClosed
										&& ValidAccountsToMigrateCount > 0;

	public int ValidAccountsToMigrateCount => accountMigrationWindowService.ValidAccountsCount;

	private void OnShowMigrationWizard(object obj)
	{
		accountMigrationWindowService.ShowDialog();
	}

	private void OnCloseAddCalendarPopup(object obj)
	{
		addCalendarPopupClosed = true;
		RaisePropertyChanged(nameof(ShowAddCalendarPopup));
		accountMigrationWindowService.ValidAccountsCountChanged -= AccountMigrationWindowService_ValidAccountsCountChanged;
	}

	private void AccountMigrationWindowService_ValidAccountsCountChanged(object sender, EventArgs e)
	{
		RaisePropertyChanged(nameof(ValidAccountsToMigrateCount));
		RaisePropertyChanged(nameof(ShowAddCalendarPopup));
	}
}
