/*
 * Gives a copy dialog action by closing the generic message box action over CopyDialogWindow and
 * the two-value CopyDialogResult.
 */
namespace OfficeSuite.Organizer.Wpf.Actions
{
    using OfficeSuite.Organizer.Wpf.Controls.Dialogs;

    public class ShowCopyDialogAction : ShowMessageBoxDialogAction<CopyDialogWindow, CopyDialogResult>
    {
        public ShowCopyDialogAction()
        {
        }
    }

    public enum CopyDialogResult
    {
        None,
        Cancel
    }
}
