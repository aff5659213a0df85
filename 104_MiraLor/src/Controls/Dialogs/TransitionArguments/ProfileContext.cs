using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    /// <summary>
    /// Carries the alias of the signed-in account to the step that confirms a sign-in or a linked
    /// purchase, and whether the application ran as a one-off edition before that sign-in.
    /// </summary>
    public class ProfileContext : ITransitionArguments
    {
        public ProfileContext(string alias) : this(alias, false)
        {
        }

        public ProfileContext(string alias, bool isOneOffBeforeSignIn)
        {
            Alias = alias;
            IsOneOffBeforeSignIn = isOneOffBeforeSignIn;
        }

        public string Alias { get; }

        public bool IsOneOffBeforeSignIn { get; }
    }
}
