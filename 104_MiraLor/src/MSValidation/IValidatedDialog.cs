/*
 * Marks a dialog that exposes its modal dialog validator to other code.
 */
namespace MiraLor.MSValidation
{
    internal interface IValidatedDialog
    {
        IModalDialogValidator DialogValidator { get; }
    }
}
