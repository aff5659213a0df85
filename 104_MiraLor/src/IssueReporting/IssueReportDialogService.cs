/*
 * Opens the send-diagnostic-logs dialog modally over whichever window is active. The request it
 * builds combines three things: the entry point, the active window's data context as an optional
 * document attachment, and the signed-in email. A freshly created report service, the shared file
 * picker, test hooks and throttle, and a session wrapping the dialog go to the view model along
 * with the request. The view model lives only for the duration of the modal call.
 */
using System;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Feedback;
using QuareFen.IssueReporting;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.IssueReporting;
using MiraLor.Controls.Dialogs.Views;
using MiraLor.DialogServices;
using System.Windows;

namespace MiraLor.IssueReporting;

/// <summary>
/// Shows the send-diagnostic-logs dialog.
/// </summary>
public sealed class IssueReportDialogService : IIssueReportDialogService
{
    // A new service and a new attachment are created per dialog.
    private readonly Func<IIssueReportService> createService;
    /// <summary>
    /// Called only when the active window has a data context; otherwise the request carries no
    /// document.
    /// </summary>
    private readonly Func<IFeedbackAttachmentProvider> createAttachment;
    private readonly IIssueReportFilePicker filePicker;
    private readonly IIssueReportTestHooks testHooks;
    private readonly IIssueReportThrottle throttle;
    private readonly IBrivoViaService brivoVia;

    public IssueReportDialogService(
        Func<IIssueReportService> createService,
        Func<IFeedbackAttachmentProvider> createAttachment,
        IIssueReportFilePicker filePicker,
        IIssueReportTestHooks testHooks,
        IIssueReportThrottle throttle,
        IBrivoViaService brivoVia)
    {
        this.createService = createService;
        this.createAttachment = createAttachment;
        this.filePicker = filePicker;
        this.testHooks = testHooks;
        this.throttle = throttle;
        this.brivoVia = brivoVia;
    }

    public void ShowSendDiagnosticLogsDialog(IssueReportEntryPoint entryPoint)
    {
        // Null when there is no current application or no window is active; the dialog then opens
        // without an owner.
        var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive);

        var dialog = new IssueReportDialog { Owner = owner };
        // The owner window's data context stands in as the document to attach; a missing owner or
        // context leaves it null.
        var document = (owner as FrameworkElement)?.DataContext;
        var attachment = document is null ? null : createAttachment();
        // Binds the attachment before the request below reads its document name.
        attachment?.UseDocumentFrom(document);

        // Disposed when the method returns, which happens only after the modal dialog has closed.
        using var viewModel = new SendDiagnosticLogsViewModel(
            new IssueReportRequest(
                entryPoint,
                attachment?.DocumentName,
                attachment is null ? null : new CopyIssueReportDocument((folder, token) => attachment.CreateCopyAsync(folder, null, token)),
                SignedInEmail()),
            createService(),
            filePicker,
            testHooks,
            throttle,
            new WindowDialogSession(dialog));

        // Assigned before ShowDialog, which blocks until the window is closed.
        dialog.DataContext = viewModel;
        dialog.ShowDialog();
    }

    // The signed-in account's email; signed out, null.
    private string SignedInEmail()
    {
        var user = brivoVia.User;
        // A user object that exists but is not logged in yields null, the same as having no user.
        return user is not null && user.IsLogged ? user.Email : null;
    }
}
