/*
 * Hooks for edit commands and text edit attempts, each returning a bool.
 */
namespace MiraLor.SignInToEdit
{
    public interface ISignInToEditInteractionService
    {
        bool OnEditCommand();

        bool OnTextEditAttempt();
    }
}
