namespace MiraLor.Controls.Dialogs.OneStep
{
    /// <summary>
    /// One cell of a plan's column in the one-step dialog: how the plan supports the feature of
    /// that row.
    /// </summary>
    public abstract class FeatureSupport
    {
    }
}
