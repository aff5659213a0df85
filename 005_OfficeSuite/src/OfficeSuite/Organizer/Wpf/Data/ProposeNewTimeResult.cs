/*
 * Two outcomes; Canceled is 0, so a default value reads as canceled.
 */
namespace OfficeSuite.Organizer.Wpf.Data;

public enum ProposeNewTimeResult
{
    Canceled,
    Proposed
}
