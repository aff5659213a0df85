/*
 * Backs the help menu with commands that open links, show the feedback and diagnostic-log dialogs,
 * accept a user-research invite, and set the default app for the current application's file type.
 * The feedback, diagnostic-log and research flags are read from their sources at construction. The
 * constructor then subscribes to each source's Changed event, so the flags and Urls are refreshed
 * and change notifications raised whenever those sources report a change. Urls is always fetched
 * for the language code given to the constructor.
 */
using System;
using System.Windows.Input;
using QuareFen.Constants;
using QuareFen.Feedback;
using QuareFen.IssueReporting;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.Help;
using MiraLor.IssueReporting;
using MiraLor.RecentFiles;
using MiraLor.TagManager.Providers.HelpCenter;
using MiraLor.UserProductResearchService;
using MiraLor.Utils;
using OfficeSuite.TagManager.HelpCenter;
using Prism.Commands;

namespace MiraLor.ViewModels;

public class HelpCenterViewModel : ViewModelBase
{
    private readonly IDialogsService dialogService;
    private readonly IUserResearchService userResearchService;
    private readonly IUriOpener uriOpener;
    private readonly IRecordFeedbackDialogService recordFeedbackDialogService;
    private readonly IRecordFeedbackSession recordFeedbackSession;
    private readonly IHelpCenterConfigProvider helpCenterConfigProvider;
    private readonly ISendDiagnosticLogsConfigProvider sendDiagnosticLogsConfigProvider;
    private readonly string languageCode;
    private HelpCenterConfiguration urls;
    private bool isUserResearchInviteAvailable;
    private bool isSendDiagnosticLogsEnabled;

    public HelpCenterViewModel(
        IDialogsService dialogService,
        IUserResearchService userResearchService,
        IIssueReportDialogService issueReportDialogService,
        IRecordFeedbackDialogService recordFeedbackDialogService,
        IRecordFeedbackSession recordFeedbackSession,
        IHelpCenterConfigProvider helpCenterConfigProvider,
        ISendDiagnosticLogsConfigProvider sendDiagnosticLogsConfigProvider,
        HelpCenter helpCenter,
        IUriOpener uriOpener,
        string languageCode)
    {
        this.dialogService = dialogService;
        this.userResearchService = userResearchService;
        this.uriOpener = uriOpener;
        this.recordFeedbackDialogService = recordFeedbackDialogService;
        this.recordFeedbackSession = recordFeedbackSession;
        this.helpCenterConfigProvider = helpCenterConfigProvider;
        this.sendDiagnosticLogsConfigProvider = sendDiagnosticLogsConfigProvider;
        this.languageCode = languageCode;

        DefaultAppCommand = new DelegateCommand(GoToDefaultApp);
        // The URL comes from the command parameter, and the async lambda makes Execute return as
        // soon as the open call first yields rather than when it finishes.
        OpenLinkCommand = new DelegateCommand<string>(async url => await helpCenter.OpenUrl(url));
        OpenHelpCenterLinkCommand = new DelegateCommand(() => helpCenter.Open());
        // Urls is read when the command runs, not when it is built, so it picks up any
        // configuration refreshed by HelpCenterConfig_Changed.
        WriteFeedbackCommand = new DelegateCommand(() => uriOpener.OpenSafe(Urls.ProvideFeedbackUrl));
        // A null entry point, for example when the view binds no CommandParameter, falls back to
        // "send-feedback-menu".
        RecordFeedbackCommand = new DelegateCommand<string>(
            entryPoint => recordFeedbackDialogService.ShowRecordFeedbackDialog(entryPoint ?? "send-feedback-menu"));
        SendDiagnosticLogsCommand = new DelegateCommand(() => issueReportDialogService.ShowSendDiagnosticLogsDialog(IssueReportEntryPoint.HelpMenu));
        // ObservesProperty makes Prism re-query CanExecute whenever IsUserResearchInviteAvailable
        // raises a change, so a bound button enables or disables as UserResearchService_Changed
        // recomputes the flag.
        JoinUserResearchCommand = new DelegateCommand(() => userResearchService.AcceptInvite(), () => IsUserResearchInviteAvailable)
            .ObservesProperty(() => IsUserResearchInviteAvailable);

        IsSendDiagnosticLogsEnabled = sendDiagnosticLogsConfigProvider.IsSendDiagnosticLogsEnabled();
        IsUserResearchInviteAvailable = ComputeIsUserResearchInviteAvailable();

        // The initial configuration is loaded before subscribing, and later refreshes reuse the
        // same language code.
        Urls = helpCenterConfigProvider.GetHelpCenterConfig(languageCode);
        helpCenterConfigProvider.Changed += HelpCenterConfig_Changed;
        recordFeedbackSession.Changed += RecordFeedback_Changed;
        sendDiagnosticLogsConfigProvider.Changed += SendDiagnosticLogsConfig_Changed;
        userResearchService.Changed += UserResearchService_Changed;
    }

