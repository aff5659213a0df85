/*
 * Event data pairing whether the session is ending with its EndSessionFlags; the init setters
 * allow copies through with-expressions.
 */
namespace QuareFen.Windows.SessionManagement;

public record EndSessionMessageEventArgs(bool SessionEnding, EndSessionFlags EndSessionFlags)
{
	public bool SessionEnding { get; init; } = SessionEnding;
	public EndSessionFlags EndSessionFlags { get; init; } = EndSessionFlags;
}
