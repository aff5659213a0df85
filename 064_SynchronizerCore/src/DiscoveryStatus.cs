/*
 * Discovery outcome that separates local from cloud failures; the default zero means Success.
 */
namespace Synchronizer.Core
{
    public enum DiscoveryStatus
    {
        Success = 0,
        LocalDiscoveryError = 1,
        CloudDiscoveryError = 2
    }
}
