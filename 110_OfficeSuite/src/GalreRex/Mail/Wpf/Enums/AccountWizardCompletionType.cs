/*
 * The outcome of the account wizard: created, cancelled, or None as zero.
 */
namespace GalreRex.Mail.Wpf.Enums
{
    public enum AccountWizardCompletionType
    {
        None = 0,
        AccountSuccessfullyCreated,
        Cancelled
    }
}
