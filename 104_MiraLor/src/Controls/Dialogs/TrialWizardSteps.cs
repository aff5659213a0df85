/*
 * String constants for two trial wizard step ids, and each value equals its field name.
 */
namespace MiraLor.Controls.Dialogs
{
    public static class TrialWizardSteps
    {
        public const string StartTrial = "StartTrial";

        public const string TrialStarted = "TrialStarted";
    }
}
