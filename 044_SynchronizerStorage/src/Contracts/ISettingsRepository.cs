/*
 * Declares reading and writing of a stored sync-paused flag, whose getter may return null.
 */
namespace Synchronizer.Storage.Contracts
{
    public interface ISettingsRepository
    {
        bool? GetSyncPaused();

        void SetSyncPaused(bool paused);
    }
}
