/*
 * Runs an AI rewrite of the editor's text: grammar fixing, shortening or expanding. The user can
 * step through the suggestions, accept one or cancel. Each command calls Improve, which checks
 * login and enforces a token limit. It then joins the service's streamed output into one string,
 * inserts it into Results after the current index and puts it into the editor. Results and
 * CurrentResultIndex are the shared state, where index -1 means no suggestion is applied.
 * isFirstReplace marks the first replacement of a round, and ReplaceText receives it as its
 * separateCommand flag. Every change of State or index recolours the selection, and Reset ends a
 * round.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using QuareFen.Wpf;
using QuareFen.Wpf.ResourceResolution;
using MiraLor;
using MiraLor.Controls.Dialogs.AIAssistant;
using MiraLor.Controls.Dialogs.PathPicker.SaveAs;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using OfficeSuite.AIAssistant;
using Prism.Mvvm;

namespace OfficeSuite.Wpf.Controls.AiBubble
{
    /// <summary>
    /// SetSelectionColor maps NoResultsYet to no override, InProgress to the progress colour and
    /// WithResults to the results colour.
    /// </summary>
    public enum EState { NoResultsYet, InProgress, WithResults };

    public class AiBubbleViewModel : RectViewModel
    {
        const string ProgressThemeId = "AiBubbleSelectionColorForProgress";
        const string WithResultsThemeId = "AiBubbleSelectionColorForResults";
        /// <summary>
        /// Improve refuses text whose AiService.CountTokens count exceeds 1500; exactly 1500 is
        /// still sent.
        /// </summary>
        const int TokenCountLimit = 1500;

        readonly OfficeSuite.Settings.ISharedSettingsRepository settingsRepository;
        readonly IUserProvider userProvider;
        readonly IDialogsService dialogsService;
        readonly string improvingText = SharedStrings.AIBubble_Improving;
        readonly string rewritingText = SharedStrings.AIBubble_Rewriting;

        ICommand rewriteCommand;
        EState state;
        string progressText;
        bool isVisible;
        /// <summary>
        /// Null means no token exists for the current request; the CancellationToken property
        /// creates one on first read.
        /// </summary>
        CancellationToken? cancellationToken;
        bool isFirstReplace;
        /// <summary>
        /// -1 means the editor shows no suggestion; otherwise this indexes the suggestion in
        /// Results that is currently shown.
        /// </summary>
        int currentResultIndex = -1;

        List<string> Results { get; } = new List<string>();

        public AiBubbleViewModel(
            IAiTextEditor aiTextEditor, IAiService aiService, OfficeSuite.Settings.ISharedSettingsRepository settingsRepository, IUserProvider userProvider, IDialogsService dialogsService)
        {
            AiTextEditor = aiTextEditor;
            AiService = aiService;
            this.settingsRepository = settingsRepository;
            this.userProvider = userProvider;
            this.dialogsService = dialogsService;

            FixGrammarCommand = new DelegateCommand(FixGrammar, CanReplaceText);
            SummarizeCommand = new DelegateCommand(Summarize, CanReplaceText);
            ExpandCommand = new DelegateCommand(Expand, CanReplaceText);
            AcceptCommand = new DelegateCommand(Accept);
            CancelCommand = new DelegateCommand(Cancel);
            PrevSuggestionCommand = new DelegateCommand(GoToPrevSuggestion, CanMoveToPreviousSuggestion);
            NextSuggestionCommand = new DelegateCommand(GoToNextSuggestion, CanMoveToNextSuggestion);
        }

        public ICommand FixGrammarCommand { get; set; }
        public ICommand SummarizeCommand { get; set; }
        public ICommand ExpandCommand { get; set; }
        public ICommand AcceptCommand { get; set; }
        public ICommand RewriteCommand
        {
            get => rewriteCommand;
            set
            {
                SetProperty(ref rewriteCommand, value);
            }
        }
        public ICommand CancelCommand { get; set; }
        public ICommand PrevSuggestionCommand { get; set; }
        public ICommand NextSuggestionCommand { get; set; }

        public EState State
        {
            get => state;
            set
            {
                SetProperty(ref state, value, SetSelectionColor);
            }
        }

        public string ProgressText
        {
            get => progressText;
            set
            {
                SetProperty(ref progressText, value);
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                // Hiding the bubble keeps whatever suggestion is shown by calling Accept.
                SetProperty(ref isVisible, value, () =>
                {
                    if (!isVisible)
                        Accept();
                });
            }
        }

        IAiTextEditor AiTextEditor { get; }
        IAiService AiService { get; }
        CancellationTokenSource CancellationTokenSource { get; set; }
        /// <summary>
        /// The first read after Improve sets the field to null creates a new
        /// CancellationTokenSource and caches its token, so every service call of one request
        /// shares the token that Cancel cancels.
        /// </summary>
        CancellationToken CancellationToken => cancellationToken ??= (CancellationTokenSource = new CancellationTokenSource()).Token;

        /// <summary>
        /// The setter recolours the selection because the WithResults colour depends on whether the
        /// index is -1.
        /// </summary>
        int CurrentResultIndex
        {
            get => currentResultIndex;
            set
            {
                currentResultIndex = value;
                SetSelectionColor();
            }
        }

        void FixGrammar(object d = null)
        {
            Improve(text => FixGrammarPrv(text, string.Empty), improvingText);
        }

        void Summarize(object d = null)
        {
            Improve(text => Paraphrase(text, ParaphraseMode.Shorten, string.Empty), improvingText);
        }

        void Expand(object d = null)
        {
            Improve(text => Paraphrase(text, ParaphraseMode.Expand, string.Empty), improvingText);
        }

        void Accept(object d = null)
        {
            Reset();
        }

        /// <summary>
        /// The pending request is cancelled first; then one Undo is issued if a suggestion is
        /// applied, before the round is reset.
        /// </summary>
        void Cancel(object d = null)
        {
            CancellationTokenSource?.Cancel();

            if (CurrentResultIndex > -1)
                AiTextEditor.Undo();

            Reset();
        }

        /// <summary>
        /// FinishEdits is called only when at least one result was produced, and clearing
        /// RewriteCommand leaves rewrite unavailable until a new request.
        /// </summary>
        void Reset()
        {
            Transition(EState.NoResultsYet);

            if (Results.Count > 0)
                AiTextEditor.FinishEdits();
            Results.Clear();
            CurrentResultIndex = -1;
            isFirstReplace = true;
            RewriteCommand = null;
        }

        /// <summary>
        /// From index 0, stepping back means returning to the original text, so the next
        /// replacement starts a new first edit; otherwise the index is decremented and that result
        /// is shown, for example 2 → Results[1].
        /// </summary>
        void GoToPrevSuggestion(object d = null)
        {
            if (CurrentResultIndex == 0)
            {
                AiTextEditor.Undo();
                CurrentResultIndex = -1;
                isFirstReplace = true;
            }
            else
            {
                Replace(Results[--CurrentResultIndex]);
            }
        }

        bool CanMoveToPreviousSuggestion(object d = null)
        {
            // At -1 there is nothing earlier to step back to.
            return CurrentResultIndex >= 0 && CanReplaceText();
        }

        void GoToNextSuggestion(object d = null)
        {
            Replace(Results[++CurrentResultIndex]);
        }

        bool CanMoveToNextSuggestion(object d = null)
        {
            // With three results and index 2, the check is 2 < 2, so next is disabled.
            return CurrentResultIndex < Results.Count - 1 && CanReplaceText();
        }

        bool CanReplaceText(object d = null)
        {
            return AiTextEditor.CanExecute();
        }

        /// <summary>
        /// A null text starts a new request from the editor; a non-null text comes from Rewrite and
        /// skips the token check and the RewriteCommand creation.
        /// </summary>
        async void Improve(Func<string, Task<string>> improveText, string progressText, string text = null)
        {
            cancellationToken = null;
            string improvedText = null;

            // If the user is not logged in, the method returns before any state or progress text
            // changes.
            if (!CanUseAiFeature())
                return;

            TransitionToProgress(progressText);

            if (text == null)
            {
                text = AiTextEditor.GetText();
                int countTokens = AiService.CountTokens(text);

                // After the limit dialog, EndProgress returns the bubble to the state its existing
                // results imply.
                if (countTokens > TokenCountLimit)
                {
                    GaldeTix.Show(
                        Application.Current.MainWindow,
                        SharedStrings.AIBubbleTokenLimitExceeded,
                        InternationalStrings.AIAssistant_DialogTitle,
                        DpiAwareImageTools.LoadImage("AIAssistant", "png"),
                        GaldeTixButton.Ok,
                        GaldeTixImage.Stop);

                    EndProgress();
                    return;
                }

                // The command captures the original text and the same operation, so rewriting
                // always reworks the original text rather than the current suggestion.
                RewriteCommand = new DelegateCommand(_ => Rewrite(text, improveText), CanReplaceText);
            }

            // A null result adds nothing to Results and only ends progress.
            improvedText = await improveText?.Invoke(text).WithAiExceptionHandling(null, null);

            if (improvedText != null)
            {
                // Results are inserted after the current index, for example [a,b,c] at index 0
                // becomes [a,new,b,c] at index 1.
                Results.Insert(++CurrentResultIndex, improvedText);
                Replace(improvedText);
            }

            EndProgress();
        }

        bool CanUseAiFeature()
        {
            // IsLogged is read again after the dialog rather than reusing the first check.
            if (!userProvider.User.IsLogged)
                dialogsService.ShowLoginDialog(new LoginDialogParameters("DraraTor AI"));

            return userProvider.User.IsLogged;
        }

        void Rewrite(string text, Func<string, Task<string>> improveText)
        {
            Improve(improveText, rewritingText, text);
        }

        void Replace(string withText)
        {
            AiTextEditor.ReplaceText(withText, isFirstReplace);
            isFirstReplace = false;
        }

        void Transition(EState state)
        {
            State = state;
        }

        void SetSelectionColor()
        {
            switch (State)
            {
                case EState.NoResultsYet: AiTextEditor.OverrideSelectionColor(null); break;
                case EState.InProgress: AiTextEditor.OverrideSelectionColor(ProgressThemeId); break;
                // After stepping back to index -1, WithResults shows no selection override.
                case EState.WithResults: AiTextEditor.OverrideSelectionColor(CurrentResultIndex < 0 ? null : WithResultsThemeId); break;
            }
        }

        void TransitionToProgress(string progressText)
        {
            ProgressText = progressText;
            Transition(EState.InProgress);
        }

        void EndProgress()
        {
            // Any stored result gives WithResults, even when the index is -1.
            Transition(Results.Count > 0 ? EState.WithResults : EState.NoResultsYet);
        }

        Task<string> FixGrammarPrv(string text, string languageCode)
        {
            return Synchronize(AiService.FixGrammarAsync(text, languageCode, CancellationToken));
        }

        Task<string> Paraphrase(string text, ParaphraseMode mode, string languageCode)
        {
            return Synchronize(AiService.ParaphraseAsync(text, mode, languageCode, CancellationToken));
        }

        /// <summary>
        /// Joins the streamed chunks in arrival order; an empty stream yields an empty string.
        /// </summary>
        static async Task<string> Synchronize(IAsyncEnumerable<string> input)
        {
            var sb = new StringBuilder();

            await foreach (var output in input)
            {
                sb.Append(output);
            }

            return sb.ToString();
        }
    }
}
