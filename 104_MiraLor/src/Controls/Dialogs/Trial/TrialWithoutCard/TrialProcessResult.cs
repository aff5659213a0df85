/*
 * Outcome of a trial start attempt, with localized error text for failures.
 */
namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class TrialProcessResult(bool trialStarted, string errorText = "")
{
    public bool TrialStarted { get; } = trialStarted;

    public string ErrorText { get; } = errorText;
}
