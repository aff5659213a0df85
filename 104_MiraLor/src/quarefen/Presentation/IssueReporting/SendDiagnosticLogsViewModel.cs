using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.IssueReporting;
using QuareFen.Presentation.Dialogs;

namespace QuareFen.Presentation.IssueReporting;

/// <summary>
/// The send-diagnostic-logs dialog: collects the logs (and the document, when the user includes
/// it) and sends them, or saves them to a file the user picks. Sending is refused while the
/// throttle says so, unless the test hooks lift the limit. Disposing cancels what runs and
/// deletes the collected archive.
/// </summary>
public sealed class SendDiagnosticLogsViewModel : BindableBase, IDisposable
{
    private readonly IssueReportRequest request;
    private readonly IIssueReportService service;
    private readonly IIssueReportFilePicker filePicker;
    private readonly IIssueReportTestHooks testHooks;
    private readonly IIssueReportThrottle throttle;
    private readonly IDialogSession session;

    private CancellationTokenSource cancellation;
    private IssueReportPackage package;
    private IssueReportState state;
    private IssueReportStep step;
    private double progress;
    private bool includeDocument;
    private bool isSavingToFile;
    private string savedPath;

    public SendDiagnosticLogsViewModel(IssueReportRequest request, IIssueReportService service, IIssueReportFilePicker filePicker,
        IIssueReportTestHooks testHooks, IIssueReportThrottle throttle, IDialogSession session)
    {
        this.request = request ?? throw new ArgumentNullException(nameof(request));
        this.service = service ?? throw new ArgumentNullException(nameof(service));
        this.filePicker = filePicker ?? throw new ArgumentNullException(nameof(filePicker));
        this.testHooks = testHooks ?? throw new ArgumentNullException(nameof(testHooks));
        this.throttle = throttle ?? throw new ArgumentNullException(nameof(throttle));
        this.session = session ?? throw new ArgumentNullException(nameof(session));

        SendCommand = new DelegateCommand(async () => await SendAsync(), () => !IsWorking);
        SaveCommand = new DelegateCommand(async () => await SaveAsync(), () => !IsWorking);
        ShowFileCommand = new DelegateCommand(() => filePicker.ShowFile(SavedPath), () => SavedPath is not null);
        CloseCommand = new DelegateCommand(Close);
    }

    public IssueReportKind Kind => IssueReportKind.DiagnosticLogs;

    public IssueReportState State
    {
        get => state;
        private set
        {
            if (SetProperty(ref state, value))
            {
                RaisePropertyChanged(nameof(IsWorking));
                SendCommand.RaiseCanExecuteChanged();
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
    }

    public IssueReportStep Step
    {
        get => step;
        private set => SetProperty(ref step, value);
    }

    /// <summary>
    /// The whole progress, from 0 to 1.
    /// </summary>
    public double Progress
    {
        get => progress;
        private set => SetProperty(ref progress, value);
    }

    public bool IsWorking => State == IssueReportState.Working;

    /// <summary>
    /// Whether the running or last request saves to a file rather than sends.
    /// </summary>
    public bool IsSavingToFile
    {
        get => isSavingToFile;
        private set => SetProperty(ref isSavingToFile, value);
    }

    public bool HasDocument => request.CopyDocument is not null;

    public string DocumentName => request.DocumentName;

    /// <summary>
    /// Whether the report carries a copy of the open document; off until the user chooses it.
    /// </summary>
    public bool IncludeDocument
    {
        get => includeDocument;
        set
        {
            if (SetProperty(ref includeDocument, value && HasDocument))
            {
                // The collected archive no longer matches the choice.
                DropPackage();
            }
        }
    }

    public string SavedPath
    {
        get => savedPath;
        private set
        {
            SetProperty(ref savedPath, value);
            ShowFileCommand.RaiseCanExecuteChanged();
        }
    }

    public IIssueReportTestHooks TestHooks => testHooks;

    public DelegateCommand SendCommand { get; }

    public DelegateCommand SaveCommand { get; }

    public DelegateCommand ShowFileCommand { get; }

    public DelegateCommand CloseCommand { get; }

    public async Task SendAsync()
    {
        if (IsWorking)
        {
            return;
        }

        IsSavingToFile = false;
        if (!throttle.AllowsSending && !(testHooks.AreOffered && testHooks.IgnoreSendLimit))
        {
            State = IssueReportState.Throttled;
            return;
        }

        State = await RunAsync(async (collected, reportProgress, token) =>
        {
            var result = await service.SendAsync(collected, report, reportProgress, token);
            if (!result.Succeeded)
            {
                return IssueReportState.SendFailed;
            }

            throttle.RecordSent();
            return IssueReportState.Sent;
        }, IssueReportState.SendFailed);
    }

    public async Task SaveAsync()
    {
        if (IsWorking)
        {
            return;
        }

        IsSavingToFile = true;
        State = await RunAsync(async (collected, reportProgress, token) =>
        {
            var path = await filePicker.PickFileAsync(report, collected);
            if (path is null)
            {
                return IssueReportState.Ready;
            }

            var result = await service.SaveAsync(collected, path, reportProgress, token);
            if (!result.Succeeded)
            {
                return IssueReportState.SaveFailed;
            }

            SavedPath = path;
            return IssueReportState.Saved;
        }, IssueReportState.SaveFailed);
    }

    private IssueReport report;

    /// <summary>
    /// Collects once (the archive is kept for a retry or a save after a send) and delivers.
    /// A cancel goes back to Ready; an archive that could not be written ends as failed.
    /// </summary>
    private async Task<IssueReportState> RunAsync(
        Func<IssueReportPackage, IProgress<IssueReportPhaseProgress>, CancellationToken, Task<IssueReportState>> deliver,
        IssueReportState failed)
    {
        State = IssueReportState.Working;
        Progress = 0d;
        cancellation = new CancellationTokenSource();
        var token = cancellation.Token;
        var reportProgress = new Progress<IssueReportPhaseProgress>(value =>
        {
            Progress = value.Fraction;
            Step = value.Step;
        });

        try
        {
            if (package is null)
            {
                report = new IssueReport(request.EntryPoint, request.Email, IncludeDocument ? request.CopyDocument : null);
                package = await service.CollectAsync(report, reportProgress, token);
            }

            return await deliver(package, reportProgress, token);
        }
        catch (OperationCanceledException)
        {
            return IssueReportState.Ready;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return failed;
        }
        finally
        {
            cancellation.Dispose();
            cancellation = null;
        }
    }

    private void Close()
    {
        cancellation?.Cancel();
        session.Close();
    }

    private void DropPackage()
    {
        package?.Dispose();
        package = null;
    }

    public void Dispose()
    {
        cancellation?.Cancel();
        DropPackage();
    }
}
