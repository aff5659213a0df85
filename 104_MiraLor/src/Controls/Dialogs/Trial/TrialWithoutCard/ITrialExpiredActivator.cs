namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

/// <summary>
/// Describes the features that allow to open the TrialExpiredDialog from any part of the application
/// </summary>
public interface ITrialExpiredActivator
{
    /// <summary>
    /// Displays the TrialExpiredDialog
    /// </summary>
    void Activate(string accountId);
}
