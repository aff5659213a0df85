/*
 * Contract for showing update information, given the skipped flag and a pending-update message.
 */
namespace MiraLor.DialogServices
{
    public interface IUpdateInfoDialogService
    {
        void ShowUpdateInfoDialog(bool isUpdateSkipped, string updatePendingMessage);
    }
}
