namespace MiraLor.Controls.Dialogs.DialogStepTransitions
{
    /// <summary>
    /// What a wizard step hands to the step it moves to; the receiving step tells the kinds apart by type.
    /// </summary>
    public interface ITransitionArguments
    {
    }
}
