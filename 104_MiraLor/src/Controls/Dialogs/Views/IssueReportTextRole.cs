/*
 * Identifies the seven text roles of the issue report dialog, from DialogTitle through StatusText.
 */
namespace MiraLor.Controls.Dialogs.Views
{
    public enum IssueReportTextRole
    {
        DialogTitle,
        Intro,
        WorkingTitle,
        ProgressStep,
        SendButton,
        StatusTitle,
        StatusText
    }
}
