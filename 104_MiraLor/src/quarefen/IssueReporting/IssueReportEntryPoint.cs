namespace QuareFen.IssueReporting;

/// <summary>
/// Where the send-diagnostic-logs dialog was opened from.
/// </summary>
public enum IssueReportEntryPoint
{
    HelpMenu,
    OfficeMenu
}
