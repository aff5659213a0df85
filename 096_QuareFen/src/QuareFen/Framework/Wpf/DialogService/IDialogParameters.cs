namespace QuareFen.Framework.Wpf.DialogService
{
    /// <summary>
    /// What a caller hands to a dialog's view model when the dialog opens; each dialog defines its own class.
    /// </summary>
    public interface IDialogParameters
    {
    }
}