    public ICommand DefaultAppCommand { get; }

    public ICommand OpenLinkCommand { get; }

    public ICommand OpenHelpCenterLinkCommand { get; }

    public ICommand WriteFeedbackCommand { get; }

    public ICommand RecordFeedbackCommand { get; }

    public ICommand SendDiagnosticLogsCommand { get; }

    public ICommand JoinUserResearchCommand { get; }

    public HelpCenterConfiguration Urls
    {
        get => urls;
        private set
        {
            // SetProperty returns true only when the new value differs, so the dependent flags are
            // re-announced only on a real change.
            if (SetProperty(ref urls, value))
            {
                RaisePropertyChanged(nameof(IsRecordFeedbackAvailable));
                RaisePropertyChanged(nameof(IsRecordFeedbackButtonAvailable));
                RaisePropertyChanged(nameof(IsSendFeedbackButtonAvailable));
            }
        }
    }

    /// <summary>
    /// These feedback flags have no backing fields and read the session live, so they only update
    /// in the view when a change is raised for them.
    /// </summary>
    public bool IsRecordFeedbackAvailable => recordFeedbackSession.IsAvailable;

    /// <summary>
    /// The record button needs the pop-over and no recording in progress. For example, with the
    /// pop-over available and a recording running, both this flag and IsSendFeedbackButtonAvailable
    /// are false.
    /// </summary>
    public bool IsRecordFeedbackButtonAvailable => recordFeedbackSession.IsPopOverAvailable && !recordFeedbackSession.IsRecording;

    public bool IsSendFeedbackButtonAvailable => !recordFeedbackSession.IsPopOverAvailable;

    public bool TryTakeFeedbackGreeting() => recordFeedbackSession.TryTakeGreeting();

    public bool IsSendDiagnosticLogsEnabled
    {
        get => isSendDiagnosticLogsEnabled;
        private set => SetProperty(ref isSendDiagnosticLogsEnabled, value);
    }

    public bool IsUserResearchInviteAvailable
    {
        get => isUserResearchInviteAvailable;
        private set => SetProperty(ref isUserResearchInviteAvailable, value);
    }

    private void GoToDefaultApp()
    {
        // Maps the current application to a file extension. Any ApplicationID not listed throws
        // InvalidOperationException, so the command fails for such applications.
        var fileExtension = EldaNix.ApplicationID switch
        {
            ApplicationID.Documents => ".docx",
            ApplicationID.Sheets => ".xlsx",
            ApplicationID.Slides => ".pptx",
            ApplicationID.PDF => ".pdf",
            ApplicationID.Mail => ".eml",
            _ => throw new InvalidOperationException($"Invalid {nameof(ApplicationID)}: {EldaNix.ApplicationID}")
        };

        // A new association service is created on each call and not kept.
        var service = new DefaultAppExtensionAssociationService();
        service.SetDefaultApp(fileExtension);
    }

    /// <summary>
    /// Both conditions must hold. For example, an eligible user whose InviteUrl is "   " gets
    /// false.
    /// </summary>
    private bool ComputeIsUserResearchInviteAvailable() => userResearchService.IsEligibleForUserResearch() && !string.IsNullOrWhiteSpace(userResearchService.InviteUrl);

    private void UserResearchService_Changed(object sender, EventArgs e) => IsUserResearchInviteAvailable = ComputeIsUserResearchInviteAvailable();

    /// <summary>
    /// None of the three properties has a setter to raise its own notification, so every session
    /// change re-raises all of them.
    /// </summary>
    private void RecordFeedback_Changed(object sender, EventArgs e)
    {
        RaisePropertyChanged(nameof(IsRecordFeedbackAvailable));
        RaisePropertyChanged(nameof(IsRecordFeedbackButtonAvailable));
        RaisePropertyChanged(nameof(IsSendFeedbackButtonAvailable));
    }

    private void HelpCenterConfig_Changed(object sender, EventArgs e) => Urls = helpCenterConfigProvider.GetHelpCenterConfig(languageCode);

    private void SendDiagnosticLogsConfig_Changed(object sender, EventArgs e) => IsSendDiagnosticLogsEnabled = sendDiagnosticLogsConfigProvider.IsSendDiagnosticLogsEnabled();
}
