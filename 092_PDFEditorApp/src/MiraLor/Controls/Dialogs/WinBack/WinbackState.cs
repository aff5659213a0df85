namespace MiraLor.Controls.Dialogs.WinBack
{
    /// <summary>
    /// The win-back offer's stage; its name is written to the tag manager's data layer as it stands.
    /// </summary>
    public enum WinbackState
    {
        noPromo,
        phase1,
        pastPhase1,
        pastFreeTrial
    }
}
