namespace QuareFen.Framework.Wpf.DialogService
{
    /// <summary>
    /// What a dialog's view model closes with; the dialog service hands it to the caller's callback.
    /// </summary>
    public interface IDialogResult
    {
    }
}
