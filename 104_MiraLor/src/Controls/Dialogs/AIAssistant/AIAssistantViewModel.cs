/*
 * Backs the AI assistant dialog. It holds the input text and the streamed output text, recounts
 * tokens on every input change and exposes whether the count is in range. It also offers modes and
 * languages taken from the AI service. Paraphrase and FixGrammar both go through DoAiWork, which
 * detects the input language, reports the click to analytics, appends each streamed chunk to
 * OutputText and reports the result. RunOperation is the entry point the tab controls use: it
 * keeps the operation for cancellation and publishes CurrentTask, which is non-null only while a
 * run is in flight.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using QuareFen.AnalyticsClient;
using QuareFen.BrivoVia;
using QuareFen.Text;
using QuareFen.Utils;
using MiraLor.Behaviors;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using OfficeSuite.AIAssistant;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.AIAssistant;

public class AIAssistantViewModel : BindableBase
{
    /// <summary>
    /// Inclusive upper bound on TokenCount: 1500 tokens still allow a run, while 1501 block it and
    /// show the limit message.
    /// </summary>
    private const int TokenCountLimit = 1500;

    private const string DraraTorAIUrl = "https://accounts.example?redirect=https%3A%2F%2Fsupport.example%2Fhc%2Fen-us%2Fcommunity%2Fposts%2F22096888665373-Transform-your-writing-with-OfficeSuite-AI";

    private readonly IAiService aiService;
    private readonly IAIAssistantAnalytics analytics;
    private readonly IBrivoViaService brivoViaService;
    private readonly IDialogsService dialogService;
    /// <summary>
    /// Backing field for CurrentTask; null means no operation is running.
    /// </summary>
    private Task currentTask;
    private LanguageIdentification LanguageIdentifier { get; } = new();

    public AIAssistantViewModel(IAiService aiService, string inputText, IAIAssistantAnalytics analytics,
        IBrivoViaService brivoViaService, IDialogsService dialogService)
    {
        this.aiService = aiService;
        InputText = inputText;
        this.analytics = analytics;
        this.brivoViaService = brivoViaService;
        this.dialogService = dialogService;

        // Called directly because InputText's setter only recounts when the value changes, so an
        // input equal to the initial empty string would not trigger a count; it must run after
        // aiService is assigned.
        UpdateTokenCount();

        Init();

        SignInCommand = new Prism.Commands.DelegateCommand(SignIn);
        FeedbackCommand = new Prism.Commands.DelegateCommand(OpenFeedback);

        // The command parameter is cast straight to ParaphraseMode, so it has to be bound to one
        // of the Modes entries.
        SelectMode = new DelegateCommand(x => SelectedMode = (ParaphraseMode)x);
    }

    public List<ParaphraseMode> Modes { get; private set; }
    private ParaphraseMode _selectedMode;
    public ParaphraseMode SelectedMode
    {
        get => _selectedMode;
        set => SetProperty(ref _selectedMode, value);
    }

    public List<Language> Languages { get; private set; }
    public Language SelectedLanguage { get; set; }

    public ICommand SignInCommand { get; }
    public ICommand FeedbackCommand { get; }
    /// <summary>
    /// The most recent operation passed to RunOperation; null until the first run and not cleared
    /// afterwards.
    /// </summary>
    private OperationViewModel Operation { get; set; }

    public ICommand SelectMode { get; }

    private string inputText = string.Empty;
    public string InputText
    {
        get => inputText;
        // Each changed value is recounted through aiService, which in turn refreshes the
        // token-dependent properties.
        set => SetProperty(ref inputText, value, UpdateTokenCount);
    }

    void UpdateTokenCount()
    {
        TokenCount = aiService.CountTokens(InputText);
    }

    private string outputText = string.Empty;
    public string OutputText
    {
        get => outputText;
        set => SetProperty(ref outputText, value);
    }

    public Task CurrentTask
    {
        get => currentTask;
        set => SetProperty(ref currentTask, value);
    }

    private int _tokenCount;
    public int TokenCount
    {
        get => _tokenCount;
        // TokenCountLimitString and HasEnoughTokens are computed from TokenCount, so their change
        // notifications are raised here whenever the count changes.
        set => SetProperty(ref _tokenCount, value, () =>
        {
            RaisePropertyChanged(nameof(TokenCountLimitString));
            RaisePropertyChanged(nameof(HasEnoughTokens));
        });
    }

    public string TokenCountLimitString
    {
        get
        {
            // Within the limit no warning is shown; only counts above 1500 return the localized
            // message.
            if (TokenCount <= TokenCountLimit)
            {
                return string.Empty;
            }

            return QuareFen.Localization.Resources.SharedStrings.AIParaphraserTokenLimitExceeded;
        }
    }

    /// <summary>
    /// A run needs at least one token and no more than the limit, so both 0 and 1501 give false.
    /// </summary>
    public bool HasEnoughTokens => TokenCount >= 1 && TokenCount <= TokenCountLimit;

    public async Task Paraphrase(CancellationToken cancellationToken)
    {
        await DoAiWork(
            () => aiService.ParaphraseAsync(InputText, SelectedMode, SelectedLanguage?.LanguageCode, cancellationToken),
            analytics.TrackAiParaphraserClick,
            analytics.TrackAiParaphraserResult,
            cancellationToken);
    }

    public async Task FixGrammar(CancellationToken cancellationToken)
    {
        await DoAiWork(
            () => aiService.FixGrammarAsync(InputText, SelectedLanguage?.LanguageCode, cancellationToken),
            analytics.TrackAiFixGrammarClick, 
            analytics.TrackAiFixGrammarResult,
            cancellationToken);
    }

    async Task DoAiWork(Func<IAsyncEnumerable<string>> getTextFromAiService, TrackAiAssitantClick trackClick, TrackAiAssitantResult trackResult, CancellationToken cancellationToken)
    {
        // Detection happens before the try block, so a failure here propagates without any result
        // being tracked.
        CultureInfo detectedLang = await LanguageIdentifier.DetectLanguageAsync(InputText);

        string detectedLangEngName = detectedLang?.EnglishName ?? "unknown";

        try
        {
            trackClick.Invoke(detectedLangEngName, InputText.WordCount(), TokenCount);

            // Cleared first so that a new run replaces the previous result rather than extending
            // it.
            OutputText = string.Empty;
            await foreach (var content in getTextFromAiService())
            {
                // Each chunk is appended through the property setter, so the UI is notified per
                // chunk and shows text as it arrives.
                OutputText += content;

                // The delay spaces out updates between chunks; it is not given the cancellation
                // token, so cancellation is observed through the stream itself.
                await Task.Delay(10);
            }

            trackResult.Invoke(true, null, detectedLangEngName);
        }
        catch (Exception ex)
        {
            // Any failure, cancellation included, is tracked with its message and then rethrown so
            // that RunOperation's exception handling can react to it.
            trackResult.Invoke(false, ex.Message, detectedLangEngName);
            throw;
        }
    }


    /// <summary>
    /// Shapes match the analytics methods that Paraphrase and FixGrammar pass as method groups.
    /// </summary>
    public delegate void TrackAiAssitantClick(string language, int wordCount, int tokenCount);

    public delegate void TrackAiAssitantResult(bool success, string errorMessage, string lang);

    void Init()
    {
        // The first mode and the first language become the defaults; an empty list is turned into
        // null and leaves that selection at its default value.
        Modes = aiService.SupportedTemplates;
        if (Modes != null
            && Modes.Count > 0)
        {
            SelectedMode = Modes[0];
        }
        else
        {
            Modes = null;
        }

        Languages = aiService.SupportedLanguages;
        if (Languages != null
            && Languages.Count > 0)
        {
            SelectedLanguage = Languages[0];
        }
        else
        {
            Languages = null;
        }
    }

    async void SignIn()
    {
        LoginDialogParameters loginDialogParameters = new("OfficeSuite AI Dialog");
        dialogService.ShowLoginDialog(loginDialogParameters);
    }

    async void OpenFeedback()
    {
        try
        {
            string url = DraraTorAIUrl;

            // When signed in, exchange-code parameters from brivoViaService are appended to the
            // link's query string; otherwise the bare link is opened.
            if (brivoViaService.User.IsLogged)
            {
                url = UrlHelper.AppendQueryString(DraraTorAIUrl, await brivoViaService.GetExchangeCodeParameters());
            }

            UriUtils.OpenSafe(url);
        }
        catch (Exception)
        {
        }
    }

    public async Task RunOperation(OperationViewModel operationViewModel, Action onSuccess, Action onEnd)
    {
        // Stored so CancelCurrentOperation can reach the running operation.
        Operation = operationViewModel;

        // The tab control's IsIdle reads this property, so publishing the task marks the dialog as
        // busy.
        CurrentTask = Operation.StartAsync();

        // WithAiExceptionHandling catches every exception, so the reset below runs after success,
        // failure or cancellation alike; onEnd serves as the error callback.
        await CurrentTask.WithAiExceptionHandling(onSuccess, onEnd);

        CurrentTask = null;
    }

    public void CancelCurrentOperation()
    {
        // Does nothing before the first run; the returned task is not awaited.
        Operation?.CancelAsync();
    }
}
