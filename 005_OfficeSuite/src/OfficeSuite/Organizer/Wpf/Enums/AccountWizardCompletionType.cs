/*
 * How the account wizard ended; None is 0, which is the default.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum AccountWizardCompletionType
{
    None,
    AccountSuccessfullyCreated,
    Cancelled
}
