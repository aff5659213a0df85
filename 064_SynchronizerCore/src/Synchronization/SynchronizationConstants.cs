/*
 * Holds one shared constant, the upload session expiry time in minutes.
 */
namespace Synchronizer.Core.Synchronization
{
    public static class SynchronizationConstants
    {
        public const int UploadSessionExpireMinutes = 30;
    }
}
