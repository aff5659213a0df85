/*
 * Pairs a trial state with its trial data; both are set only in the constructor and cannot change
 * afterwards.
 */
using MiraLor.Controls.Dialogs.Trial;

namespace MiraLor.Controls.Dialogs
{
    public class TrialStateData
    {
        public TrialStateData(TrialState trialState, TrialData trialData)
        {
            State = trialState;
            TrialData = trialData;
        }

        public TrialData TrialData { get; private set; }

        public TrialState State { get; private set; }
    }
}
