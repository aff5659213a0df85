/*
 * Priorities for queued popups: high is 1 and normal follows as 2.
 */
namespace QuareFen.Wpf.Controls.Callouts
{
    public enum PendingPopupPriority
    {
        HelpUxHighPriority = 1,
        HelpUxNormalPriority
    }
}
