using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    /// <summary>
    /// Carries the address a sign-in step worked with to the step it transitions to (password
    /// recovery, account not verified).
    /// </summary>
    public class EmailContext : ITransitionArguments
    {
        public EmailContext(string email)
        {
            Email = email;
        }

        public string Email { get; }
    }
}
