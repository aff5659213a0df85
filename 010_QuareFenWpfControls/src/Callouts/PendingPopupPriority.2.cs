/*
 * Five pending-popup priority levels, with underlying values rising from Lowest (0) to Highest
 * (4).
 */
namespace QuareFen.Wpf.Controls.Callouts;

public enum PendingPopupPriority
{
    Lowest,
    Low,
    Normal,
    High,
    Highest
}
