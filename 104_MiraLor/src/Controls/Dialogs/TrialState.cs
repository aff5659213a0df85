/*
 * Trial lifecycle states, where NotStarted is value zero and therefore the default for
 * uninitialized fields.
 */
namespace MiraLor.Controls.Dialogs
{
    public enum TrialState
    {
        NotStarted,
        Started,
        Expired
    }
}
