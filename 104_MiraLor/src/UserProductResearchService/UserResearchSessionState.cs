/*
 * In-memory invite flags that last only for the current session.
 */
namespace MiraLor.UserProductResearchService;

public class UserResearchSessionState : IUserResearchSessionState
{
	public bool WasInviteHandledThisSession { get; set; }
	public bool IsInviteShowing { get; set; }
}
