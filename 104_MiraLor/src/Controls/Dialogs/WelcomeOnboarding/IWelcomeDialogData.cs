namespace MiraLor.Controls.Dialogs.WelcomeOnboarding
{
    /// <summary>
    /// Gives the data for the welcome dialog.
    /// </summary>
    public interface IWelcomeDialogData
    {
        /// <summary> Gets the dialog information. </summary>
        WelcomeDialogInfo DialogInfo { get; }
    }
}
