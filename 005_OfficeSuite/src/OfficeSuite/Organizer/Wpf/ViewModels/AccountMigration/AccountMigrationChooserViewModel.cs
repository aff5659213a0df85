using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

/// <summary>
/// The account migration wizard's step where the accounts to migrate are chosen.
/// </summary>
public class AccountMigrationChooserViewModel : AccountMigrationBaseViewModel
{
    public AccountMigrationChooserViewModel(ILogger logger, MigrationWizardState state)
        : base(logger, state)
    {
    }
}
