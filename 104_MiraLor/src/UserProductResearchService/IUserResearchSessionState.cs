/*
 * Per-session flags for whether the invite was handled and whether it is showing.
 */
namespace MiraLor.UserProductResearchService
{
    public interface IUserResearchSessionState
    {
        bool WasInviteHandledThisSession { get; set; }
        bool IsInviteShowing { get; set; }
    }
}
