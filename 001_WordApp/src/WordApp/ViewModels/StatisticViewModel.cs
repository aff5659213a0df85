/*
 * Shows a localized word count for the document, and for the selection too when there is one. The
 * view model asks the presenter's model for two statistics objects, one for the whole document and
 * one for the current selection, and registers one listener with both. When either collection
 * finishes, the listener calls back into the view model. That callback then posts to the UI
 * thread, reads both results, and updates WordsCount only once the whole-document parse is
 * complete.
 */
using quarefen;
using quarefen.wordbe;
using MiraLor;
using OfficeSuite.Localization;
using System;

namespace WordApp.ViewModels
{
    /// <summary>
    /// Forwards the engine's statistics callback to the owning view model; the same instance is
    /// registered for both statistic types.
    /// </summary>
    class StatisticListener : quarefen.wordbe.IWBEDocumentStatisticsListener
    {
        private readonly StatisticViewModel Model;

        public StatisticListener(StatisticViewModel model)
        {
            Model = model;
        }

        public override void onDocumentStatisticsCollected()
        {
            Model?.onDocumentStatisticsCollected();
        }
    }

    public class StatisticViewModel : ViewModelBase, IDisposable
    {
        private readonly WordBasePresenterViewModel Model;
        private StatisticListener Listener;

        /// <summary>
        /// Either field is null when the presenter or its model is null, and every read below uses
        /// null-conditional access to allow for that.
        /// </summary>
        public readonly WBEDocumentStatistics WholeDocumentStatistic;
        public readonly WBEDocumentStatistics CurrentSelectionStatistic;

        private string _wordsCount;
        public string WordsCount
        {
            get { return _wordsCount; }
            private set { SetProperty(ref _wordsCount, value); }
        }

        public StatisticViewModel(WordBasePresenterViewModel model)
        {
            Model = model;
            Listener = new StatisticListener(this);

            WholeDocumentStatistic = Model?.Model?.createDocumentStatistics(Listener, WBEDocumentStatisticsType.WHOLE_DOCUMENT);
            CurrentSelectionStatistic = Model?.Model?.createDocumentStatistics(Listener, WBEDocumentStatisticsType.CURRENT_SELECTION);
        }

        public void onDocumentStatisticsCollected()
        {
            // The callback is posted to the UI thread, because WordsCount raises property-change
            // notifications through SetProperty.
            Model?.DocumentViewModel.postOnUiThread(() =>
            {
                var selection = Model?.Model?.getSelection();
                var totalStatistics = WholeDocumentStatistic?.getStatistic();

                // A value of 1000 promills means the whole document has been parsed; partial
                // results leave the previous text in place.
                if (totalStatistics?.ParsedProgressInPromills >= 1000)
                {
                    var selectionStatistic = CurrentSelectionStatistic?.getStatistic();
                    // The selection count becomes null when the selection is empty or not yet
                    // fully parsed; otherwise it is the selection's word count, e.g. 3 words
                    // selected out of 120 gives (3, 120).
                    int? selectionWords = selection?.isEmpty() == true ? null : selectionStatistic?.ParsedProgressInPromills < 1000 ? null : selectionStatistic?.Words;
                    UpdateWordsCount(selectionWords, totalStatistics.Words);
                }
            });
        }

        public void Dispose()
        {
            WholeDocumentStatistic?.Dispose();
            CurrentSelectionStatistic?.Dispose();
        }

        /// <summary>
        /// With (3, 120), the selected count is above zero and the total is not 1, so the
        /// multiple-words-with-selection text is formatted with 3 and 120. A null or zero selection
        /// uses the total only, e.g. a total of 1 picks the single-word text.
        /// </summary>
        private void UpdateWordsCount(int? selectedWords, int totalWords)
        {
            if (selectedWords > 0)
            {
                if (totalWords == 1)
                {
                    WordsCount = string.Format(LocalizersRegistry.Localize("SingleWordWordCountWithSelection"), selectedWords.Value);
                }
                else
                {
                    WordsCount = string.Format(LocalizersRegistry.Localize("MultipleWordsWordCountWithSelection"), selectedWords.Value, totalWords);
                }
            }
            else
            {
                if (totalWords == 1)
                {
                    WordsCount = string.Format(LocalizersRegistry.Localize("SingleWordWordCount"), totalWords);
                }
                else
                {
                    WordsCount = string.Format(LocalizersRegistry.Localize("MultipleWordsWordCount"), totalWords);
                }
            }
        }
    }
}
