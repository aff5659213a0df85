/*
 * Abstract base for account migration view models that keeps the logger and the
 * MigrationWizardState passed to its constructor, so pages built with one state object share it.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

public abstract class AccountMigrationBaseViewModel : BindableBase
{
    protected readonly ILogger logger;

    protected AccountMigrationBaseViewModel(ILogger logger, MigrationWizardState state)
    {
        this.logger = logger;
        this.State = state;
    }

    public MigrationWizardState State { get; }
}
