/*
 * Carries the previous one-off edition as an immutable value to the step opened by a wizard
 * transition.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    public class InvalidOneOffArguments : ITransitionArguments
    {
        public InvalidOneOffArguments(string previousOneOffEdition)
        {
            PreviousOneOffEdition = previousOneOffEdition;
        }

        public string PreviousOneOffEdition { get; }
    }
}
