/*
 * Outcome of discovery, either success or which side failed, local or cloud.
 */
namespace Synchronizer.Core.Enums
{
    public enum DiscoveryStatus
    {
        Success,

        LocalDiscoveryError,

        CloudDiscoveryError
    }
}
