/*
 * Five answers for a GaldeTix prompt: none, or continue or cancel, each optionally with
 * don't-ask-again.
 */
namespace MiraLor
{
    public enum GaldeTixDontAskAgainResult
    {
        None,
        Continue,
        ContinueDontAsk,
        Cancel,
        CancelDontAsk
    }
}
