/*
 * Holds the state behind a paraphrasing panel: the input text, its word count, the chosen mode and
 * language, and the result. Setting TextToParaphrase recounts the words, and a changed count
 * raises change notifications for the limit message and CanParaphrase so that bound controls
 * refresh. The mode and language lists come from the injected paraphraser at construction, with
 * the first entry of each preselected. Paraphrase detects the input's language for analytics,
 * calls the paraphraser, stores the result and reports success or failure.
 */
using QuareFen.Text;
using OfficeSuite.AIAssistant.ViewModels;
using OfficeSuite.Localization;
using OfficeSuite.Resources;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.AIAssistant.ViewModels
{
    public class AIAssistantViewModel : BindableBase
    {
        /// <summary>
        /// Upper bound shared by the limit message and CanParaphrase.
        /// </summary>
        const int WordCountLimit = 1000;
        const int MinWordCountToParaphrase = 1;
        private LanguageIdentification LanguageIdentifier { get; } = new LanguageIdentification();

        public AIAssistantViewModel(IParaphraser paraphraser, string textToParaphrase, IAIAssistantAnalytics analytics)
        {
            Paraphraser = paraphraser;
            TextToParaphrase = textToParaphrase;
            Analytics = analytics;

            // The setter recounts only when the new text differs from the empty default, so this
            // explicit call keeps WordCount in step with the text in every case.
            UpdateWordCount();

            Init();
        }

        private void Init()
        {
            Modes = Paraphraser.SupportedTemplates;

            // An empty list is turned into null, so bindings see null both when the paraphraser
            // supplies no list and when it supplies an empty one, and SelectedMode is then left
            // unset.
            if (Modes != null && Modes.Count > 0)
            {
                SelectedMode = Modes[0];
            }
            else
            {
                Modes = null;
            }

            Languages = Paraphraser.SupportedLanguages;

            if (Languages != null && Languages.Count > 0)
            {
                SelectedLanguage = Languages[0];
            }
            else
            {
                Languages = null;
            }
        }

        #region Properties

        public List<ParaphraseMode> Modes { get; private set; }

        public ParaphraseMode SelectedMode { get; set; }

        public List<Language> Languages { get; private set; }

        public Language SelectedLanguage { get; set; }

        readonly IParaphraser Paraphraser;

        readonly IAIAssistantAnalytics Analytics;


        string _textToParaphrase = string.Empty;
        public string TextToParaphrase
        {
            get
            {
                return _textToParaphrase;
            }

            set
            {
                SetProperty(ref _textToParaphrase, value, () =>
                {
                    UpdateWordCount();
                });
            }
        }

        private void UpdateWordCount()
        {
            WordCount = TextUtils.WordCount(TextToParaphrase);
        }

        string _paraphrasedText = string.Empty;
        public string ParaphrasedText
        {
            get
            {
                return _paraphrasedText;
            }

            set
            {
                SetProperty(ref _paraphrasedText, value);
            }
        }

        int _wordCount = 0;
        public int WordCount
        {
            get
            {
                return _wordCount;
            }

            set
            {
                // SetProperty runs this callback only when the count actually changes, so
                // dependent properties are refreshed just then.
                SetProperty(ref _wordCount, value, () =>
                {
                    RaisePropertyChanged(nameof(WordCountLimitString));
                    RaisePropertyChanged(nameof(CanParaphrase));
                });
            }
        }

        public string WordCountLimitString
        {
            get
            {
                // With 1200 words this returns the exceeded message filled with 1200 and 1000,
                // while exactly 1000 words still gets the ordinary count message.
                if (WordCount > WordCountLimit)
                {
                    return string.Format(LocalizersRegistry.Localize("AIParaphraserWordLimitExceeded"), _wordCount.ToString(), WordCountLimit.ToString());
                }

                return string.Format(LocalizersRegistry.Localize("AIParaphraserWordCount"), _wordCount.ToString(), WordCountLimit.ToString());
            }
        }

        public bool CanParaphrase
        {
            get
            {
                // For example, 0 words gives false, 1 and 1000 give true, and 1001 gives false.
                return (WordCount >= MinWordCountToParaphrase) && (WordCount <= WordCountLimit);
            }
        }

        #endregion

        #region Methods

        public async Task Paraphrase(IProgress<float> progress, CancellationToken cancellationToken)
        {
            // Detection runs outside the try, so an exception from it escapes without any result
            // event, and a null result is reported as "unknown".
            var detectedLang = await LanguageIdentifier.DetectLanguageAsync(TextToParaphrase);
            string detectedLangEngName = detectedLang?.EnglishName ?? "unknown";
            try
            {
                Analytics?.TrackAIAssistantParaphraseClicked(detectedLangEngName, WordCount);
                // A null SelectedLanguage passes a null language code, and ParaphrasedText is
                // replaced only when the call succeeds.
                ParaphrasedText = await Paraphraser.ParaphraseAsync(TextToParaphrase, SelectedMode, SelectedLanguage?.LanguageCode, progress, cancellationToken);
                Analytics?.TrackAIAssistantParaphraseResult(true, null, detectedLangEngName);
            }
            catch (ParaphraseException pex)
            {
                // Only ParaphraseException is tracked as a failure; other exceptions, such as a
                // cancellation, propagate without a result event.
                Analytics?.TrackAIAssistantParaphraseResult(false, pex.Message, detectedLangEngName);
                throw pex;
            }
        }

        #endregion
    }
}
