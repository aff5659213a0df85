/*
 * Exposes a read-only SubscribeForPromotions flag for the post-load actions.
 */
namespace MiraLor.PostLoadActions
{
    public interface IPostLoadActionsDirectorSettings
    {
        bool SubscribeForPromotions { get; }
    }
}
