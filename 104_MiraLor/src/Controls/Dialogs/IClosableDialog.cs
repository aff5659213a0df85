/*
 * Lets a dialog be closed from code, passing a boolean result to CloseDialog.
 */
namespace MiraLor.Controls.Dialogs
{
    public interface IClosableDialog
    {
        void CloseDialog(bool result);
    }
}
