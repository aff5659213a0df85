namespace QuareFen.Framework.Wpf.DialogService
{
    /// <summary>
    /// What a dialog closes with when it has nothing to hand back (the print dialog once printing
    /// starts, for instance).
    /// </summary>
    public class EmptyDialogResult : IDialogResult
    {
    }
}
