using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

/// <summary>
/// What the steps of one account migration wizard share: the accounts it migrates, whether it was opened for one
/// account, and whether it migrates contacts accounts.
/// </summary>
public class MigrationWizardState
{
    public MigrationWizardState(IEnumerable<OrganizerAccountViewModel> accounts, bool isSingleAccount)
    {
        Accounts = accounts.ToList();
        IsSingleAccount = isSingleAccount;
    }

    public IReadOnlyList<OrganizerAccountViewModel> Accounts { get; }

    public bool IsSingleAccount { get; }

    public bool IsContactsMigration { get; set; }
}
