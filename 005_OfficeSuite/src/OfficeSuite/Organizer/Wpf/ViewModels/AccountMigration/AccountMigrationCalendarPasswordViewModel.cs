using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

/// <summary>
/// The account migration wizard's step where an account's calendar password is asked for.
/// </summary>
public class AccountMigrationCalendarPasswordViewModel : AccountMigrationBaseViewModel
{
    public AccountMigrationCalendarPasswordViewModel(ILogger logger, MigrationWizardState state)
        : base(logger, state)
    {
    }
}
