/*
 * Exposes one read-only flag that tells whether synchronization is currently blocked.
 */
namespace MiraLor.ViewModels.Collaboration
{
    public interface ISyncBlocker
    {
        bool Blocked { get; }
    }
}
