namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Lets a dialog's view model close the dialog it is shown in.
/// </summary>
public interface IDialogSession
{
    void Close();
}
