/*
 * Shows the file info dialog, taking no arguments and returning nothing.
 */
namespace MiraLor.DialogServices
{
    public interface IShowFileInfoDialog
    {
        void ShowFileInfoDialog();
    }
}
