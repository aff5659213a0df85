using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    /// <summary>
    /// Carries the address typed on the sign-in step to the step that takes it over (create account,
    /// password recovery).
    /// </summary>
    public class LoginModeContext : ITransitionArguments
    {
        public LoginModeContext(string email)
        {
            Email = email;
        }

        public string Email { get; }
    }
}
