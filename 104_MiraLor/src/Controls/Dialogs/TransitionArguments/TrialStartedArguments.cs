/*
 * Carries a Store trial's length as an immutable unit and count for the TrialStarted step; for
 * example, unit Day with period 7 describes a seven-day trial.
 */
using Windows.Services.Store;
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    public class TrialStartedArguments : ITransitionArguments
    {
        public TrialStartedArguments(StoreDurationUnit trialDuration, uint trialPeriod)
        {
            TrialDuration = trialDuration;
            TrialPeriod = trialPeriod;
        }

        public StoreDurationUnit TrialDuration { get; }

        public uint TrialPeriod { get; }
    }
}
