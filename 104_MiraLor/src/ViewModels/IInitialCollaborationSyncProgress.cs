/*
 * Marks the start and the end of the initial collaboration sync with two separate calls.
 */
namespace MiraLor.ViewModels
{
    public interface IInitialCollaborationSyncProgress
    {
        void BeginInitialSync();
        void CompleteInitialSync();
    }
}
