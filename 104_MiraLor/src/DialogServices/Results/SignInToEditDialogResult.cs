using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// Result of the sign-in-to-edit dialog: GoToSignIn is true when the user chose to sign in.
    /// </summary>
    public class SignInToEditDialogResult : IDialogResult
    {
        public SignInToEditDialogResult(bool goToSignIn)
        {
            GoToSignIn = goToSignIn;
        }

        public bool GoToSignIn { get; }
    }
}
