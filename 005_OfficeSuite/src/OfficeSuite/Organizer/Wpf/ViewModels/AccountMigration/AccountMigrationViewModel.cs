using System;
using System.Collections.Generic;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

/// <summary>
/// The account migration wizard: its state, made from the accounts it was opened with, and the view model of the
/// step it shows, which starts at the chooser.
/// </summary>
public class AccountMigrationViewModel : BindableBase
{
    private BindableBase currentViewModel;

    public AccountMigrationViewModel(IEnumerable<OrganizerAccountViewModel> accounts, bool isSingleAccount,
        Func<MigrationWizardView, MigrationWizardState, BindableBase> viewModelFactory)
    {
        State = new MigrationWizardState(accounts, isSingleAccount);
        CurrentViewModel = viewModelFactory(MigrationWizardView.Chooser, State);
    }

    public MigrationWizardState State { get; }

    public BindableBase CurrentViewModel
    {
        get => currentViewModel;
        set => SetProperty(ref currentViewModel, value);
    }
}
