using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

/// <summary>
/// The account migration wizard's step where an account signs in with OAuth.
/// </summary>
public class AccountMigrationOAuthViewModel : AccountMigrationBaseViewModel
{
    public AccountMigrationOAuthViewModel(ILogger logger, MigrationWizardState state)
        : base(logger, state)
    {
    }
}
