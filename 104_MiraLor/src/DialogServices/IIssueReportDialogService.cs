/*
 * Shows the send-diagnostic-logs dialog, tagged with the entry point that opened it.
 */
using QuareFen.IssueReporting;

namespace MiraLor.DialogServices
{
    public interface IIssueReportDialogService
    {
        void ShowSendDiagnosticLogsDialog(IssueReportEntryPoint entryPoint);
    }
}
